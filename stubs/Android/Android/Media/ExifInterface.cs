// Stands in for Android.Media.ExifInterface of Mono.Android: reads the EXIF tags of a JPEG (APP1 "Exif" segment: the
// TIFF header, IFD0 and the Exif sub-IFD). Tags are read by their EXIF names as Android gives them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Android.Runtime;

namespace Android.Media
{
	[Register ("android/media/ExifInterface", DoNotGenerateAcw = true)]
	public class ExifInterface : Java.Lang.Object
	{
		public const string TagOrientation = "Orientation";
		public const string TagDatetime = "DateTime";
		public const string TagDatetimeOriginal = "DateTimeOriginal";
		public const string TagDatetimeDigitized = "DateTimeDigitized";
		public const string TagMake = "Make";
		public const string TagModel = "Model";
		public const string TagImageWidth = "ImageWidth";
		public const string TagImageLength = "ImageLength";

		/// <summary>
		/// Only these eight tags are read. Any other tag, such as GPS or exposure, gives null here,
		/// where Android reads it.
		/// </summary>
		static readonly Dictionary<int, string> s_names = new Dictionary<int, string> {
			[0x0100] = TagImageWidth, [0x0101] = TagImageLength, [0x010f] = TagMake, [0x0110] = TagModel,
			[0x0112] = TagOrientation, [0x0132] = TagDatetime, [0x9003] = TagDatetimeOriginal, [0x9004] = TagDatetimeDigitized,
		};

		readonly Dictionary<string, string> attributes = new Dictionary<string, string> ();

		public ExifInterface (string filename)
		{
			using (var stream = System.IO.File.OpenRead (filename))
				Read (stream);
		}

		public ExifInterface (Stream inputStream)
		{
			Read (inputStream);
		}

		public string GetAttribute (string tag) => attributes.TryGetValue (tag, out var value) ? value : null;

		public int GetAttributeInt (string tag, int defaultValue) => int.TryParse (GetAttribute (tag), out var value) ? value : defaultValue;

		public void SetAttribute (string tag, string value) => attributes [tag] = value;

		void Read (Stream stream)
		{
			var data = new MemoryStream ();
			stream.CopyTo (data);
			var bytes = data.ToArray ();
			// Only a JPEG is read. PNG, WebP, HEIF and raw files, which Android also reads, leave
			// every tag null without an error.
			if (bytes.Length < 4 || bytes [0] != 0xff || bytes [1] != 0xd8)
				return;
			var at = 2;
			while (at + 4 <= bytes.Length && bytes [at] == 0xff) {
				var marker = bytes [at + 1];
				var length = (bytes [at + 2] << 8) | bytes [at + 3];
				if (marker == 0xda || marker == 0xd9)
					return;
				if (marker == 0xe1 && length >= 8 && at + 4 + 6 <= bytes.Length && Encoding.ASCII.GetString (bytes, at + 4, 4) == "Exif") {
					ReadTiff (bytes, at + 10, Math.Min (bytes.Length, at + 2 + length));
					return;
				}
				at += 2 + length;
			}
		}

		void ReadTiff (byte [] b, int start, int end)
		{
			if (start + 8 > end)
				return;
			var little = b [start] == 'I';
			int U16 (int p) => p + 2 > end ? 0 : little ? b [p] | (b [p + 1] << 8) : (b [p] << 8) | b [p + 1];
			int U32 (int p) => p + 4 > end ? 0 : little ? b [p] | (b [p + 1] << 8) | (b [p + 2] << 16) | (b [p + 3] << 24) : (b [p] << 24) | (b [p + 1] << 16) | (b [p + 2] << 8) | b [p + 3];
			void ReadIfd (int offset, bool top)
			{
				var p = start + offset;
				var count = U16 (p);
				for (int i = 0; i < count; i++) {
					var entry = p + 2 + i * 12;
					if (entry + 12 > end)
						return;
					var tag = U16 (entry);
					var type = U16 (entry + 2);
					var n = U32 (entry + 4);
					if (top && tag == 0x8769) {
						ReadIfd (U32 (entry + 8), false);
						continue;
					}
					if (!s_names.TryGetValue (tag, out var name))
						continue;
					if (type == 2) {
						var valueAt = n <= 4 ? entry + 8 : start + U32 (entry + 8);
						if (valueAt >= start && valueAt + n <= end)
							attributes [name] = Encoding.ASCII.GetString (b, valueAt, n).TrimEnd ('\0');
					} else if (type == 3)
						attributes [name] = U16 (entry + 8).ToString ();
					else if (type == 4)
						attributes [name] = U32 (entry + 8).ToString ();
				}
			}
			ReadIfd (U32 (start + 4), true);
		}
	}
}
