using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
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
			typeof (AppDelegate).ToString ();
			return Screen = TouchShell.Launch ("AppDelegate");
		}

		public string Do (string command)
		{
			return Screen = TouchShell.Do (command);
		}

		public void Dispose ()
		{
			Service.Stop ();
		}
	}
}
