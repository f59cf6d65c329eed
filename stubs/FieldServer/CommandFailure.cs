// Stands in for the app's servers: a command that the server refuses. The reply carries the result code and message
// (<Response Result="AccessViolation" Message="..."/>), which the app's RPC client turns into a server error.
using System;

namespace FieldServer
{
	public class CommandFailure : Exception
	{
		public string Result { get; }

		public CommandFailure(string result, string message) : base(message)
		{
			Result = result;
		}
	}
}
