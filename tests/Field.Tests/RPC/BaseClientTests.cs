/*
 * Exercises the RPC client against a LoopbackServer that answers every posted command with a fixed
 * reply and queues each request it receives as XML. Each test builds a client on the server's Url
 * and sends one command, either through a generated service method or through the blocking, task
 * or callback form. It then checks both the parsed reply and the exact request body. The Result
 * attribute on the Response element decides between a value and a ServerException, while any
 * Result inside Value is plain data handed to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using NordeBex.ClientLib.UserService;
using RalsaRo.RPC;
using Xunit;

namespace Field.Tests.RPC
{
	public class BaseClientTests
	{
		/// <summary>
		/// The outer Result is Success, so the Value children are mapped by name onto the reply
		/// type; a Message with Null="true" must come back as null, not as empty text.
		/// </summary>
		const string SaltReply = "<Response Result=\"Success\"><Value><ProtocolVersion>2</ProtocolVersion><HashCount>1000</HashCount><Salt>s4lt</Salt><NotValidated>false</NotValidated><Message Null=\"true\"/><Result>Success</Result></Value></Response>";

		[Fact]
		public void CommandIsPostedAndTheReplyParsedIntoTheCallersType()
		{
			using (var server = new LoopbackServer(request => SaltReply))
			{
				var client = new BackendServiceClient("field-app", "t1", server.Url);

				var salt = client.GetSalt("ada@example.com");

				Assert.Equal("s4lt", salt.Salt);
				Assert.Equal(1000, salt.HashCount);
				Assert.Null(salt.Message);
				Assert.Equal(RemoteResponseExecutionResultEnum.Success, salt.Result);
				// TryDequeue gives the first request posted. The comparison below expects the
				// arguments in call order, with the client's identifier and tag ahead of the
				// email.
				Assert.True(server.Requests.TryDequeue(out var request));
				Assert.Equal("<Command Name=\"GetSalt\" Version=\"1\">"
					+ "<Argument Name=\"applicationIdentifier\">field-app</Argument>"
					+ "<Argument Name=\"tag\">t1</Argument>"
					+ "<Argument Name=\"email\">ada@example.com</Argument></Command>", request.ToString(SaveOptions.DisableFormatting));
			}
		}

		[Fact]
		public void FailedExecutionResultReachesTheCaller()
		{
			var reply = "<Response Result=\"Success\"><Value><Message>Wrong password</Message><Result>WrongPassword</Result></Value></Response>";
			using (var server = new LoopbackServer(request => reply))
			{
				// Built without a tag, so only the identifier precedes the call's own arguments.
				var client = new BackendServiceClient("field-app", server.Url);

				var response = client.SetPassword("token", 5, "hash");

				// The outer Result is Success, so the inner WrongPassword comes back inside the
				// reply object instead of being thrown.
				Assert.Equal(RemoteResponseExecutionResultEnum.WrongPassword, response.Result);
				Assert.Equal("Wrong password", response.Message);
			}
		}

		[Fact]
		public void ServerErrorReachesEveryFormAsServerException()
		{
			// The Response element itself carries a non-Success Result and no Value; every calling
			// form must turn this into a ServerException.
			var reply = "<Response Result=\"InvalidInput\" Message=\"mfarequired\"/>";
			using (var server = new LoopbackServer(request => reply))
			{
				var client = new BaseClient(server.Url, false);
				var cb = new BaseClient.CommandBuilder("GetUser", 1).AddArgumentSimple("auth", "a");

				var blocking = Assert.Throws<BaseClient.ServerException>(() => client.SendCommand<ResponseUser>(cb));
				// Blocks on the task from ThrowsAsync to get the exception it caught.
				var async = Assert.ThrowsAsync<BaseClient.ServerException>(() => client.SendCommandAsync<ResponseUser>(cb)).Result;
				var begun = new TaskCompletionSource<(Exception, XElement)>();
				// Either callback completes the source. The success callback yields a null pair,
				// so taking the wrong path fails the assertions below instead of hanging.
				client.BeginSendCommand<ResponseUser>(cb, (e, xe) => begun.SetResult((e, xe)), r => begun.SetResult((null, null)));
				var (error, errorXml) = begun.Task.Result;

				Assert.Equal("InvalidInput", blocking.ResultCode);
				Assert.Equal("mfarequired", blocking.Message);
				Assert.Equal("InvalidInput", async.ResultCode);
				Assert.Equal("InvalidInput", Assert.IsType<BaseClient.ServerException>(error).ResultCode);
				Assert.Equal("mfarequired", errorXml.Attribute("Message").Value);
			}
		}

		[Fact]
		public void TheThreeFormsSendTheSameCommand()
		{
			using (var server = new LoopbackServer(request => "<Response Result=\"Success\"><Value>7</Value></Response>"))
			{
				// The extra constructor argument appears as the Service attribute on every
				// Command.
				var client = new BaseClient(server.Url, "Mobile", false);
				// A list argument is written as one Item element per entry.
				var cb = new BaseClient.CommandBuilder("Count", 2).AddArgument("ids", new List<int> { 1, 2 });

				var blocking = client.SendCommand<int>(cb);
				var async = client.SendCommandAsync<int>(cb).Result;
				var begun = new TaskCompletionSource<int>();
				client.BeginSendCommand<int>(cb, (e, xe) => begun.SetException(e), r => begun.SetResult(r));

				Assert.Equal(new[] { 7, 7, 7 }, new[] { blocking, async, begun.Task.Result });
				// Requests keeps all three posts, so Distinct leaving a single body proves the
				// three forms wrote identical XML.
				var bodies = server.Requests.Select(r => r.ToString(SaveOptions.DisableFormatting)).Distinct().ToList();
				Assert.Equal("<Command Name=\"Count\" Version=\"2\" Service=\"Mobile\"><Argument Name=\"ids\"><Item>1</Item><Item>2</Item></Argument></Command>", Assert.Single(bodies));
			}
		}

		[Fact]
		public void WrongEndpointMovesTheClientAndSendsAgain()
		{
			using (var right = new LoopbackServer(request => "<Response Result=\"Success\"><Value>ok</Value></Response>"))
			using (var wrong = new LoopbackServer(request => "<Response Result=\"WrongEndpoint\"/>"))
			{
				// The client starts on the wrong server. Its WrongEndpointHandler switches URL,
				// and the same command is then sent once more.
				var client = new MovingClient(wrong.Url, right.Url);

				var result = client.SendCommand<string>(new BaseClient.CommandBuilder("Ping", 1));

				Assert.Equal("ok", result);
				Assert.Equal(right.Url, client.URL);
				// One request on each server shows the command was resent exactly once, and only
				// to the new URL.
				Assert.Single(wrong.Requests);
				Assert.Single(right.Requests);
			}
		}

		[Fact]
		public void UnreachableServiceIsANetworkException()
		{
			using (var server = new LoopbackServer(request => ""))
			{
				var url = server.Url;
				// Disposing here leaves a URL that no server listens on; the using block disposes
				// it again at its end.
				server.Dispose();
				// The timeout bounds how long the failing connection may take before
				// NetworkException is thrown.
				var client = new BaseClient(url, false) { TimeoutMilis = 5000 };

				Assert.Throws<BaseClient.NetworkException>(() => client.SendCommand<string>(new BaseClient.CommandBuilder("Ping", 1)));
			}
		}

		/// <summary>
		/// A client that moves to a second URL when the server answers WrongEndpoint, so the resend
		/// target can be checked.
		/// </summary>
		class MovingClient : BaseClient
		{
			readonly string _next;

			public MovingClient(string url, string next) : base(url, false)
			{
				_next = next;
			}

			/// <summary>
			/// Runs on a WrongEndpoint reply; once it has set URL, the retried command goes to the
			/// new address.
			/// </summary>
			protected override void WrongEndpointHandler()
			{
				URL = _next;
			}
		}
	}
}
