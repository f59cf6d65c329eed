// Stands in for Org.Json.JSONArray of Mono.Android: a list of values written as JSON.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Android.Runtime;

namespace Org.Json
{
	[Register ("org/json/JSONArray", DoNotGenerateAcw = true)]
	public class JSONArray : Java.Lang.Object
	{
		readonly List<object> values = new List<object> ();

		public JSONArray ()
		{
		}

		public JSONArray Put (Java.Lang.Object value)
		{
			values.Add (value);
			return this;
		}

		public JSONArray Put (string value)
		{
			values.Add (value);
			return this;
		}

		public object Opt (int index) => index >= 0 && index < values.Count ? values [index] : null;

		public int Length () => values.Count;

		public override string ToString ()
		{
			var text = new StringBuilder ("[");
			foreach (var value in values) {
				if (text.Length > 1)
					text.Append (',');
				text.Append (Write (value));
			}
			return text.Append (']').ToString ();
		}

		internal static string Write (object value)
		{
			switch (value) {
			case null: return "null";
			case string s: return Quote (s);
			case Java.Lang.String s: return Quote (s.ToString ());
			case JSONObject o: return o.ToString ();
			case JSONArray a: return a.ToString ();
			// Written unquoted; Android's org.json quotes anything not a number or boolean.
			default: return Convert.ToString (value, CultureInfo.InvariantCulture);
			}
		}

		internal static string Quote (string s)
		{
			var text = new StringBuilder ("\"");
			foreach (var c in s) {
				switch (c) {
				case '"': text.Append ("\\\""); break;
				case '\\': text.Append ("\\\\"); break;
				case '\n': text.Append ("\\n"); break;
				case '\r': text.Append ("\\r"); break;
				case '\t': text.Append ("\\t"); break;
				default:
					if (c < ' ')
						text.Append ("\\u").Append (((int) c).ToString ("x4"));
					else
						text.Append (c);
					break;
				}
			}
			return text.Append ('"').ToString ();
		}
	}
}
