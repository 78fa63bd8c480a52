// Stand-in for the carrier's SOAP service (CIS), which can't be had here: serves it from the command
// line as `CisService.exe PORT [DATAFILE]` until the process is stopped.
using System;
using System.IO;
using System.Threading;

namespace CisService
{
	static class Program
	{
		static int Main(string[] args)
		{
			int port;
			if(args.Length < 1 || args.Length > 2 || !int.TryParse(args[0], out port))
			{
				Console.Error.WriteLine("usage: CisService.exe PORT [DATAFILE]");
				return 2;
			}
			string dataFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "accounts.xml");
			var server = new CisServer(dataFile);
			server.Start(port);
			Console.WriteLine("CisService listening on http://127.0.0.1:" + port + "/cis/Service.svc");
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
