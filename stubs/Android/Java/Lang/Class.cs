// Stands in for Java.Lang.Class of Mono.Android: the Java class of a managed type. No Java class stands behind the
// stand-in's types, so a class declares no Java fields.
using System;
using Android.Runtime;

namespace Java.Lang
{
	[Register ("java/lang/Class", DoNotGenerateAcw = true)]
	public sealed class Class : Object
	{
		readonly Type type;

		Class (Type type)
		{
			this.type = type;
		}

		public static Class FromType (Type type) => new Class (type ?? throw new ArgumentNullException (nameof (type)));

		public string Name {
			get {
				var attributes = type.GetCustomAttributes (typeof (RegisterAttribute), false);
				return attributes.Length > 0 ? ((RegisterAttribute) attributes [0]).Name.Replace ('/', '.') : type.FullName;
			}
		}

		public string SimpleName => Name.Substring (Name.LastIndexOfAny (new [] { '.', '$' }) + 1);

		public Java.Lang.Reflect.Field [] GetDeclaredFields () => Array.Empty<Java.Lang.Reflect.Field> ();

		public Java.Lang.Reflect.Field GetDeclaredField (string name) => throw new NoSuchFieldException (name);

		public bool IsInstance (Object obj) => type.IsInstanceOfType (obj);

		public override string ToString () => "class " + Name;
	}
}
