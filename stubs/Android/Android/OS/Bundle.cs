// Stands in for Android.OS.Bundle of Mono.Android: a map of saved state.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.OS
{
	[Register ("android/os/Bundle", DoNotGenerateAcw = true)]
	public sealed class Bundle : Java.Lang.Object
	{
		/// <summary>
		/// A null key throws here, since Dictionary forbids one; Android's Bundle takes a null key.
		/// </summary>
		readonly Dictionary<string, object> values = new Dictionary<string, object> ();

		public Bundle ()
		{
		}

		public ICollection<string> KeySet () => values.Keys;
		public bool ContainsKey (string key) => values.ContainsKey (key);
		public bool IsEmpty => values.Count == 0;
		public int Size () => values.Count;
		public void Remove (string key) => values.Remove (key);
		public void Clear () => values.Clear ();

		public void PutString (string key, string value) => values [key] = value;
		public void PutInt (string key, int value) => values [key] = value;
		public void PutLong (string key, long value) => values [key] = value;
		public void PutBoolean (string key, bool value) => values [key] = value;
		public void PutBundle (string key, Bundle value) => values [key] = value;
		internal void Put (string key, object value) => values [key] = value;

		public void PutAll (Bundle bundle)
		{
			foreach (var entry in bundle.values)
				values [entry.Key] = entry.Value;
		}

		public string GetString (string key) => values.TryGetValue (key, out var value) ? value as string : null;
		public string GetString (string key, string defaultValue) => GetString (key) ?? defaultValue;
		public int GetInt (string key, int defaultValue = 0) => values.TryGetValue (key, out var value) && value is int i ? i : defaultValue;
		public long GetLong (string key, long defaultValue = 0) => values.TryGetValue (key, out var value) && value is long l ? l : defaultValue;
		public bool GetBoolean (string key, bool defaultValue = false) => values.TryGetValue (key, out var value) && value is bool b ? b : defaultValue;
		public Bundle GetBundle (string key) => values.TryGetValue (key, out var value) ? value as Bundle : null;
		public Java.Lang.Object Get (string key) => values.TryGetValue (key, out var value) ? ToJava (value) : null;

		static Java.Lang.Object ToJava (object value)
		{
			switch (value) {
			case Java.Lang.Object o: return o;
			case string s: return s;
			case int i: return i;
			case long l: return l;
			case bool b: return b;
			// A value of any other type stored through Put gives null here; Android's get returns
			// whatever the key holds.
			default: return null;
			}
		}
	}
}
