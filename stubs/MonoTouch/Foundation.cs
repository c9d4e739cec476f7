// Stand-in for MonoTouch.Foundation, .ObjCRuntime, .CoreGraphics and .CoreAnimation: only the
// members the app calls. Defaults live in the device folder; URLs go through the network setting.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text.Json;
using MonoTouch.UIKit;

namespace MonoTouch.Foundation
{
	public delegate void NSAction ();

	[AttributeUsage (AttributeTargets.Class)]
	public class RegisterAttribute : Attribute
	{
		public string Name;

		public RegisterAttribute (string name)
		{
			Name = name;
		}
	}

	[AttributeUsage (AttributeTargets.Property)]
	public class OutletAttribute : Attribute
	{
	}

	[AttributeUsage (AttributeTargets.Method)]
	public class ExportAttribute : Attribute
	{
		public string Selector;

		public ExportAttribute (string selector)
		{
			Selector = selector;
		}
	}

	public class NSObject : IDisposable
	{
		public void InvokeOnMainThread (NSAction action)
		{
			MainLoop.Invoke (action);
		}

		/// <summary>
		/// Dispose does nothing in this stub, while the real NSObject releases the native
		/// Objective-C object it wraps.
		/// </summary>
		public virtual void Dispose ()
		{
		}
	}

	public class NSString : NSObject
	{
		readonly string value;

		public NSString (string value)
		{
			this.value = value;
		}

		public override bool Equals (object obj)
		{
			return obj is NSString s && s.value == value;
		}

		public override int GetHashCode ()
		{
			return value.GetHashCode ();
		}

		public override string ToString ()
		{
			return value;
		}
	}

	public class NSDictionary : NSObject
	{
		internal readonly Dictionary<NSObject, NSObject> Items = new Dictionary<NSObject, NSObject> ();

		public NSObject this [NSObject key] {
			get { return Items.TryGetValue (key, out var v) ? v : null; }
		}
	}

	public class NSSet : NSObject
	{
		readonly NSObject [] items;

		public NSSet (params NSObject [] items)
		{
			this.items = items;
		}

		public T [] ToArray<T> () where T : NSObject
		{
			return items.OfType<T> ().ToArray ();
		}
	}

	public class NSError : NSObject
	{
	}

	public class NSIndexPath : NSObject
	{
		public int Row { get; private set; }
		public int Section { get; private set; }

		public static NSIndexPath FromRowSection (int row, int section)
		{
			return new NSIndexPath { Row = row, Section = section };
		}
	}

	public class NSData : NSObject
	{
		readonly byte [] bytes;
		IntPtr pinned;

		NSData (byte [] bytes)
		{
			this.bytes = bytes;
		}

		public uint Length {
			get { return (uint) bytes.Length; }
		}

		public IntPtr Bytes {
			get {
				if (pinned == IntPtr.Zero) {
					pinned = Marshal.AllocHGlobal (Math.Max (1, bytes.Length));
					Marshal.Copy (bytes, 0, pinned, bytes.Length);
				}
				return pinned;
			}
		}

		public byte [] ToArray ()
		{
			return (byte []) bytes.Clone ();
		}

		public static NSData FromArray (byte [] bytes)
		{
			return new NSData ((byte []) bytes.Clone ());
		}

		// As on iOS, a URL that cannot be read gives null.
		public static NSData FromUrl (NSUrl url)
		{
			try {
				using (var response = WebRequest.Create (url.AbsoluteString).GetResponse ())
				using (var stream = new MemoryStream ()) {
					response.GetResponseStream ().CopyTo (stream);
					return new NSData (stream.ToArray ());
				}
			} catch (Exception) {
				return null;
			}
		}
	}

	public class NSUrl : NSObject
	{
		public string AbsoluteString { get; private set; }

		public NSUrl (string url)
		{
			AbsoluteString = url;
		}

		public static NSUrl FromString (string url)
		{
			// Only absolute URLs are accepted here, so a relative string gives null. NSURL on iOS
			// also builds relative URLs from such strings.
			return Uri.TryCreate (url, UriKind.Absolute, out var uri) ? new NSUrl (uri.AbsoluteUri) : null;
		}
	}

	public class NSUrlRequest : NSObject
	{
		public NSUrl Url { get; private set; }

		public NSUrlRequest (NSUrl url)
		{
			Url = url;
		}
	}

	public class NSBundle : NSObject
	{
		public static readonly NSBundle MainBundle = new NSBundle ();

		internal static string Path (string name)
		{
			return System.IO.Path.Combine (AppContext.BaseDirectory, name);
		}

		public void LoadNib (string nibName, NSObject owner, NSDictionary options)
		{
			// The options argument is ignored here, and nothing is returned. MonoTouch's LoadNib
			// returns the nib's top-level objects as an NSArray.
			Nib.Load (nibName, owner);
		}
	}

	// Kept as a JSON file named "defaults" in the device folder, written on every change.
	public class NSUserDefaults : NSObject
	{
		static NSUserDefaults standard;
		readonly string file = Device.PathOf ("defaults");
		readonly Dictionary<string, string> values;

		NSUserDefaults ()
		{
			values = File.Exists (file) ? JsonSerializer.Deserialize<Dictionary<string, string>> (File.ReadAllText (file)) : new Dictionary<string, string> ();
		}

		public static NSUserDefaults StandardUserDefaults {
			get { return standard ?? (standard = new NSUserDefaults ()); }
		}

		internal static void Reset ()
		{
			standard = null;
		}

		public string StringForKey (string key)
		{
			lock (values) // thread-safe, as on iOS
				return values.TryGetValue (key, out var v) ? v : null;
		}

		public bool BoolForKey (string key)
		{
			return StringForKey (key) == "1";
		}

		public void SetString (string value, string key)
		{
			lock (values) {
				values [key] = value;
				Directory.CreateDirectory (Device.Home);
				File.WriteAllText (file, JsonSerializer.Serialize (values));
			}
		}

		public void SetBool (bool value, string key)
		{
			SetString (value ? "1" : "0", key);
		}
	}
}

namespace MonoTouch.ObjCRuntime
{
	public class Selector
	{
		public string Name { get; private set; }

		public Selector (string name)
		{
			Name = name;
		}
	}
}

namespace MonoTouch.CoreGraphics
{
	public class CGImage
	{
		internal CGImage (UIImage image)
		{
			Image = image;
		}

		internal UIImage Image { get; private set; }
	}
}

namespace MonoTouch.CoreAnimation
{
	public class CALayer
	{
		public object Contents { get; set; }
	}
}
