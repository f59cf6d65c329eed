// Stands in for Android.Runtime.JavaDictionary<K, V> of Mono.Android: a java.util.Map seen as an IDictionary. A map
// handed across is kept under its handle and comes back with the same entries.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Android.Runtime
{
	[Register ("java/util/HashMap", DoNotGenerateAcw = true)]
	public class JavaDictionary<K, V> : Java.Lang.Object, IDictionary<K, V>
	{
		/// <summary>
		/// Entries live in a managed Dictionary in this stub, whereas Mono.Android's JavaDictionary
		/// reads and writes a Java map through JNI.
		/// </summary>
		readonly Dictionary<K, V> entries;

		public JavaDictionary ()
		{
			entries = new Dictionary<K, V> ();
		}

		public JavaDictionary (IDictionary<K, V> entries)
		{
			this.entries = new Dictionary<K, V> (entries);
		}

		public static IntPtr ToLocalJniHandle (IDictionary<K, V> dictionary)
		{
			if (dictionary == null)
				return IntPtr.Zero;
			return dictionary is JavaDictionary<K, V> map ? map.Handle : PeerTable.AddValue (dictionary);
		}

		public static IDictionary<K, V> FromJniHandle (IntPtr handle, JniHandleOwnership transfer)
		{
			if (handle == IntPtr.Zero)
				return null;
			if (PeerTable.GetPeer (handle) is JavaDictionary<K, V> map)
				return map;
			var value = PeerTable.GetValue (handle) as IDictionary<K, V>;
			if (transfer != JniHandleOwnership.DoNotTransfer)
				PeerTable.RemoveValue (handle);
			// A handle with nothing stored gives null here, where Mono.Android would wrap the Java
			// map behind it.
			return value == null ? null : new JavaDictionary<K, V> (value);
		}

		public V this [K key] { get => entries [key]; set => entries [key] = value; }
		public ICollection<K> Keys => entries.Keys;
		public ICollection<V> Values => entries.Values;
		public int Count => entries.Count;
		public bool IsReadOnly => false;
		public void Add (K key, V value) => entries.Add (key, value);
		public void Add (KeyValuePair<K, V> item) => entries.Add (item.Key, item.Value);
		public void Clear () => entries.Clear ();
		public bool Contains (KeyValuePair<K, V> item) => ((ICollection<KeyValuePair<K, V>>) entries).Contains (item);
		public bool ContainsKey (K key) => entries.ContainsKey (key);
		public void CopyTo (KeyValuePair<K, V> [] array, int arrayIndex) => ((ICollection<KeyValuePair<K, V>>) entries).CopyTo (array, arrayIndex);
		public IEnumerator<KeyValuePair<K, V>> GetEnumerator () => entries.GetEnumerator ();
		public bool Remove (K key) => entries.Remove (key);
		public bool Remove (KeyValuePair<K, V> item) => ((ICollection<KeyValuePair<K, V>>) entries).Remove (item);
		public bool TryGetValue (K key, out V value) => entries.TryGetValue (key, out value);
		IEnumerator IEnumerable.GetEnumerator () => entries.GetEnumerator ();
	}
}
