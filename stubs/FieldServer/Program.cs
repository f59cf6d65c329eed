// Stands in for the app's servers: the console start. `dotnet run --project stubs/FieldServer [port]` serves the seed
// on http://localhost:54799/ (the app's endpoint "local") until the process is killed.
using System;
using System.Threading;

namespace FieldServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = ServerHost.LocalPort;
			if (args.Length > 0 && !int.TryParse(args[0], out port))
			{
				Console.Error.WriteLine("usage: FieldServer [port]");
				return 2;
			}
			using (var server = ServerHost.Start(port))
			{
				server.Log = Console.Out;
				Console.WriteLine("Serving " + server.BaseUrl + " (field service, product service, BIM proxy, sign-up; user service " + server.UserServiceUrl + ")");
				Console.WriteLine("Log in as local/" + ServerData.UserEmail + " with the password " + ServerData.UserPassword + ", or press Try demo with local/<any name>");
				Thread.Sleep(Timeout.Infinite);
			}
			return 0;
		}
	}
}
