// Stands in for Java.Nio.ByteOrder of Mono.Android.
using Android.Runtime;

namespace Java.Nio
{
	[Register ("java/nio/ByteOrder", DoNotGenerateAcw = true)]
	public sealed class ByteOrder : Java.Lang.Object
	{
		public static readonly ByteOrder BigEndian = new ByteOrder ("BIG_ENDIAN");
		public static readonly ByteOrder LittleEndian = new ByteOrder ("LITTLE_ENDIAN");

		readonly string name;

		ByteOrder (string name)
		{
			this.name = name;
		}

		public static ByteOrder NativeOrder () => System.BitConverter.IsLittleEndian ? LittleEndian : BigEndian;

		public override string ToString () => name;
	}
}
