using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using MonoTouch.UIKit;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

namespace CarWeiboClient.Tests
{
	// One device and one service stand-in for a test: the service in this process on a free
	// loopback port, API_SERVER pointed at it, a fresh device folder, the app driven from
	// AppDelegate through the touch shell's commands.
	public class Phone : IDisposable
	{
		public readonly ApiServer.Server Service;
		public readonly StringWriter ServiceOut = new StringWriter ();
		public readonly string Home = Path.Combine (Path.GetTempPath (), "device-" + Guid.NewGuid ().ToString ("N"));
		public string Screen;

		public Phone ()
		{
			var probe = new TcpListener (IPAddress.Loopback, 0);
			probe.Start ();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop ();
			Service = new ApiServer.Server (port) { Out = ServiceOut };
			Service.Start ();
			Environment.SetEnvironmentVariable ("API_SERVER", "http://127.0.0.1:" + port);
			Environment.SetEnvironmentVariable ("DEVICE_HOME", Home);
			Directory.CreateDirectory (Home);
		}

		public string Launch ()
		{
			typeof (AppDelegate).ToString (); // loads the app, where the shell finds the delegate
			Assert.DoesNotContain ("!! ", Screen = TouchShell.Launch ("AppDelegate"));
			return Screen;
		}

		// Runs each command in turn and gives the last screen; the app must not crash on any.
		public string Do (params string [] commands)
		{
			foreach (var command in commands)
				Assert.DoesNotContain ("!! ", Screen = TouchShell.Do (command));
			return Screen;
		}

		public void Shows (params string [] texts)
		{
			foreach (var text in texts)
				Assert.True (Screen.Contains (text), text + " is not on the screen:\n" + Screen);
		}

		// The number of the item on whose line text stands, or of the item (a row) that line is in;
		// below counts the items after it.
		public string Item (string text, int below = 0)
		{
			var lines = Screen.Split ('\n');
			int at = Array.FindIndex (lines, l => l.Contains (text));
			Assert.True (at >= 0, text + " is not on the screen:\n" + Screen);
			while (!lines [at].TrimStart ().StartsWith ("["))
				at--;
			return (int.Parse (lines [at].Trim ().Substring (1).Split (']') [0]) + below).ToString ();
		}

		public string Saved (string key)
		{
			var file = Path.Combine (Home, "defaults");
			var values = JsonSerializer.Deserialize<Dictionary<string, string>> (File.ReadAllText (file));
			return values.TryGetValue (key, out var v) ? v : null;
		}

		public void Write (string name, string text)
		{
			System.IO.File.WriteAllText (Path.Combine (Home, name), text);
		}

		// A first launch, past the intro to the log in screen.
		public void Start ()
		{
			Launch ();
			Do ("tap 05_nav");
		}

		// A phone past the intro with these users registered, on the log in screen.
		public static Phone With (params string [] names)
		{
			var phone = new Phone ();
			phone.Start ();
			foreach (var name in names)
				phone.Register (name);
			return phone;
		}

		// A phone on the main tabs of alice.
		public static Phone SignedIn ()
		{
			var phone = With ("alice");
			phone.LogIn ("alice");
			return phone;
		}

		// From the log in screen: registers, completes the profile, and is back at log in.
		public void Register (string name, string series = "速腾")
		{
			Do ("tap 注册", "type 邮箱地址 " + name + "@car.cn", "type 用户名 " + name, "type 密码 secret1", "type 确认密码 secret1", "tap next_nav", "alert 0");
			Do ("type 车型 " + series, "tap 完成", "alert 0");
		}

		// From the log in screen to the main tabs.
		public void LogIn (string name)
		{
			Do ("type txtUserName " + name, "type txtPwd secret1", "tap 登录");
		}

		public string LastCode ()
		{
			return System.Text.RegularExpressions.Regex.Match (ServiceOut.ToString (), @"(\d{6})\s*$").Groups [1].Value;
		}

		// From 首页: binds the mobile with the code the service sent, to the success screen.
		public void Bind (string mobile)
		{
			Do ("tap 手机通讯录匹配", "tap 开始查找", "type txtNumber " + mobile, "tap btn_next");
			Do ("type txtCode " + LastCode (), "tap btn_next", "alert 0");
		}

		// Signs the saved user out and logs in as another.
		public void Become (string name)
		{
			var file = Path.Combine (Home, "defaults");
			System.IO.File.WriteAllText (file, System.IO.File.ReadAllText (file).Replace ("\"isLogin\":\"1\"", "\"isLogin\":\"0\""));
			Launch ();
			LogIn (name);
		}

		public void Dispose ()
		{
			Service.Stop ();
		}
	}
}
