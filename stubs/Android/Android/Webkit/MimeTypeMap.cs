// Stands in for Android.Webkit.MimeTypeMap of Mono.Android: file extensions and MIME types.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Webkit
{
	[Register ("android/webkit/MimeTypeMap", DoNotGenerateAcw = true)]
	public class MimeTypeMap : Java.Lang.Object
	{
		/// <summary>
		/// Only these extensions are known, so any other gives null here, while Android's own table
		/// is far larger.
		/// </summary>
		static readonly Dictionary<string, string> s_types = new Dictionary<string, string> (StringComparer.OrdinalIgnoreCase) {
			["jpg"] = "image/jpeg", ["jpeg"] = "image/jpeg", ["png"] = "image/png", ["gif"] = "image/gif", ["bmp"] = "image/bmp",
			["webp"] = "image/webp", ["heic"] = "image/heic", ["pdf"] = "application/pdf", ["txt"] = "text/plain", ["html"] = "text/html",
			["htm"] = "text/html", ["xml"] = "text/xml", ["json"] = "application/json", ["zip"] = "application/zip", ["mp4"] = "video/mp4",
			["3gp"] = "video/3gpp", ["mov"] = "video/quicktime", ["mp3"] = "audio/mpeg", ["m4a"] = "audio/mp4", ["wav"] = "audio/x-wav",
			["doc"] = "application/msword", ["docx"] = "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
			["xls"] = "application/vnd.ms-excel", ["xlsx"] = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
			["ppt"] = "application/vnd.ms-powerpoint", ["pptx"] = "application/vnd.openxmlformats-officedocument.presentationml.presentation",
			["dwg"] = "image/vnd.dwg", ["ifc"] = "application/x-step", ["csv"] = "text/csv",
		};

		static MimeTypeMap s_singleton;

		public static MimeTypeMap Singleton => s_singleton ?? (s_singleton = new MimeTypeMap ());

		public string GetMimeTypeFromExtension (string extension) => extension != null && s_types.TryGetValue (extension, out var type) ? type : null;

		public string GetExtensionFromMimeType (string mimeType)
		{
			foreach (var pair in s_types)
				if (string.Equals (pair.Value, mimeType, StringComparison.OrdinalIgnoreCase))
					return pair.Key;
			return null;
		}

		public bool HasExtension (string extension) => extension != null && s_types.ContainsKey (extension);

		/// <summary>The extension after the last dot of the url's last path segment (query and fragment left off), or "".</summary>
		public static string GetFileExtensionFromUrl (string url)
		{
			if (string.IsNullOrEmpty (url))
				return "";
			var end = url.IndexOfAny (new [] { '?', '#' });
			if (end >= 0)
				url = url.Substring (0, end);
			var name = url.Substring (url.LastIndexOf ('/') + 1);
			var dot = name.LastIndexOf ('.');
			return dot >= 0 ? name.Substring (dot + 1) : "";
		}
	}
}
