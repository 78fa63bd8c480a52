// Device.exe: stand-in for the phone that runs the app. Starts the app's launcher activity, then
// takes one command a line from standard input (see README).
using System;
using System.Reflection;
using System.Text;
using Android.Runtime;

static class Program
{
	static int Main()
	{
		Console.OutputEncoding = new UTF8Encoding(false);
		AppDomain.CurrentDomain.UnhandledException += (s, e) => Crash(e.ExceptionObject);
		try
		{
			var device = new Device(Assembly.Load("DorroTec"));
			device.Line1Number = Environment.GetEnvironmentVariable("DEVICE_LINE1_NUMBER");
			device.Launch();
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0)
					continue;
				string arg = words.Length > 1 ? words[1] : null;
				int n;
				int.TryParse(words.Length > 2 ? words[2] : arg, out n);
				switch (words[0])
				{
					case "screen": Console.Write(device.Screen()); break;
					case "tap": Found(device.Tap(arg), arg); break;
					case "type": Found(device.Type(arg, words.Length > 2 ? words[2] : ""), arg); break;
					case "item": Found(device.Item(arg, n), arg); break;
					case "pick": Found(device.Pick(arg, n), arg); break;
					case "tab": Found(device.Tab(arg), arg); break;
					case "page": Found(device.Page(n), "pager"); break;
					case "ok": Found(device.Ok(), "dialog"); break;
					case "back": device.Back(); break;
					case "launch": device.Launch(); break;
					case "wait": if (!device.Wait(arg)) Console.WriteLine("timeout " + arg); break;
					default: Console.WriteLine("unknown command " + words[0]); break;
				}
			}
		}
		catch (Exception e)
		{
			Crash(e);
		}
		return 0;
	}

	static void Found(bool found, string id)
	{
		if (!found)
			Console.WriteLine("no " + id);
	}

	static void Crash(object e)
	{
		Console.WriteLine("crash: " + e);
		Environment.Exit(1);
	}
}
