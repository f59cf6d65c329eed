// Stands in for Android.Runtime.JavaList<T> of Mono.Android: a java.util.List seen as an IList<T>. A list handed
// across is kept under its handle and comes back as the same items.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Android.Runtime
{
	[Register ("java/util/ArrayList", DoNotGenerateAcw = true)]
	public class JavaList<T> : Java.Lang.Object, IList<T>
	{
		/// <summary>
		/// Items live in a managed List in this stub, whereas Mono.Android's JavaList works on a
		/// Java list through JNI, and FromJniHandle gives null for a handle with nothing stored.
		/// </summary>
		readonly List<T> items;

		public JavaList ()
		{
			items = new List<T> ();
		}

		public JavaList (IEnumerable<T> items)
		{
			this.items = new List<T> (items);
		}

		public static IntPtr ToLocalJniHandle (IList<T> items)
		{
			if (items == null)
				return IntPtr.Zero;
			return items is JavaList<T> list ? list.Handle : PeerTable.AddValue (items);
		}

		public static IList<T> FromJniHandle (IntPtr handle, JniHandleOwnership transfer)
		{
			if (handle == IntPtr.Zero)
				return null;
			if (PeerTable.GetPeer (handle) is JavaList<T> list)
				return list;
			var value = PeerTable.GetValue (handle) as IEnumerable<T>;
			if (transfer != JniHandleOwnership.DoNotTransfer)
				PeerTable.RemoveValue (handle);
			return value == null ? null : new JavaList<T> (value);
		}

		public T this [int index] { get => items [index]; set => items [index] = value; }
		public int Count => items.Count;
		public bool IsReadOnly => false;
		public void Add (T item) => items.Add (item);
		public void Clear () => items.Clear ();
		public bool Contains (T item) => items.Contains (item);
		public void CopyTo (T [] array, int arrayIndex) => items.CopyTo (array, arrayIndex);
		public IEnumerator<T> GetEnumerator () => items.GetEnumerator ();
		public int IndexOf (T item) => items.IndexOf (item);
		public void Insert (int index, T item) => items.Insert (index, item);
		public bool Remove (T item) => items.Remove (item);
		public void RemoveAt (int index) => items.RemoveAt (index);
		IEnumerator IEnumerable.GetEnumerator () => items.GetEnumerator ();
	}
}
