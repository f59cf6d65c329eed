// Stands in for Java.Nio.Buffer of Mono.Android: position, limit and capacity of a buffer.
using System;
using Android.Runtime;

namespace Java.Nio
{
	[Register ("java/nio/Buffer", DoNotGenerateAcw = true)]
	public abstract class Buffer : Java.Lang.Object
	{
		int position, limit;

		protected Buffer (int capacity)
		{
			this.capacity = capacity;
			limit = capacity;
		}

		readonly int capacity;

		public int Capacity () => capacity;

		public int Position () => position;

		public Buffer Position (int newPosition)
		{
			if (newPosition < 0 || newPosition > limit)
				throw new Java.Lang.IllegalArgumentException ("newPosition > limit");
			position = newPosition;
			return this;
		}

		public int Limit () => limit;

		public Buffer Limit (int newLimit)
		{
			// No check; Java rejects a limit below 0 or above capacity.
			limit = newLimit;
			if (position > limit)
				position = limit;
			return this;
		}

		public int Remaining () => limit - position;

		public bool HasRemaining => position < limit;

		public Buffer Rewind ()
		{
			position = 0;
			return this;
		}

		public Buffer Flip ()
		{
			limit = position;
			position = 0;
			return this;
		}

		public Buffer Clear ()
		{
			position = 0;
			limit = capacity;
			return this;
		}

		internal int Advance (int count)
		{
			// Gets also throw BufferOverflowException here; Java throws BufferUnderflowException.
			if (count > Remaining ())
				throw new BufferOverflowException ();
			var at = position;
			position += count;
			return at;
		}
	}
}
