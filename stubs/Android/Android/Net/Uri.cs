// Stands in for Android.Net.Uri of Mono.Android: an immutable URI reference.
using System;
using Android.Runtime;

namespace Android.Net
{
	[Register ("android/net/Uri", DoNotGenerateAcw = true)]
	public sealed class Uri : Java.Lang.Object
	{
		readonly string text;
		readonly System.Uri uri;

		Uri (string text)
		{
			this.text = text;
			System.Uri.TryCreate (text, UriKind.RelativeOrAbsolute, out uri);
		}

		/// <summary>
		/// A null string gives null here, where Android throws a NullPointerException.
		/// </summary>
		public static Uri Parse (string uriString) => uriString == null ? null : new Uri (uriString);

		public static Uri FromFile (Java.IO.File file) => new Uri (new System.Uri (file.AbsolutePath).AbsoluteUri);

		public string Scheme => uri != null && uri.IsAbsoluteUri ? uri.Scheme : null;
		public string Host => uri != null && uri.IsAbsoluteUri ? uri.Host : null;
		public string Path => uri != null && uri.IsAbsoluteUri ? System.Uri.UnescapeDataString (uri.AbsolutePath) : text;
		public string Query => uri != null && uri.IsAbsoluteUri && uri.Query.Length > 0 ? System.Uri.UnescapeDataString (uri.Query.Substring (1)) : null;
		public string LastPathSegment => System.IO.Path.GetFileName (Path?.TrimEnd ('/') ?? "");

		public string GetQueryParameter (string key)
		{
			if (uri == null || !uri.IsAbsoluteUri || uri.Query.Length < 2)
				return null;
			foreach (var pair in uri.Query.Substring (1).Split ('&')) {
				var eq = pair.IndexOf ('=');
				var name = System.Uri.UnescapeDataString (eq < 0 ? pair : pair.Substring (0, eq));
				if (name == key)
					return eq < 0 ? "" : System.Uri.UnescapeDataString (pair.Substring (eq + 1).Replace ('+', ' '));
			}
			return null;
		}

		public override string ToString () => text;

		public override bool Equals (object obj) => obj is Uri other && other.text == text;

		public override int GetHashCode () => text.GetHashCode ();
	}
}
