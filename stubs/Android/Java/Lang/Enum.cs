// Stands in for Java.Lang.Enum of Mono.Android: the peer of a Java enum constant. A constant read from a static
// field carries the field's name in its handle (see JniPeerMembers.JniStaticFields), which Name() gives back.
using System;
using Android.Runtime;

namespace Java.Lang
{
	[Register ("java/lang/Enum", DoNotGenerateAcw = true)]
	public abstract class Enum : Object
	{
		protected Enum (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public string Name ()
		{
			var field = PeerTable.NameOf (Handle);
			if (field == null)
				return null;
			// "<class>.<FIELD>.<signature>"
			var parts = field.Split ('.');
			return parts.Length >= 2 ? parts [parts.Length - 2] : field;
		}

		public override string ToString () => Name () ?? base.ToString ();
	}
}
