// Stands in for ApxLabs.FastAndroidCamera.FastJavaByteArray (FastAndroidCamera): a byte array shared with the camera
// without copying, here a managed array.
using System;
using System.Collections;
using System.Collections.Generic;

namespace ApxLabs.FastAndroidCamera
{
	public sealed class FastJavaByteArray : Java.Lang.Object, IList<byte>
	{
		readonly byte [] bytes;

		public FastJavaByteArray (int length)
		{
			if (length <= 0)
				throw new ArgumentOutOfRangeException (nameof (length));
			bytes = new byte [length];
		}

		public FastJavaByteArray (IntPtr handle, bool readOnly = true)
			: this (1)
		{
		}

		public int Count => bytes.Length;
		public bool IsReadOnly => false;
		public byte this [int index] { get => bytes [index]; set => bytes [index] = value; }
		public int IndexOf (byte item) => Array.IndexOf (bytes, item);
		public bool Contains (byte item) => IndexOf (item) >= 0;
		public void CopyTo (byte [] array, int arrayIndex) => bytes.CopyTo (array, arrayIndex);
		public IEnumerator<byte> GetEnumerator () => ((IEnumerable<byte>) bytes).GetEnumerator ();
		IEnumerator IEnumerable.GetEnumerator () => bytes.GetEnumerator ();
		public void Add (byte item) => throw new NotSupportedException ("FastJavaByteArray is fixed length");
		public void Clear () => throw new NotSupportedException ("FastJavaByteArray is fixed length");
		public void Insert (int index, byte item) => throw new NotSupportedException ("FastJavaByteArray is fixed length");
		public bool Remove (byte item) => throw new NotSupportedException ("FastJavaByteArray is fixed length");
		public void RemoveAt (int index) => throw new NotSupportedException ("FastJavaByteArray is fixed length");
	}
}
