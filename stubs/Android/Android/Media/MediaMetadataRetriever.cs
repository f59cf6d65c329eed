// Stands in for Android.Media.MediaMetadataRetriever of Mono.Android: reads the duration and frame count of an MP4 /
// 3GP / QuickTime file from its boxes (mvhd of the movie, stsz of the video track).
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Runtime;

namespace Android.Media
{
	[Register ("android/media/MediaMetadataRetriever", DoNotGenerateAcw = true)]
	public class MediaMetadataRetriever : Java.Lang.Object
	{
		long? durationMs;
		long? frameCount;

		public void SetDataSource (string path)
		{
			if (!System.IO.File.Exists (path))
				throw new Java.Lang.IllegalArgumentException ("File not found: " + path);
			var bytes = System.IO.File.ReadAllBytes (path);
			durationMs = null;
			frameCount = null;
			ReadBoxes (bytes, 0, bytes.Length, false);
		}

		public Task SetDataSourceAsync (string path) => Task.Run (() => SetDataSource (path));

		public string ExtractMetadata (MetadataKey keyCode)
		{
			// Only duration, video frame count and has-video are known. Every other key, such as
			// width, height or rotation, gives null here, where Android reports it.
			switch (keyCode) {
			case MetadataKey.Duration: return durationMs?.ToString ();
			case MetadataKey.VideoFrameCount: return frameCount?.ToString ();
			case MetadataKey.HasVideo: return frameCount.HasValue ? "yes" : null;
			default: return null;
			}
		}

		/// <summary>No video decoder is on this machine: no frame can be had (null, as Android gives for a frame it cannot decode).</summary>
		public Android.Graphics.Bitmap GetFrameAtIndex (int frameIndex) => null;

		/// <summary>
		/// Always null, like GetFrameAtIndex: no frame is ever decoded.
		/// </summary>
		public Android.Graphics.Bitmap GetFrameAtTime (long timeUs) => null;

		public void Release ()
		{
		}

		static uint U32 (byte [] b, int p) => (uint) ((b [p] << 24) | (b [p + 1] << 16) | (b [p + 2] << 8) | b [p + 3]);

		void ReadBoxes (byte [] b, int start, int end, bool inVideoTrack)
		{
			var at = start;
			while (at + 8 <= end) {
				long size = U32 (b, at);
				var type = System.Text.Encoding.ASCII.GetString (b, at + 4, 4);
				var header = 8;
				if (size == 1 && at + 16 <= end) {
					size = ((long) U32 (b, at + 8) << 32) | U32 (b, at + 12);
					header = 16;
				} else if (size == 0)
					size = end - at;
				if (size < header || at + size > end)
					return;
				var body = at + header;
				var boxEnd = (int) (at + size);
				switch (type) {
				case "moov":
				case "mdia":
				case "minf":
				case "stbl":
					ReadBoxes (b, body, boxEnd, inVideoTrack);
					break;
				case "trak":
					ReadBoxes (b, body, boxEnd, IsVideoTrack (b, body, boxEnd));
					break;
				case "mvhd":
					if (b [body] == 1 && body + 32 <= boxEnd) {
						var timescale = U32 (b, body + 20);
						var duration = ((long) U32 (b, body + 24) << 32) | U32 (b, body + 28);
						if (timescale > 0)
							durationMs = duration * 1000 / timescale;
					} else if (body + 20 <= boxEnd) {
						var timescale = U32 (b, body + 12);
						var duration = U32 (b, body + 16);
						if (timescale > 0)
							durationMs = (long) duration * 1000 / timescale;
					}
					break;
				case "stsz":
					if (inVideoTrack && body + 12 <= boxEnd)
						frameCount = U32 (b, body + 8);
					break;
				}
				at = boxEnd;
			}
		}

		static bool IsVideoTrack (byte [] b, int start, int end)
		{
			for (int at = start; at + 16 <= end; at++)
				if (b [at] == 'h' && b [at + 1] == 'd' && b [at + 2] == 'l' && b [at + 3] == 'r')
					return at + 16 <= end && System.Text.Encoding.ASCII.GetString (b, at + 12, 4) == "vide";
			return false;
		}
	}
}
