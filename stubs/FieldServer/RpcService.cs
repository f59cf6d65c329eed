// Stands in for the app's servers: the RPC side of one service. A command (<Command Name Version><Argument Name>…)
// runs the public method of the same name; its parameters take the arguments of the same names, read with the
// app's own serializer (RalsaRo.Xml.Serializer), and its result goes back as <Response Result="Success"><Value>.
// A CommandFailure becomes a reply with that result code and message.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using RalsaRo.Xml;

namespace FieldServer
{
	public abstract class RpcService
	{
		public const string InvalidInput = "InvalidInput";
		public const string UnknownAuthentication = "UnknownAuthentication";
		public const string AccessViolation = "AccessViolation";
		public const string UnknownCommand = "UnknownCommand";

		static readonly Serializer s_serializer = new Serializer();

		protected readonly ServerData Data;

		protected RpcService(ServerData data)
		{
			Data = data;
		}

		/// <summary>
		/// Called with every command's arguments before its method runs (to check the caller).
		/// </summary>
		protected virtual void BeginCommand(MethodInfo method, IReadOnlyDictionary<string, XElement> arguments)
		{
		}

		public XElement Handle(XElement command)
		{
			try
			{
				if (command.Name.LocalName != "Command")
					throw new CommandFailure(InvalidInput, "not a command");
				var name = (string)command.Attribute("Name");
				var method = GetType().GetMethod(name ?? "", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (method == null)
				{
					Console.Error.WriteLine(GetType().Name + ": unknown command " + name);
					throw new CommandFailure(UnknownCommand, "unknown command " + name);
				}

				var arguments = new Dictionary<string, XElement>();
				foreach (var argument in command.Elements("Argument"))
					arguments[(string)argument.Attribute("Name")] = argument;

				object result;
				lock (Data)
				{
					BeginCommand(method, arguments);
					var values = method.GetParameters().Select(p => ReadArgument(arguments, p)).ToArray();
					try
					{
						result = method.Invoke(this, values);
					}
					catch (TargetInvocationException e) when (e.InnerException != null)
					{
						throw e.InnerException;
					}
				}

				var response = new XElement("Response", new XAttribute("Result", "Success"));
				if (method.ReturnType != typeof(void))
					response.Add(s_serializer.Serialize("Value", result, method.ReturnType));
				return response;
			}
			catch (CommandFailure e)
			{
				return Failure(e.Result, e.Message);
			}
			catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException || e is Serializer.ArgumentMissingException)
			{
				return Failure(InvalidInput, e.Message);
			}
		}

		public static XElement Failure(string result, string message)
		{
			return new XElement("Response", new XAttribute("Result", result), new XAttribute("Message", message ?? result));
		}

		protected static T Read<T>(IReadOnlyDictionary<string, XElement> arguments, string name)
		{
			if (!arguments.TryGetValue(name, out var argument))
				throw new CommandFailure(InvalidInput, "missing argument " + name);
			return s_serializer.Deserialize<T>(argument);
		}

		static object ReadArgument(IReadOnlyDictionary<string, XElement> arguments, ParameterInfo parameter)
		{
			if (!arguments.TryGetValue(parameter.Name, out var argument))
			{
				if (parameter.HasDefaultValue)
					return parameter.DefaultValue;
				throw new CommandFailure(InvalidInput, "missing argument " + parameter.Name);
			}
			return s_serializer.Deserialize(argument, parameter.ParameterType);
		}
	}
}
