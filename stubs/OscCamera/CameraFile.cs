// Stands in for a 360° camera: one file in the camera's storage (a photo or a video), as camera.listFiles names it
// and /files/<folder>/<name> serves it.
using System;

namespace OscCamera
{
	public class CameraFile
	{
		/// <summary>The path under the camera's address, e.g. /files/100RICOH/R0010001.JPG.</summary>
		public string Path;
		public string Name;
		public bool IsVideo;
		public byte[] Data;
		public DateTime Created;
		/// <summary>A video's length in seconds and frame rate; 0 for a photo.</summary>
		public int RecordTime;
		public int FrameRate;
	}
}
