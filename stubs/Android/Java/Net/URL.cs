// Stands in for Java.Net.URL of Mono.Android.
using System;
using Android.Runtime;

namespace Java.Net
{
	[Register ("java/net/URL", DoNotGenerateAcw = true)]
	public sealed class URL : Java.Lang.Object
	{
		readonly Uri uri;

		public URL (string spec)
		{
			uri = new Uri (spec);
		}

		public string Protocol => uri.Scheme;
		public string Host => uri.Host;
		/// <summary>
		/// An explicit :80 on http gives -1, unlike Java's 80.
		/// </summary>
		public int Port => uri.IsDefaultPort ? -1 : uri.Port;
		public string Path => uri.AbsolutePath;
		public string Query => uri.Query.Length > 0 ? uri.Query.Substring (1) : null;

		public override string ToString () => uri.OriginalString;
	}
}
