// Stands in for a 360° camera: the console start. `dotnet run --project stubs/OscCamera [port]` answers the OSC
// commands on http://127.0.0.1:54780/ until the process is killed; point the app's SharedOscClient.CameraAddress there.
using System;
using System.Threading;

namespace OscCamera
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = OscCameraServer.DefaultPort;
			if (args.Length > 0 && !int.TryParse(args[0], out port))
			{
				Console.Error.WriteLine("usage: OscCamera [port]");
				return 2;
			}
			using (var camera = OscCameraServer.Start(port))
			{
				camera.Log = Console.Out;
				Console.WriteLine("Camera " + camera.Model + " " + camera.SerialNumber + " answering at " + camera.Address);
				Thread.Sleep(Timeout.Infinite);
			}
			return 0;
		}
	}
}
