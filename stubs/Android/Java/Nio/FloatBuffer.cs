// Stands in for Java.Nio.FloatBuffer of Mono.Android: floats in memory with a position.
using System;
using Android.Runtime;

namespace Java.Nio
{
	[Register ("java/nio/FloatBuffer", DoNotGenerateAcw = true)]
	public class FloatBuffer : Buffer
	{
		readonly float [] floats;

		FloatBuffer (float [] floats)
			: base (floats.Length)
		{
			this.floats = floats;
		}

		public static FloatBuffer Allocate (int capacity) => new FloatBuffer (new float [capacity]);

		public static FloatBuffer Wrap (float [] array) => new FloatBuffer (array);

		public float Get () => floats [Advance (1)];

		/// <summary>
		/// Ignores the limit, unlike Java.
		/// </summary>
		public float Get (int index) => floats [index];

		public FloatBuffer Get (float [] dst, int offset, int length)
		{
			// Too few floats throws BufferOverflowException; Java throws BufferUnderflowException.
			System.Array.Copy (floats, Advance (length), dst, offset, length);
			return this;
		}

		public FloatBuffer Put (float f)
		{
			floats [Advance (1)] = f;
			return this;
		}

		public FloatBuffer Put (float [] src)
		{
			System.Array.Copy (src, 0, floats, Advance (src.Length), src.Length);
			return this;
		}
	}
}
