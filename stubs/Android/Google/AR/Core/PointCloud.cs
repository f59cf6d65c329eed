// Stands in for Google.AR.Core.PointCloud (Xamarin.Google.ARCore): the feature points of a frame (none here).
using global::Android.Runtime;
using Java.Nio;

namespace Google.AR.Core
{
	[Register ("com/google/ar/core/PointCloud", DoNotGenerateAcw = true)]
	public class PointCloud : Java.Lang.Object
	{
		internal PointCloud ()
		{
		}

		public FloatBuffer Points { get; } = FloatBuffer.Allocate (0);

		public long Timestamp { get; }

		public void Release () => Dispose ();
	}
}
