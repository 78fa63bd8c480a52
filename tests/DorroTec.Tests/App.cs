using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using Android.Runtime;
using CisService;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorroTec.Tests
{
	/// <summary>
	/// The service stand-in in this process, and a device running the app against it.
	/// </summary>
	static class App
	{
		static readonly string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "accounts.xml");
		public static readonly CisServer Service = new CisServer(data) { Log = s => { } };
		public static readonly int Port = FreePort();

		static App()
		{
			Environment.SetEnvironmentVariable("CIS_SERVICE_URL", "http://127.0.0.1:" + Port + "/cis/Service.svc");
		}

		/// <summary>
		/// Port 0 lets the system pick a free port, which is read and then released for the service
		/// to bind.
		/// </summary>
		static int FreePort()
		{
			var l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		/// <summary>
		/// A new phone with that SIM, the app launched up to the login screen.
		/// </summary>
		public static Device Start(string number = "5551230001")
		{
			Service.Data = XDocument.Load(data);
			Service.Tickets.Clear();
			Service.Start(Port);
			var device = new Device(typeof(SplashActivity).Assembly) { Line1Number = number };
			device.Launch();
			Assert.True(device.Wait("LoginActivity"));
			return device;
		}

		public static Device LogIn(string number = "5551230001", string password = "1234")
		{
			Device device = Start(number);
			LogIn(device, password);
			Assert.True(device.Wait("MainActivity"));
			return device;
		}

		public static void LogIn(Device device, string password)
		{
			Assert.True(device.Type("LoginPasswordEditText", password));
			Assert.True(device.Tap("LoginButton"));
		}

		public static string WaitScreen(this Device device, string name)
		{
			Assert.True(device.Wait(name), name + " not shown:\n" + device.Screen());
			return device.Screen();
		}
	}
}
