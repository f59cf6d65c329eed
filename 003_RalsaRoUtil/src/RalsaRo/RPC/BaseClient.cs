using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using RalsaRo.Util;
using RalsaRo.Xml;

namespace RalsaRo.RPC
{
	/// <summary>
	/// Base of the app's service clients. A command is one HTTP POST of an XML document to URL:
	/// <code>
	/// &lt;Command Name="GetUser" Version="1" Service="Mobile"&gt;
	///   &lt;Argument Name="auth"&gt;abc&lt;/Argument&gt;
	///   &lt;Argument Name="ids"&gt;&lt;Item&gt;1&lt;/Item&gt;&lt;Item&gt;2&lt;/Item&gt;&lt;/Argument&gt;
	/// &lt;/Command&gt;
	/// </code>
	/// (Service only when the client was given a service name; argument values follow the
	/// RalsaRo.Xml.Serializer rules). The service answers
	/// <code>
	/// &lt;Response Result="Success"&gt;&lt;Value&gt;...the result...&lt;/Value&gt;&lt;/Response&gt;
	/// </code>
	/// or, when it could not run the command, a Result code other than Success with a Message
	/// attribute and no Value. Such a reply goes to HandleServerError and, unless that handles it,
	/// ends in a ServerException. The code "WrongEndpoint" means the project lives on another
	/// server: WrongEndpointHandler may move URL, and the command is then sent once more.
	/// The blocking, Begin… and …Async forms of a command send the same document.
	/// </summary>
	public partial class BaseClient
	{
		public const string ContentType = "text/xml";
		public const string SuccessResult = "Success";
		public const string WrongEndpointResult = "WrongEndpoint";
		internal const string CommandElement = "Command";
		internal const string ArgumentElement = "Argument";
		internal const string ResponseElement = "Response";
		internal const string ValueElement = "Value";
		internal const string NameAttribute = "Name";

		private static readonly HttpClient s_httpClient = new HttpClient(new HttpClientHandler
		{
			AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate
		})
		{
			Timeout = Timeout.InfiniteTimeSpan
		};
		private static readonly Serializer s_serializer = new Serializer();

		/// <summary>
		/// Addresses the app names for servers that are not on this machine, each with the address a
		/// run or test serves it at instead (the server replacement, stubs/FieldServer): a command for
		/// a listed address is posted to its setting.
		/// </summary>
		public static readonly ConcurrentDictionary<string, string> AddressSettings = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// The address commands are posted to. A subclass may move it (see WrongEndpointHandler).
		/// </summary>
		public string URL { get; set; }

		/// <summary>
		/// How long one command may take, sending and answer together.
		/// </summary>
		public int TimeoutMilis { get; set; } = 100 * 1000;

		/// <summary>
		/// Sent as the Service attribute of every command; null leaves it out.
		/// </summary>
		public string ServiceName { get; }

		/// <summary>
		/// When true the command document is sent gzip-compressed (Content-Encoding: gzip).
		/// </summary>
		public bool CompressRequests { get; }

		public BaseClient(string serviceurl, bool compressRequests) : this(serviceurl, null, compressRequests)
		{
		}

		public BaseClient(string serviceurl, string serviceName, bool compressRequests)
		{
			URL = serviceurl;
			ServiceName = serviceName;
			CompressRequests = compressRequests;
		}

		#region Send forms

		public T SendCommand<T>(CommandBuilder cb)
		{
			return ReadValue<T>(SendCommandXml(cb));
		}

		public async Task<T> SendCommandAsync<T>(CommandBuilder cb)
		{
			return ReadValue<T>(await SendCommandXmlAsync(cb).ConfigureAwait(false));
		}

		/// <summary>
		/// Returns at once; callback gets the result, or errorhandler the exception together with
		/// the service's reply when there was one (a ServerException's Response), else null. Both
		/// run on a pool thread.
		/// </summary>
		public virtual void BeginSendCommand<T>(CommandBuilder cb, Action<Exception, XElement> errorhandler, Action<T> callback)
		{
			Task.Run(async () =>
			{
				T result;
				try
				{
					result = await SendCommandAsync<T>(cb).ConfigureAwait(false);
				}
				catch (Exception e)
				{
					errorhandler?.Invoke(e, (e as ServerException)?.Response);
					return;
				}
				callback?.Invoke(result);
			});
		}

		/// <summary>
		/// As BeginSendCommand, for commands whose reply carries nothing the caller reads.
		/// </summary>
		public virtual void BeginSendCommandBoxed(CommandBuilder cb, Action<Exception, XElement> errorhandler, Action callback)
		{
			Task.Run(async () =>
			{
				try
				{
					await SendCommandXmlAsync(cb).ConfigureAwait(false);
				}
				catch (Exception e)
				{
					errorhandler?.Invoke(e, (e as ServerException)?.Response);
					return;
				}
				callback?.Invoke();
			});
		}

		/// <summary>
		/// Sends the command and returns the reply's Value element (null when the reply has none).
		/// </summary>
		public XElement SendCommandXml(CommandBuilder cb)
		{
			var response = Post(cb);
			if (response.Attribute("Result")?.Value == WrongEndpointResult)
			{
				WrongEndpointHandler();
				response = Post(cb);
			}
			return CheckResponse(response);
		}

		public async Task<XElement> SendCommandXmlAsync(CommandBuilder cb)
		{
			var response = await PostAsync(cb).ConfigureAwait(false);
			if (response.Attribute("Result")?.Value == WrongEndpointResult)
			{
				await WrongEndpointHandlerAsync().ConfigureAwait(false);
				response = await PostAsync(cb).ConfigureAwait(false);
			}
			return CheckResponse(response);
		}

		#endregion

		#region Overridables

		/// <summary>
		/// Called with the result code and message of every reply that is not a success. Return
		/// true when the error has been dealt with; the command then gives the default value
		/// instead of throwing a ServerException.
		/// </summary>
		public virtual bool HandleServerError(string result, string msg)
		{
			return false;
		}

		/// <summary>
		/// Called when the service answers "WrongEndpoint"; an override may point URL at the right
		/// server before the command is sent again.
		/// </summary>
		protected virtual void WrongEndpointHandler()
		{
		}

		protected virtual Task WrongEndpointHandlerAsync()
		{
			WrongEndpointHandler();
			return Task.CompletedTask;
		}

		#endregion

		#region Wire

		/// <summary>
		/// The command document, UTF-8 without byte order mark.
		/// </summary>
		public byte[] CreateRequestBody(CommandBuilder cb)
		{
			using (var stream = new MemoryStream())
			{
				using (var xw = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false), OmitXmlDeclaration = true }))
				{
					xw.WriteElementWrapper(CommandElement, () =>
					{
						xw.WriteAttributeString(NameAttribute, cb.Name);
						xw.WriteAttributeString("Version", cb.Version.ToString(System.Globalization.CultureInfo.InvariantCulture));
						if (ServiceName != null)
							xw.WriteAttributeString("Service", ServiceName);
						foreach (var argument in cb.Arguments)
							argument.WriteTo(xw);
					});
				}
				return stream.ToArray();
			}
		}

		private HttpRequestMessage CreateRequest(CommandBuilder cb)
		{
			if (string.IsNullOrEmpty(URL))
				throw new NetworkException("No service address set for " + cb.Name, null);
			var body = CreateRequestBody(cb);
			HttpContent content;
			if (CompressRequests)
			{
				var compressed = new MemoryStream();
				using (var gzip = new GZipStream(compressed, CompressionLevel.Fastest, leaveOpen: true))
					gzip.Write(body, 0, body.Length);
				content = new ByteArrayContent(compressed.ToArray());
				content.Headers.ContentEncoding.Add("gzip");
			}
			else
			{
				content = new ByteArrayContent(body);
			}
			content.Headers.ContentType = new MediaTypeHeaderValue(ContentType) { CharSet = "utf-8" };
			return new HttpRequestMessage(HttpMethod.Post, AddressSettings.TryGetValue(URL, out var setting) ? setting : URL) { Content = content };
		}

		private XElement Post(CommandBuilder cb)
		{
			using (var request = CreateRequest(cb))
			using (var cts = new CancellationTokenSource(TimeoutMilis))
			{
				try
				{
					using (var reply = s_httpClient.Send(request, HttpCompletionOption.ResponseContentRead, cts.Token))
					using (var reader = new StreamReader(reply.Content.ReadAsStream(cts.Token), Encoding.UTF8))
						return ParseResponse(cb, reply.StatusCode, reader.ReadToEnd());
				}
				catch (Exception e) when (IsNetworkError(e))
				{
					throw new NetworkException("The command " + cb.Name + " could not reach " + URL + ": " + e.Message, e);
				}
			}
		}

		private async Task<XElement> PostAsync(CommandBuilder cb)
		{
			using (var request = CreateRequest(cb))
			using (var cts = new CancellationTokenSource(TimeoutMilis))
			{
				try
				{
					using (var reply = await s_httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead, cts.Token).ConfigureAwait(false))
						return ParseResponse(cb, reply.StatusCode, await reply.Content.ReadAsStringAsync(cts.Token).ConfigureAwait(false));
				}
				catch (Exception e) when (IsNetworkError(e))
				{
					throw new NetworkException("The command " + cb.Name + " could not reach " + URL + ": " + e.Message, e);
				}
			}
		}

		private static bool IsNetworkError(Exception e)
		{
			return e is HttpRequestException || e is OperationCanceledException || e is IOException;
		}

		/// <summary>
		/// A Response element is read whatever the HTTP status; anything else is a protocol error.
		/// </summary>
		private static XElement ParseResponse(CommandBuilder cb, HttpStatusCode status, string body)
		{
			XElement response = null;
			try
			{
				if (!string.IsNullOrWhiteSpace(body))
					response = XElement.Parse(body, LoadOptions.PreserveWhitespace);
			}
			catch (XmlException e)
			{
				throw new ProtocolException("The reply to " + cb.Name + " (HTTP " + (int)status + ") is not XML", e);
			}
			if (response == null || response.Name.LocalName != ResponseElement || response.Attribute("Result") == null)
				throw new ProtocolException("The reply to " + cb.Name + " (HTTP " + (int)status + ") is not a command response");
			return response;
		}

		private XElement CheckResponse(XElement response)
		{
			var result = response.Attribute("Result").Value;
			if (result == SuccessResult)
				return response.Element(ValueElement);
			var message = response.Attribute("Message")?.Value;
			if (HandleServerError(result, message))
				return null;
			throw new ServerException(result, message, response);
		}

		private static T ReadValue<T>(XElement value)
		{
			if (value == null)
				return default(T);
			try
			{
				return s_serializer.Deserialize<T>(value);
			}
			catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException || e is Serializer.ArgumentMissingException || e is MissingMethodException)
			{
				throw new ProtocolException("The reply value does not fit " + typeof(T).FullName + ": " + e.Message, e);
			}
		}

		#endregion
	}
}
