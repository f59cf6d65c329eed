// Stands in for Android.Widget.VideoView of Mono.Android: keeps the video asked for; with no media player on this
// machine it never gets prepared.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Widget
{
	[Register ("android/widget/VideoView", DoNotGenerateAcw = true)]
	public class VideoView : Android.Views.SurfaceView
	{
		public VideoView (Context context)
			: base (context)
		{
		}

		public VideoView (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}

		protected VideoView (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public Android.Net.Uri VideoUri { get; private set; }

		public bool IsPlaying { get; private set; }

		public event EventHandler Prepared;

		public event EventHandler Completion;

		public void SetVideoURI (Android.Net.Uri uri) => VideoUri = uri;

		public void SetVideoPath (string path) => VideoUri = Android.Net.Uri.Parse (path);

		public void Start () => IsPlaying = VideoUri != null;

		public void Pause () => IsPlaying = false;

		public void StopPlayback () => IsPlaying = false;
	}
}
