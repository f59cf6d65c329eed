// Stands in for Android.Media.MediaPlayer of Mono.Android (the player behind a VideoView; none plays on this machine).
using Android.Runtime;

namespace Android.Media
{
	[Register ("android/media/MediaPlayer", DoNotGenerateAcw = true)]
	public class MediaPlayer : Java.Lang.Object
	{
		public bool Looping { get; set; }

		public bool IsPlaying => false;

		public int Duration => 0;

		public void Start ()
		{
		}

		public void Stop ()
		{
		}

		public void Release ()
		{
		}
	}
}
