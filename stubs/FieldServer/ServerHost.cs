// Stands in for the app's servers on this machine: one HttpListener on http://localhost:<port>/ serving the app's
// service (EntryPoints/Mobile/FieldServiceMobile.aspx), the unified product service
// (entrypoints/unifiedProduct/unifiedproductservice.aspx), the BIM proxy (EntryPoints/Mobile/BIMProxy.aspx), the user
// service (id/service.aspx) with its login page (id/login), sign-up (mobile/freeBim/signup), the binary upload service
// (binaryupload.aspx), the uploaded files (files/<guid>, or files/<guid>/<file name>), the drawing and map tiles
// (TileServer) and a help page (help, where the language file's help addresses point), all from one ServerData. The app's endpoint "local" (WS) is port 54799; tests may also start it
// in-process on a free port.
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

namespace FieldServer
{
	public sealed class ServerHost : IDisposable
	{
		public const int LocalPort = 54799;
		public const string FieldServicePath = "EntryPoints/Mobile/FieldServiceMobile.aspx";
		public const string ProductServicePath = "entrypoints/unifiedProduct/unifiedproductservice.aspx";
		public const string BimProxyPath = "EntryPoints/Mobile/BIMProxy.aspx";
		public const string UserServicePath = "id/service.aspx";
		public const string LoginPagePath = "id/login";
		public const string SignupPath = "mobile/freeBim/signup";
		public const string BinaryUploadPath = "binaryupload.aspx";
		/// <summary>Uploaded files, by their slot Guid (files/&lt;guid&gt;).</summary>
		public const string FilesPath = "files/";
		/// <summary>The help page the app's help row opens (url:helpvideos, url:freebimsupport).</summary>
		public const string HelpPath = "help";

		readonly HttpListener listener = new HttpListener();
		readonly FieldService fieldService;
		readonly ProductService productService;
		readonly BimProxyService bimProxyService;
		readonly BinaryUploadService binaryUploadService;
		readonly UserService userService;
		readonly LoginPage loginPage;
		readonly SignupService signupService;
		readonly TileServer tileServer;

		public ServerData Data { get; }

		/// <summary>The server's root, e.g. http://localhost:54799/.</summary>
		public string BaseUrl { get; }

		public string UserServiceUrl => BaseUrl + UserServicePath;

		public string BinaryUploadUrl => BaseUrl + BinaryUploadPath;

		/// <summary>Where each command and each GET of a file or page, with its result, are written (the console start sets it), or null.</summary>
		public TextWriter Log { get; set; }

		ServerHost(int port, ServerData data)
		{
			Data = data;
			BaseUrl = "http://localhost:" + port + "/";
			fieldService = new FieldService(data, () => BaseUrl);
			productService = new ProductService(data);
			bimProxyService = new BimProxyService(data) { BaseUrl = () => BaseUrl };
			tileServer = new TileServer(data);
			binaryUploadService = new BinaryUploadService(data);
			userService = new UserService(data, () => BaseUrl + LoginPagePath);
			loginPage = new LoginPage(data);
			signupService = new SignupService(data);
			listener.Prefixes.Add(BaseUrl);
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			Task.Run(Serve);
		}

		/// <summary>
		/// Starts serving the data (the seed when none is given) on the port; 0 picks a free one.
		/// </summary>
		public static ServerHost Start(int port = LocalPort, ServerData data = null)
		{
			return new ServerHost(port == 0 ? FreePort() : port, data ?? ServerData.Seed());
		}

		static int FreePort()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			var port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		async Task Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = await listener.GetContextAsync();
				}
				catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
				{
					return;
				}
				_ = Task.Run(() => Answer(context));
			}
		}

		void Answer(HttpListenerContext context)
		{
			try
			{
				var path = context.Request.Url.AbsolutePath.Trim('/');
				RpcService service = null;
				if (Is(path, FieldServicePath))
					service = fieldService;
				else if (Is(path, ProductServicePath))
					service = productService;
				else if (Is(path, BimProxyPath))
					service = bimProxyService;
				else if (Is(path, BinaryUploadPath))
					service = binaryUploadService;
				else if (Is(path, UserServicePath))
					service = userService;
				else if (Is(path, LoginPagePath))
				{
					loginPage.Handle(context);
					return;
				}
				else if (path.StartsWith(FilesPath, StringComparison.OrdinalIgnoreCase) && context.Request.HttpMethod == "GET")
				{
					ServeFile(context, path.Substring(FilesPath.Length).Split('/')[0]);
					LogRequest(context, path);
					return;
				}
				else if ((context.Request.HttpMethod == "GET" || context.Request.HttpMethod == "HEAD") && tileServer.Answer(context, path))
				{
					LogRequest(context, path);
					return;
				}
				else if (Is(path, HelpPath) && context.Request.HttpMethod == "GET")
				{
					ServeHelp(context);
					LogRequest(context, path);
					return;
				}
				else if (Is(path, SignupPath) && context.Request.HttpMethod == "POST")
				{
					var answer = Encoding.UTF8.GetBytes(signupService.Handle(ReadBody(context.Request)));
					context.Response.ContentType = "application/json; charset=utf-8";
					context.Response.ContentLength64 = answer.Length;
					context.Response.OutputStream.Write(answer, 0, answer.Length);
					context.Response.Close();
					return;
				}

				if (service == null || context.Request.HttpMethod != "POST")
				{
					Reply(context, 404, RpcService.Failure("NotFound", "nothing at /" + path));
					LogRequest(context, path);
					return;
				}
				XElement command;
				try
				{
					command = XElement.Parse(ReadBody(context.Request), LoadOptions.PreserveWhitespace);
				}
				catch (XmlException e)
				{
					Reply(context, 400, RpcService.Failure(RpcService.InvalidInput, "not XML: " + e.Message));
					return;
				}
				var response = service.Handle(command);
				Log?.WriteLine(service.GetType().Name + " " + (string)command.Attribute("Name") + ": " + (string)response.Attribute("Result"));
				Reply(context, 200, response);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e);
				try
				{
					Reply(context, 500, RpcService.Failure("ServerError", e.Message));
				}
				catch (Exception)
				{
				}
			}
		}

		void ServeFile(HttpListenerContext context, string guid)
		{
			byte[] bytes;
			lock (Data)
				bytes = Data.UploadSlots.TryGetValue(guid, out var slot) ? slot.Data : null;
			if (bytes == null)
			{
				Reply(context, 404, RpcService.Failure("NotFound", "no file " + guid));
				return;
			}
			context.Response.ContentType = "application/octet-stream";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		/// <summary>
		/// A plain page of help on the app's main jobs.
		/// </summary>
		static void ServeHelp(HttpListenerContext context)
		{
			var bytes = Encoding.UTF8.GetBytes("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>Field help</title></head><body>"
				+ "<h1>Field help</h1>"
				+ "<p>Open a project from the project list; its modules are on the bottom bar.</p>"
				+ "<p>Registrations, forms and daily logs are made with New registration and sent when the phone is online.</p>"
				+ "<p>Drawings and the 3D model are under Locations; files under Box.</p>"
				+ "</body></html>");
			context.Response.ContentType = "text/html; charset=utf-8";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		void LogRequest(HttpListenerContext context, string path)
		{
			Log?.WriteLine(context.Request.HttpMethod + " /" + path + ": " + context.Response.StatusCode);
		}

		static bool Is(string path, string servicePath) => string.Equals(path, servicePath, StringComparison.OrdinalIgnoreCase);

		static string ReadBody(HttpListenerRequest request)
		{
			Stream body = request.InputStream;
			if (string.Equals(request.Headers["Content-Encoding"], "gzip", StringComparison.OrdinalIgnoreCase))
				body = new GZipStream(body, CompressionMode.Decompress);
			using (var reader = new StreamReader(body, Encoding.UTF8))
				return reader.ReadToEnd();
		}

		static void Reply(HttpListenerContext context, int status, XElement response)
		{
			var bytes = Encoding.UTF8.GetBytes(response.ToString(SaveOptions.DisableFormatting));
			context.Response.StatusCode = status;
			context.Response.ContentType = "text/xml; charset=utf-8";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		public void Dispose()
		{
			listener.Close();
		}
	}
}
