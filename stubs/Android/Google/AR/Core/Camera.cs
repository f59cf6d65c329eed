// Stands in for Google.AR.Core.Camera (Xamarin.Google.ARCore): the device camera of a frame; it has not tracked.
using System;
using global::Android.Runtime;

namespace Google.AR.Core
{
	[Register ("com/google/ar/core/Camera", DoNotGenerateAcw = true)]
	public class Camera : Java.Lang.Object
	{
		internal Camera ()
		{
		}

		public TrackingState TrackingState => TrackingState.Stopped;

		public Pose Pose => Pose.Identity;

		public Pose DisplayOrientedPose => Pose.Identity;

		/// <summary>A perspective projection (60 degrees vertically, aspect 1) with the given near and far planes, column-major.</summary>
		public void GetProjectionMatrix (float [] dest, int offset, float near, float far)
		{
			var f = (float) (1 / Math.Tan (Math.PI / 6));
			Array.Clear (dest, offset, 16);
			dest [offset + 0] = f;
			dest [offset + 5] = f;
			dest [offset + 10] = (far + near) / (near - far);
			dest [offset + 11] = -1;
			dest [offset + 14] = 2 * far * near / (near - far);
		}

		public void GetViewMatrix (float [] viewMatrix, int offset) => Pose.Identity.ToMatrix (viewMatrix, offset);
	}
}
