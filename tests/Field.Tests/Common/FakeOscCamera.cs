using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Field.Tests.CommonLibrary
{
	/// <summary>
	/// A 360 camera on 127.0.0.1 answering the OSC calls SharedOscClient makes: /osc/info names a
	/// RICOH THETA X, every other call gets what Answer(path, body) returns (a done state for null).
	/// </summary>
	sealed class FakeOscCamera : IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		readonly Func<string, string, string> answer;
		public string Address { get; }

		public FakeOscCamera(Func<string, string, string> answer)
		{
			this.answer = answer;
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			var port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Address = "http://127.0.0.1:" + port + "/";
			listener.Prefixes.Add(Address);
			listener.Start();
			Task.Run(Serve);
		}

		async Task Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try { context = await listener.GetContextAsync(); } catch { return; }
				string body;
				using (var reader = new StreamReader(context.Request.InputStream))
					body = reader.ReadToEnd();
				var path = context.Request.Url.AbsolutePath;
				var reply = path == "/osc/info"
					? "{\"model\":\"RICOH THETA X\",\"serialNumber\":\"12345678\"}"
					: answer(path, body) ?? "{\"state\":\"done\"}";
				var bytes = Encoding.UTF8.GetBytes(reply);
				context.Response.ContentType = "application/json";
				await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
				context.Response.Close();
			}
		}

		public void Dispose()
		{
			listener.Stop();
			listener.Close();
		}
	}
}
