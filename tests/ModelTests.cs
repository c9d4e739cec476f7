/*
 * Tests model and resource code without the touch shell. It covers JsonHelper parsing of a user
 * list and of a refusal, XmlHelper emotion lookup, every nib filling its class's outlets, and
 * every image named by a literal FromBundle or FromFile call in the sources being present.
 */
using System;
using System.IO;
using System.Json;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using Xunit;

namespace CarWeiboClient.Tests
{
	public class ModelTests
	{
		[Fact]
		public void JsonHelperReadsAUserListAndARefusal ()
		{
			var list = JsonHelper.ParseJsonToUsersReturn ((JsonObject)JsonValue.Parse (
				"{\"ret\":\"100\",\"msg\":\"\",\"total_number\":12,\"users\":[{\"uid\":\"7\",\"username\":\"王\\\"芳\",\"timestamp\":\"0\",\"face\":null}]}"));
			Assert.Equal ("100", list.ret);
			Assert.Equal (12, list.total_number);
			Assert.Equal ("7", list.users.Single ().uid);
			Assert.Equal ("王\"芳", list.users [0].username);
			Assert.Null (list.users [0].face);
			Assert.Equal (DateTimeOffset.FromUnixTimeSeconds (0).LocalDateTime, JsonHelper.ConvertIntDateTime (list.users [0].timestamp));
			var refusal = JsonHelper.ParseJsonToLoginReturn ((JsonObject)JsonValue.Parse ("{\"ret\":\"101\",\"msg\":\"用户名或密码错误\",\"errcode\":\"1\"}"));
			Assert.Equal ("101", refusal.ret);
			Assert.Equal ("用户名或密码错误", refusal.msg);
			Assert.Null (refusal.user);
		}

		[Fact]
		public void EmotionsAreListedAllOrByView ()
		{
			var xml = new XmlHelper ();
			xml.LoadXml ("<emotions><view id=\"1\"><emotion id=\"a\" name=\"smile.png\" value=\"[笑]\"/></view>" +
				"<view id=\"2\"><emotion id=\"b\" name=\"cry.png\" value=\"[哭]\"/><emotion id=\"c\" name=\"car.png\" value=\"[车]\"/></view></emotions>");
			Assert.Equal (new [] { "a", "b", "c" }, xml.GetAllEmotion ().Select (e => e.id));
			var second = xml.GetEmotionsByView ("2");
			Assert.Equal (new [] { "cry.png", "car.png" }, second.Select (e => e.filename));
			Assert.Equal ("[哭]", second [0].value);
			// An unknown view id gives an empty list rather than null.
			Assert.Empty (xml.GetEmotionsByView ("3"));
		}

		[Fact]
		public void EveryNibLoadsAndFillsEveryOutletOfItsClass ()
		{
			var nibs = Directory.GetFiles (AppContext.BaseDirectory, "*.xib").Select (Path.GetFileNameWithoutExtension).ToList ();
			// 21 is the number of nibs the build places beside the tests, so adding or removing a
			// nib changes it.
			Assert.Equal (21, nibs.Count);
			foreach (var nib in nibs) {
				var type = typeof (AppDelegate).Assembly.GetType ("CarWeiboClient." + nib);
				// The owner is created without running its constructor, so only the nib load sets
				// its View and outlets.
				var owner = (UIViewController)RuntimeHelpers.GetUninitializedObject (type);
				NSBundle.MainBundle.LoadNib (nib, owner, null);
				Assert.NotNull (owner.View);
				foreach (var outlet in type.GetProperties (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where (p => p.IsDefined (typeof (OutletAttribute))))
					Assert.True (outlet.GetValue (owner) != null, nib + "." + outlet.Name);
			}
		}

		[Fact]
		public void EveryImageTheCodeLoadsIsInTheBundle ()
		{
			var src = AppContext.BaseDirectory;
			// Walks up from the output folder until a parent holds src, the source tree scanned
			// below.
			while (!Directory.Exists (Path.Combine (src, "src")))
				src = Path.GetDirectoryName (src);
			var code = string.Concat (Directory.GetFiles (Path.Combine (src, "src"), "*.cs").Select (File.ReadAllText));
			// Only literal names in FromBundle("...") or FromFile("...") calls are found, with or
			// without a space before the bracket; names built at run time are not checked.
			var loads = Regex.Matches (code, @"From(Bundle|File) ?\(""([^""]+)""\)");
			// Requiring more than 50 matches keeps the loop below from passing on a pattern that
			// matches nothing.
			Assert.True (loads.Count > 50);
			foreach (Match load in loads)
				Assert.True ((load.Groups [1].Value == "File" ? UIImage.FromFile (load.Groups [2].Value) : UIImage.FromBundle (load.Groups [2].Value)) != null, load.Value);
		}
	}
}
