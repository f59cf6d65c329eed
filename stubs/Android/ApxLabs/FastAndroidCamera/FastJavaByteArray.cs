// Stands in for ApxLabs.FastAndroidCamera.FastJavaByteArray (FastAndroidCamera): a Java byte array shared with the camera
// without copying; here a managed array handed across under its handle (JNIEnv.NewArray), which a frame's handle names.
using System;
using System.Collections;
using System.Collections.Generic;
using Android.Runtime;

namespace ApxLabs.FastAndroidCamera
{
	public sealed class FastJavaByteArray : Java.Lang.Object, IList<byte>
	{
		readonly byte [] bytes;

		public FastJavaByteArray (int length)
			: this (JNIEnv.NewArray (new byte [length > 0 ? length : throw new ArgumentOutOfRangeException (nameof (length))]), false)
		{
		}

		public FastJavaByteArray (IntPtr handle, bool readOnly = true)
			: base (handle, JniHandleOwnership.DoNotTransfer)
		{
			bytes = JNIEnv.GetArray<byte> (handle) ?? throw new ArgumentException ("The handle names no Java byte array.", nameof (handle));
		}

		public int Count => bytes.Length;
		/// <summary>
		/// Always false here, and the readOnly argument is ignored, whereas the library's array
		/// reports it and refuses writes when it is read-only.
		/// </summary>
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
