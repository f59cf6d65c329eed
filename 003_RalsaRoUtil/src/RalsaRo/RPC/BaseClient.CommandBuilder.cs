using System;
using System.Collections.Generic;
using System.Xml.Linq;
using RalsaRo.Xml;

namespace RalsaRo.RPC
{
	public partial class BaseClient
	{
		/// <summary>
		/// One command: its name, its version and its arguments in the order they were added. The
		/// arguments are serialised as they are added, so a later change to an argument object
		/// does not change the command.
		/// </summary>
		public class CommandBuilder
		{
			public string Name { get; }
			public int Version { get; }

			private readonly List<XElement> _arguments = new List<XElement>();
			private static readonly Serializer s_serializer = new Serializer();

			public CommandBuilder(string name, int version)
			{
				Name = name;
				Version = version;
			}

			public IReadOnlyList<XElement> Arguments => _arguments;

			/// <summary>
			/// Any value: objects, lists, enums, byte arrays and simple values, serialised by the
			/// RalsaRo.Xml.Serializer rules against the declared type T.
			/// </summary>
			public CommandBuilder AddArgument<T>(string name, T value)
			{
				var argument = new XElement(ArgumentElement, new XAttribute(NameAttribute, name));
				s_serializer.WriteValue(argument, value, typeof(T));
				_arguments.Add(argument);
				return this;
			}

			/// <summary>
			/// A single value written as text: strings, numbers, booleans, dates, Guids (and their
			/// nullable forms). Other types throw ArgumentException.
			/// </summary>
			public CommandBuilder AddArgumentSimple<T>(string name, T value)
			{
				if (!Serializer.IsSimpleType(typeof(T)))
					throw new ArgumentException("AddArgumentSimple takes simple values only, not " + typeof(T).FullName, nameof(value));
				var argument = new XElement(ArgumentElement, new XAttribute(NameAttribute, name));
				if (value == null)
					argument.SetAttributeValue(Serializer.NullAttribute, "true");
				else
					argument.Add(new XText(Serializer.ToText(value)));
				_arguments.Add(argument);
				return this;
			}
		}
	}
}
