// Part of the Mono.Android stand-in: the preferences store behind Context.GetSharedPreferences, kept in memory and
// in one file (a "type key value" line each) under the app's data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Android.Content
{
	sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
	{
		readonly string path;
		readonly Dictionary<string, object> values = new Dictionary<string, object> ();

		public SharedPreferences (string path)
		{
			this.path = path;
			if (!File.Exists (path))
				return;
			foreach (var line in File.ReadAllLines (path)) {
				var parts = line.Split (new [] { '\t' }, 3);
				if (parts.Length != 3)
					continue;
				var key = Uri.UnescapeDataString (parts [1]);
				var text = Uri.UnescapeDataString (parts [2]);
				switch (parts [0]) {
				case "s": values [key] = text; break;
				case "i": values [key] = int.Parse (text, CultureInfo.InvariantCulture); break;
				case "l": values [key] = long.Parse (text, CultureInfo.InvariantCulture); break;
				case "b": values [key] = text == "true"; break;
				case "f": values [key] = float.Parse (text, CultureInfo.InvariantCulture); break;
				}
			}
		}

		public IDictionary<string, object> All {
			get {
				lock (values)
					return new Dictionary<string, object> (values);
			}
		}

		public bool Contains (string key)
		{
			lock (values)
				return values.ContainsKey (key);
		}

		/// <summary>
		/// A value stored under another type gives defValue here, where Android throws
		/// ClassCastException.
		/// </summary>
		T Get<T> (string key, T defValue)
		{
			lock (values)
				return values.TryGetValue (key, out var value) && value is T t ? t : defValue;
		}

		public string GetString (string key, string defValue) => Get (key, defValue);
		public int GetInt (string key, int defValue) => Get (key, defValue);
		public long GetLong (string key, long defValue) => Get (key, defValue);
		public bool GetBoolean (string key, bool defValue) => Get (key, defValue);
		public float GetFloat (string key, float defValue) => Get (key, defValue);

		public ISharedPreferencesEditor Edit () => new Editor (this);

		void Apply (Dictionary<string, object> changes, bool clear)
		{
			lock (values) {
				if (clear)
					values.Clear ();
				foreach (var change in changes)
					if (change.Value == null)
						values.Remove (change.Key);
					else
						values [change.Key] = change.Value;
				Directory.CreateDirectory (Path.GetDirectoryName (path));
				var lines = new List<string> ();
				foreach (var pair in values) {
					string type, text;
					switch (pair.Value) {
					case string s: type = "s"; text = s; break;
					case int i: type = "i"; text = i.ToString (CultureInfo.InvariantCulture); break;
					case long l: type = "l"; text = l.ToString (CultureInfo.InvariantCulture); break;
					case bool b: type = "b"; text = b ? "true" : "false"; break;
					case float f: type = "f"; text = f.ToString ("R", CultureInfo.InvariantCulture); break;
					default: continue;
					}
					lines.Add (type + "\t" + Uri.EscapeDataString (pair.Key) + "\t" + Uri.EscapeDataString (text));
				}
				File.WriteAllLines (path, lines);
			}
		}

		sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
		{
			readonly SharedPreferences owner;
			readonly Dictionary<string, object> changes = new Dictionary<string, object> ();
			bool clear;

			public Editor (SharedPreferences owner)
			{
				this.owner = owner;
			}

			ISharedPreferencesEditor Put (string key, object value)
			{
				changes [key] = value;
				return this;
			}

			public ISharedPreferencesEditor PutString (string key, string value) => Put (key, value);
			public ISharedPreferencesEditor PutInt (string key, int value) => Put (key, value);
			public ISharedPreferencesEditor PutLong (string key, long value) => Put (key, value);
			public ISharedPreferencesEditor PutBoolean (string key, bool value) => Put (key, value);
			public ISharedPreferencesEditor PutFloat (string key, float value) => Put (key, value);
			public ISharedPreferencesEditor Remove (string key) => Put (key, null);

			public ISharedPreferencesEditor Clear ()
			{
				clear = true;
				return this;
			}

			/// <summary>
			/// This always gives true and writes the file before returning; Android's Commit gives
			/// false when the write fails, and its Apply, here the same call, writes in the
			/// background. This editor also keeps its changes and clear flag, so committing it
			/// again reapplies them, where Android empties its editor after each commit.
			/// </summary>
			public bool Commit ()
			{
				owner.Apply (changes, clear);
				return true;
			}

			public void Apply () => Commit ();
		}
	}
}
