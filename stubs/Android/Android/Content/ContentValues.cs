// Stands in for Android.Content.ContentValues of Mono.Android: the column values of a row to insert.
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Content
{
	[Register ("android/content/ContentValues", DoNotGenerateAcw = true)]
	public sealed class ContentValues : Java.Lang.Object
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object> ();

		public void Put (string key, string value) => values [key] = value;
		public void Put (string key, Java.Lang.Integer value) => values [key] = value?.IntValue ();
		public void Put (string key, Java.Lang.Long value) => values [key] = value?.LongValue ();
		/// <summary>
		/// Kept as a .NET bool, so GetAsString gives "True" where Android gives "true".
		/// </summary>
		public void Put (string key, Java.Lang.Boolean value) => values [key] = value?.BooleanValue ();

		public string GetAsString (string key) => values.TryGetValue (key, out var value) ? value?.ToString () : null;

		public bool ContainsKey (string key) => values.ContainsKey (key);

		public int Size () => values.Count;
	}
}
