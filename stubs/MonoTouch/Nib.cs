// Stand-in for iOS's nib loading: reads NAME.xib (Interface Builder's XML in its plainest form)
// from the app bundle, makes its views and joins File's Owner's outlets by property name.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using MonoTouch.Foundation;

namespace MonoTouch.UIKit
{
	static class Nib
	{
		static readonly Dictionary<string, Type> kinds = new Dictionary<string, Type> {
			{ "view", typeof (UIView) }, { "label", typeof (UILabel) }, { "textField", typeof (UITextField) },
			{ "button", typeof (UIButton) }, { "imageView", typeof (UIImageView) }, { "scrollView", typeof (UIScrollView) },
			{ "tableView", typeof (UITableView) }, { "tableViewCell", typeof (UITableViewCell) },
			{ "pickerView", typeof (UIPickerView) }, { "segmentedControl", typeof (UISegmentedControl) },
			{ "webView", typeof (UIWebView) }, { "activityIndicatorView", typeof (UIActivityIndicatorView) }
		};

		internal static void Load (string name, NSObject owner)
		{
			var path = NSBundle.Path (name + ".xib");
			if (!File.Exists (path))
				throw new InvalidOperationException ("Could not load NIB in bundle with name '" + name + "'");
			var objects = XDocument.Load (path).Root.Element ("objects");
			var made = new Dictionary<string, UIView> ();
			foreach (var e in objects.Elements ().Where (e => e.Name != "placeholder"))
				Make (e, made);
			// Only the outlet connections of the first placeholder are read, so action connections
			// are never wired. iOS nib loading also connects actions to their targets.
			var outlets = objects.Element ("placeholder").Element ("connections")?.Elements ("outlet") ?? Enumerable.Empty<XElement> ();
			foreach (var outlet in outlets) {
				var view = made [(string) outlet.Attribute ("destination")];
				var property = (string) outlet.Attribute ("property");
				if (property == "view" && owner is UIViewController controller) {
					controller.View = view;
					continue;
				}
				var p = FindProperty (owner.GetType (), property);
				// iOS raises an Objective-C key-value coding exception for an outlet the owner
				// lacks. This stub throws InvalidOperationException instead.
				if (p == null)
					throw new InvalidOperationException (owner.GetType ().Name + " has no outlet " + property);
				p.SetValue (owner, view);
				view.Outlet = view.Outlet ?? property;
			}
		}

		static PropertyInfo FindProperty (Type type, string name)
		{
			for (; type != null; type = type.BaseType) {
				var p = type.GetProperty (name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (p != null)
					return p;
			}
			return null;
		}

		static UIView Make (XElement e, Dictionary<string, UIView> made)
		{
			// The type always comes from the kinds table by element name, so a customClass
			// attribute is ignored, unlike iOS, which makes the named class. A name missing from
			// the table throws KeyNotFoundException.
			var view = (UIView) Activator.CreateInstance (kinds [e.Name.LocalName]);
			made [(string) e.Attribute ("id")] = view;
			var rect = e.Elements ("rect").FirstOrDefault (r => (string) r.Attribute ("key") == "frame");
			if (rect != null) {
				Func<string, float> f = a => float.Parse ((string) rect.Attribute (a) ?? "0", CultureInfo.InvariantCulture);
				view.Frame = new RectangleF (f ("x"), f ("y"), f ("width"), f ("height"));
			}
			view.Hidden = (string) e.Attribute ("hidden") == "YES";
			if (view is UILabel label)
				label.Text = (string) e.Attribute ("text");
			if (view is UITextField field) {
				field.Text = (string) e.Attribute ("text") ?? "";
				field.Placeholder = (string) e.Attribute ("placeholder");
				field.SecureTextEntry = (string) e.Element ("textInputTraits")?.Attribute ("secureTextEntry") == "YES";
			}
			if (view is UIButton button) {
				var title = e.Elements ("state").FirstOrDefault (s => (string) s.Attribute ("key") == "normal");
				if (title != null)
					button.SetTitle ((string) title.Attribute ("title"), UIControlState.Normal);
			}
			if (view is UISegmentedControl segments)
				segments.Titles = e.Element ("segments")?.Elements ("segment").Select (s => (string) s.Attribute ("title")).ToList () ?? segments.Titles;
			if (view is UITableViewCell cell)
				cell.ReuseIdentifier = (string) e.Attribute ("reuseIdentifier");
			foreach (var child in e.Element ("subviews")?.Elements () ?? Enumerable.Empty<XElement> ())
				view.AddSubview (Make (child, made));
			return view;
		}
	}
}
