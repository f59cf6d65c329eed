// Stands in for Org.Json.JSONObject of Mono.Android: name/value pairs written as JSON.
using System;
using System.Collections.Generic;
using System.Text;
using Android.Runtime;

namespace Org.Json
{
	[Register ("org/json/JSONObject", DoNotGenerateAcw = true)]
	public class JSONObject : Java.Lang.Object
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object> ();

		public JSONObject ()
		{
		}

		public JSONObject Put (string name, Java.Lang.Object value)
		{
			// A null value is stored and written as null; Android's put removes the name instead.
			values [name] = value;
			return this;
		}

		public JSONObject Put (string name, string value)
		{
			values [name] = value;
			return this;
		}

		public object Opt (string name) => values.TryGetValue (name, out var value) ? value : null;

		public bool Has (string name) => values.ContainsKey (name);

		public int Length () => values.Count;

		public override string ToString ()
		{
			var text = new StringBuilder ("{");
			foreach (var pair in values) {
				if (text.Length > 1)
					text.Append (',');
				text.Append (JSONArray.Quote (pair.Key)).Append (':').Append (JSONArray.Write (pair.Value));
			}
			return text.Append ('}').ToString ();
		}
	}
}
