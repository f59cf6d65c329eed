using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using RalsaRo.Util;

namespace RalsaRo.Xml
{
	/// <summary>
	/// Turns objects into XML elements and back; the RPC client sends its arguments and reads its
	/// replies with it, and the app stores cached and outgoing data with it. The rules:
	/// - null is an empty element with Null="true";
	/// - strings are text (made XML safe); numbers, booleans, dates and time spans are text in
	///   XmlConvert's invariant forms (dates keep their kind, "o"-style); enums are their member
	///   names; Guids are text; byte arrays are base64;
	/// - lists and arrays hold one Item element per entry, dictionaries one Item with a Key and a
	///   Value element per entry;
	/// - other objects hold one element per public field and public read/write property, named
	///   after the member (a [DataContract] type: its [DataMember]s only, under their Name);
	/// - where the value's type is not the declared type (object, interfaces, subclasses) the
	///   element carries Type="full name, assembly".
	/// Reading back, a member missing from the XML throws ArgumentMissingException, unless it is
	/// marked [DataMember(IsRequired = false)]; elements that match no member are skipped.
	/// </summary>
	public class Serializer
	{
		/// <summary>
		/// Thrown when the XML lacks a member that the type requires, e.g. data written by an
		/// older version of a class.
		/// </summary>
		public class ArgumentMissingException : Exception
		{
			public string MemberName { get; }

			public ArgumentMissingException(Type type, string memberName)
				: base("The XML for " + type.FullName + " has no value for the required member " + memberName)
			{
				MemberName = memberName;
			}
		}

		public const string NullAttribute = "Null";
		public const string TypeAttribute = "Type";
		public const string ItemElement = "Item";

		public XElement Serialize(object obj)
		{
			var type = obj?.GetType() ?? typeof(object);
			return Serialize(ElementName(type), obj, type);
		}

		public XElement Serialize(XName elementName, object value, Type declaredType)
		{
			var element = new XElement(elementName);
			WriteValue(element, value, declaredType);
			return element;
		}

		public string SerializeToString(object obj)
		{
			return Serialize(obj).ToString(SaveOptions.DisableFormatting);
		}

		public T Deserialize<T>(XElement element)
		{
			return (T)Deserialize(element, typeof(T));
		}

		public T Deserialize<T>(string xml)
		{
			return Deserialize<T>(XElement.Parse(xml, LoadOptions.PreserveWhitespace));
		}

		public object Deserialize(XElement element, Type type)
		{
			return ReadValue(element, type);
		}

		/// <summary>
		/// The types written as one piece of text.
		/// </summary>
		public static bool IsSimpleType(Type type)
		{
			type = Nullable.GetUnderlyingType(type) ?? type;
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
				|| type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Guid);
		}

		public static string ToText(object value)
		{
			switch (value)
			{
				case string s: return XmlUtilities.MakeXmlSafe(s);
				case Enum e: return e.ToString();
				case bool b: return XmlConvert.ToString(b);
				case char c: return XmlConvert.ToString(c);
				case DateTime d: return XmlConvert.ToString(d, XmlDateTimeSerializationMode.RoundtripKind);
				case DateTimeOffset o: return XmlConvert.ToString(o);
				case TimeSpan t: return XmlConvert.ToString(t);
				case Guid g: return g.ToString();
				case double d: return XmlConvert.ToString(d);
				case float f: return XmlConvert.ToString(f);
				case decimal m: return XmlConvert.ToString(m);
				case IFormattable n: return n.ToString(null, System.Globalization.CultureInfo.InvariantCulture);
				default: throw new ArgumentException("Not a simple value: " + value.GetType().FullName);
			}
		}

		public static object FromText(string text, Type type)
		{
			type = Nullable.GetUnderlyingType(type) ?? type;
			if (type == typeof(string)) return text;
			if (type.IsEnum) return Enum.Parse(type, text);
			if (type == typeof(DateTime)) return XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.RoundtripKind);
			if (type == typeof(DateTimeOffset)) return XmlConvert.ToDateTimeOffset(text);
			if (type == typeof(TimeSpan)) return XmlConvert.ToTimeSpan(text);
			if (type == typeof(Guid)) return Guid.Parse(text);
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.Boolean: return XmlConvert.ToBoolean(text);
				case TypeCode.Char: return XmlConvert.ToChar(text);
				case TypeCode.Double: return XmlConvert.ToDouble(text);
				case TypeCode.Single: return XmlConvert.ToSingle(text);
				case TypeCode.Decimal: return XmlConvert.ToDecimal(text);
				case TypeCode.SByte: return XmlConvert.ToSByte(text);
				case TypeCode.Byte: return XmlConvert.ToByte(text);
				case TypeCode.Int16: return XmlConvert.ToInt16(text);
				case TypeCode.UInt16: return XmlConvert.ToUInt16(text);
				case TypeCode.Int32: return XmlConvert.ToInt32(text);
				case TypeCode.UInt32: return XmlConvert.ToUInt32(text);
				case TypeCode.Int64: return XmlConvert.ToInt64(text);
				case TypeCode.UInt64: return XmlConvert.ToUInt64(text);
				default: throw new ArgumentException("Not a simple type: " + type.FullName);
			}
		}

		/// <summary>
		/// Writes value into element (which may already carry attributes of its own).
		/// </summary>
		public void WriteValue(XElement element, object value, Type declaredType)
		{
			if (value == null)
			{
				element.SetAttributeValue(NullAttribute, "true");
				return;
			}
			var type = value.GetType();
			if (type != declaredType && type != Nullable.GetUnderlyingType(declaredType))
				element.SetAttributeValue(TypeAttribute, type.FullName + ", " + type.Assembly.GetName().Name);

			if (IsSimpleType(type))
			{
				element.Add(new XText(ToText(value)));
			}
			else if (value is byte[] bytes)
			{
				element.Add(new XText(Convert.ToBase64String(bytes)));
			}
			else if (value is IDictionary dictionary)
			{
				var (keyType, valueType) = DictionaryTypes(type);
				foreach (DictionaryEntry entry in dictionary)
					element.Add(new XElement(ItemElement, Serialize("Key", entry.Key, keyType), Serialize("Value", entry.Value, valueType)));
			}
			else if (value is IEnumerable list)
			{
				var itemType = ItemType(type);
				foreach (var item in list)
					element.Add(Serialize(ItemElement, item, itemType));
			}
			else
			{
				foreach (var member in Members(type))
					element.Add(Serialize(member.Name, member.GetValue(value), member.Type));
			}
		}

		private object ReadValue(XElement element, Type type)
		{
			if (element.Attribute(NullAttribute)?.Value == "true")
				return null;
			var typeName = element.Attribute(TypeAttribute)?.Value;
			if (typeName != null)
			{
				var actual = Type.GetType(typeName);
				if (actual != null && type.IsAssignableFrom(actual))
					type = actual;
			}

			if (IsSimpleType(type))
				return FromText(element.Value, type);
			if (type == typeof(byte[]))
				return Convert.FromBase64String(element.Value);
			if (typeof(IDictionary).IsAssignableFrom(type))
			{
				var (keyType, valueType) = DictionaryTypes(type);
				var dictionary = (IDictionary)Activator.CreateInstance(type);
				foreach (var item in element.Elements(ItemElement))
					dictionary[ReadValue(item.Element("Key"), keyType)] = ReadValue(item.Element("Value"), valueType);
				return dictionary;
			}
			if (type.IsArray)
			{
				var items = element.Elements(ItemElement).Select(item => ReadValue(item, type.GetElementType())).ToList();
				var array = Array.CreateInstance(type.GetElementType(), items.Count);
				for (int i = 0; i < items.Count; i++)
					array.SetValue(items[i], i);
				return array;
			}
			if (typeof(IEnumerable).IsAssignableFrom(type))
			{
				var itemType = ItemType(type);
				var listType = type.IsInterface ? typeof(List<>).MakeGenericType(itemType) : type;
				var list = (IList)Activator.CreateInstance(listType);
				foreach (var item in element.Elements(ItemElement))
					list.Add(ReadValue(item, itemType));
				return list;
			}

			var obj = Activator.CreateInstance(type, nonPublic: true);
			var children = element.Elements().GroupBy(e => e.Name.LocalName).ToDictionary(g => g.Key, g => g.First());
			foreach (var member in Members(type))
			{
				if (children.TryGetValue(member.Name, out var child))
					member.SetValue(obj, ReadValue(child, member.Type));
				else if (member.IsRequired)
					throw new ArgumentMissingException(type, member.Name);
			}
			return obj;
		}

		private static XName ElementName(Type type)
		{
			return XmlConvert.EncodeLocalName(type.IsGenericType ? type.Name.Substring(0, type.Name.IndexOf('`')) : type.Name.Replace("[]", "Array"));
		}

		private static Type ItemType(Type type)
		{
			if (type.IsArray)
				return type.GetElementType();
			var enumerable = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>) ? type
				: type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
			return enumerable?.GetGenericArguments()[0] ?? typeof(object);
		}

		private static (Type, Type) DictionaryTypes(Type type)
		{
			var dictionary = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IDictionary<,>) ? type
				: type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDictionary<,>));
			var arguments = dictionary?.GetGenericArguments() ?? new[] { typeof(object), typeof(object) };
			return (arguments[0], arguments[1]);
		}

		private class Member
		{
			public string Name;
			public Type Type;
			public bool IsRequired;
			public Func<object, object> GetValue;
			public Action<object, object> SetValue;
		}

		private static readonly Dictionary<Type, List<Member>> s_members = new Dictionary<Type, List<Member>>();

		/// <summary>
		/// Public instance fields and read/write properties, in declaration order, base class
		/// members first.
		/// </summary>
		private static List<Member> Members(Type type)
		{
			lock (s_members)
			{
				if (s_members.TryGetValue(type, out var cached))
					return cached;
			}
			bool dataContract = type.GetCustomAttribute<DataContractAttribute>() != null;
			var members = new List<Member>();
			foreach (var info in type.GetMembers(BindingFlags.Public | BindingFlags.Instance)
				.Where(m => m is FieldInfo || m is PropertyInfo)
				.OrderBy(m => Depth(m.DeclaringType)).ThenBy(m => m.MetadataToken))
			{
				if (info.GetCustomAttribute<XmlIgnoreAttribute>() != null || info.GetCustomAttribute<IgnoreDataMemberAttribute>() != null)
					continue;
				var dataMember = info.GetCustomAttribute<DataMemberAttribute>();
				if (dataContract && dataMember == null)
					continue;
				var member = new Member
				{
					Name = dataMember?.Name ?? info.Name,
					// Only an explicit [DataMember(IsRequired = false)] makes a member optional.
					IsRequired = dataMember == null || dataMember.IsRequired || !info.CustomAttributes
						.Any(a => a.AttributeType == typeof(DataMemberAttribute) && a.NamedArguments.Any(n => n.MemberName == nameof(DataMemberAttribute.IsRequired))),
				};
				if (info is FieldInfo field)
				{
					if (field.IsInitOnly || field.IsLiteral)
						continue;
					member.Type = field.FieldType;
					member.GetValue = field.GetValue;
					member.SetValue = field.SetValue;
				}
				else
				{
					var property = (PropertyInfo)info;
					if (property.GetIndexParameters().Length > 0 || property.GetGetMethod() == null || property.GetSetMethod() == null)
						continue;
					member.Type = property.PropertyType;
					member.GetValue = property.GetValue;
					member.SetValue = property.SetValue;
				}
				members.Add(member);
			}
			lock (s_members)
				s_members[type] = members;
			return members;
		}

		private static int Depth(Type type)
		{
			int depth = 0;
			for (var t = type; t != null; t = t.BaseType)
				depth++;
			return depth;
		}
	}
}
