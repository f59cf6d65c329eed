// Stands in for Google.AR.Core.Frame (Xamarin.Google.ARCore): one camera frame of a session.
using global::Android.Runtime;

namespace Google.AR.Core
{
	[Register ("com/google/ar/core/Frame", DoNotGenerateAcw = true)]
	public class Frame : Java.Lang.Object
	{
		internal Frame ()
		{
		}

		public Camera Camera { get; } = new Camera ();

		public long Timestamp { get; }

		public PointCloud AcquirePointCloud () => new PointCloud ();
	}
}
