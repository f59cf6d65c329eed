using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Field.Tests.RPC
{
	/// <summary>
	/// A one-address HTTP server on 127.0.0.1 for the tests: it keeps every request body it gets
	/// and answers each with what Reply returns.
	/// </summary>
	sealed class LoopbackServer : IDisposable
	{
		readonly HttpListener _listener = new HttpListener();
		public string Url { get; }
		public System.Collections.Concurrent.ConcurrentQueue<XElement> Requests { get; } = new System.Collections.Concurrent.ConcurrentQueue<XElement>();
		public Func<XElement, string> Reply { get; set; }

		public LoopbackServer(Func<XElement, string> reply)
		{
			Reply = reply;
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			var port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Url = "http://127.0.0.1:" + port + "/service/";
			_listener.Prefixes.Add(Url);
			_listener.Start();
			Task.Run(Serve);
		}

		async Task Serve()
		{
			while (_listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = await _listener.GetContextAsync();
				}
				catch (Exception)
				{
					return;
				}
				// A client that gave up (or a test's answer that threw) fails that request only;
				// the server goes on answering the next ones.
				try
				{
					string body;
					using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
						body = reader.ReadToEnd();
					var request = XElement.Parse(body, LoadOptions.PreserveWhitespace);
					Requests.Enqueue(request);
					var answer = Encoding.UTF8.GetBytes(Reply(request));
					context.Response.ContentType = "text/xml; charset=utf-8";
					context.Response.ContentLength64 = answer.Length;
					context.Response.OutputStream.Write(answer, 0, answer.Length);
					context.Response.Close();
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("Loopback request failed: " + e.Message);
					try { context.Response.Abort(); } catch (Exception) { }
				}
			}
		}

		public void Dispose()
		{
			_listener.Close();
		}
	}
}
