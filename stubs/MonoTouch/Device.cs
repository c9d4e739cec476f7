// Stand-in for the phone's services: the device folder (DEVICE_HOME), the address book
// (contacts.txt), location (location.txt), the push token, and the network setting API_SERVER
// that sends every request for a named host to the local service stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using MonoTouch.Foundation;

namespace MonoTouch.UIKit
{
	static class Device
	{
		internal static string Home {
			get { return Path.GetFullPath (Environment.GetEnvironmentVariable ("DEVICE_HOME") ?? "device"); }
		}

		internal static string PathOf (string name)
		{
			return Path.Combine (Home, name);
		}

		// A 32-byte token made once and kept in the device folder.
		internal static byte [] PushToken ()
		{
			var file = PathOf ("push_token");
			if (!File.Exists (file)) {
				var token = new byte [32];
				new Random ().NextBytes (token);
				Directory.CreateDirectory (Home);
				File.WriteAllBytes (file, token);
			}
			return File.ReadAllBytes (file);
		}

		static bool registered;

		internal static void UseApiServer ()
		{
			if (!registered) {
				registered = true;
				WebRequest.RegisterPrefix ("http://", new Redirect ());
				WebRequest.RegisterPrefix ("https://", new Redirect ());
			}
		}

		// Works as a hosts file would: a named host goes to API_SERVER with its path and query.
		class Redirect : IWebRequestCreate
		{
			public WebRequest Create (Uri uri)
			{
				var server = Environment.GetEnvironmentVariable ("API_SERVER");
				if (!string.IsNullOrEmpty (server) && uri.HostNameType == UriHostNameType.Dns && !uri.IsLoopback)
					uri = new Uri (server.TrimEnd ('/') + uri.PathAndQuery);
				return WebRequest.CreateHttp (uri);
			}
		}
	}
}

namespace MonoTouch.AddressBook
{
	public class ABMultiValueEntry<T>
	{
		public T Value { get; internal set; }
	}

	public class ABMultiValue<T> : IEnumerable<ABMultiValueEntry<T>>
	{
		internal List<ABMultiValueEntry<T>> Entries = new List<ABMultiValueEntry<T>> ();

		public int Count {
			get { return Entries.Count; }
		}

		public IEnumerator<ABMultiValueEntry<T>> GetEnumerator ()
		{
			return Entries.GetEnumerator ();
		}

		IEnumerator IEnumerable.GetEnumerator ()
		{
			return GetEnumerator ();
		}
	}

	public class ABPerson
	{
		public string LastName, MiddleName, FirstName;
		internal ABMultiValue<string> Phones = new ABMultiValue<string> ();

		public ABMultiValue<string> GetPhones ()
		{
			return Phones;
		}
	}

	// contacts.txt: a contact a line, "last;middle;first;phone;phone..."; an empty name is absent.
	public class ABAddressBook : IDisposable
	{
		// The book is a file read at GetPeople, so there is nothing held to release.
		public void Dispose ()
		{
		}

		public ABPerson [] GetPeople ()
		{
			var file = MonoTouch.UIKit.Device.PathOf ("contacts.txt");
			if (!File.Exists (file))
				return new ABPerson [0];
			return File.ReadAllLines (file).Where (l => l.Trim ().Length > 0).Select (line => {
				var f = line.Split (';');
				var p = new ABPerson { LastName = Name (f, 0), MiddleName = Name (f, 1), FirstName = Name (f, 2) };
				foreach (var phone in f.Skip (3).Where (x => x.Trim ().Length > 0))
					p.Phones.Entries.Add (new ABMultiValueEntry<string> { Value = phone.Trim () });
				return p;
			}).ToArray ();
		}

		static string Name (string [] f, int i)
		{
			return f.Length > i && f [i].Trim ().Length > 0 ? f [i].Trim () : null;
		}
	}
}

namespace MonoTouch.CoreLocation
{
	public struct CLLocationCoordinate2D
	{
		public double Latitude, Longitude;
	}

	public class CLLocation : NSObject
	{
		public CLLocationCoordinate2D Coordinate { get; internal set; }
	}

	public class CLLocationManagerDelegate : NSObject
	{
		public virtual void UpdatedLocation (CLLocationManager manager, CLLocation newLocation, CLLocation oldLocation)
		{
		}
	}

	// location.txt holds "latitude,longitude"; without it location services are off.
	public class CLLocationManager : NSObject
	{
		bool updating;

		public double DesiredAccuracy { get; set; }
		public CLLocationManagerDelegate Delegate { get; set; }

		static string File {
			get { return MonoTouch.UIKit.Device.PathOf ("location.txt"); }
		}

		public static bool LocationServicesEnabled {
			get { return System.IO.File.Exists (File); }
		}

		public void StartUpdatingLocation ()
		{
			updating = true;
			MonoTouch.UIKit.MainLoop.Post (() => {
				if (!updating || !LocationServicesEnabled)
					return;
				var f = System.IO.File.ReadAllText (File).Split (',');
				var at = new CLLocationCoordinate2D {
					Latitude = double.Parse (f [0], CultureInfo.InvariantCulture),
					Longitude = double.Parse (f [1], CultureInfo.InvariantCulture)
				};
				Delegate.UpdatedLocation (this, new CLLocation { Coordinate = at }, null);
			});
		}

		public void StopUpdatingLocation ()
		{
			updating = false;
		}
	}
}
