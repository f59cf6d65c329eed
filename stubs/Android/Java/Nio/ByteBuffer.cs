// Stands in for Java.Nio.ByteBuffer of Mono.Android: bytes in memory with a position.
using System;
using Android.Runtime;

namespace Java.Nio
{
	[Register ("java/nio/ByteBuffer", DoNotGenerateAcw = true)]
	public class ByteBuffer : Buffer
	{
		readonly byte [] bytes;
		ByteOrder order = ByteOrder.BigEndian;

		ByteBuffer (byte [] bytes)
			: base (bytes.Length)
		{
			this.bytes = bytes;
		}

		public static ByteBuffer Allocate (int capacity) => new ByteBuffer (new byte [capacity]);

		public static ByteBuffer AllocateDirect (int capacity) => Allocate (capacity);

		public static ByteBuffer Wrap (byte [] array) => new ByteBuffer (array);

		public bool HasArray => true;

		public byte [] ToArray () => bytes;

		public byte [] Array () => bytes;

		public ByteOrder Order () => order;

		public ByteBuffer Order (ByteOrder bo)
		{
			order = bo;
			return this;
		}

		public ByteBuffer Put (byte [] src)
		{
			System.Array.Copy (src, 0, bytes, Advance (src.Length), src.Length);
			return this;
		}

		public ByteBuffer Put (sbyte b)
		{
			bytes [Advance (1)] = (byte) b;
			return this;
		}

		public ByteBuffer Get (byte [] dst)
		{
			System.Array.Copy (bytes, Advance (dst.Length), dst, 0, dst.Length);
			return this;
		}

		public sbyte Get () => (sbyte) bytes [Advance (1)];

		/// <summary>
		/// Checks only array bounds, not the limit; Java throws IndexOutOfBoundsException past the
		/// limit.
		/// </summary>
		public sbyte Get (int index) => (sbyte) bytes [index];
	}
}
