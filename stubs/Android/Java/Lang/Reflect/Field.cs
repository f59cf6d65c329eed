// Stands in for Java.Lang.Reflect.Field of Mono.Android (a Java field; the stand-in's classes declare none).
using Android.Runtime;

namespace Java.Lang.Reflect
{
	[Register ("java/lang/reflect/Field", DoNotGenerateAcw = true)]
	public sealed class Field : Java.Lang.Object
	{
		Field ()
		{
		}

		public string Name { get; private set; }

		public bool Accessible { get; set; }

		public Java.Lang.Object Get (Java.Lang.Object obj) => null;

		public void Set (Java.Lang.Object obj, Java.Lang.Object value)
		{
		}
	}
}
