using System;
using System.Xml.Linq;

namespace RalsaRo.RPC
{
	public partial class BaseClient
	{
		/// <summary>
		/// Base of every failure a command can end in, so callers can catch them all at once.
		/// </summary>
		public class BaseClientException : Exception
		{
			public BaseClientException(string message, Exception innerException = null) : base(message, innerException)
			{
			}
		}

		/// <summary>
		/// The service could not be reached or did not answer in time.
		/// </summary>
		public class NetworkException : BaseClientException
		{
			public NetworkException(string message, Exception innerException) : base(message, innerException)
			{
			}
		}

		/// <summary>
		/// The service answered, but not with a reply this client can read (wrong status, not
		/// XML, not a Response element, a value that does not fit the asked type).
		/// </summary>
		public class ProtocolException : BaseClientException
		{
			public ProtocolException(string message, Exception innerException = null) : base(message, innerException)
			{
			}
		}

		/// <summary>
		/// The service ran the command and answered with a result code other than Success, e.g.
		/// "InvalidInput", "UnknownAuthentication" or "AccessViolation". Message is the service's
		/// text.
		/// </summary>
		public class ServerException : BaseClientException
		{
			public string ResultCode { get; }
			public XElement Response { get; }

			public ServerException(string resultCode, string message, XElement response) : base(message ?? resultCode)
			{
				ResultCode = resultCode;
				Response = response;
			}
		}
	}
}
