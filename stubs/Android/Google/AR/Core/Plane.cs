// Stands in for Google.AR.Core.Plane (Xamarin.Google.ARCore): a detected plane (none is detected here).
using global::Android.Runtime;
using Java.Nio;

namespace Google.AR.Core
{
	[Register ("com/google/ar/core/Plane", DoNotGenerateAcw = true)]
	public class Plane : Java.Lang.Object
	{
		internal Plane ()
		{
		}

		/// <summary>
		/// Every value is fixed: a stopped plane of zero size with an empty polygon, where ARCore's
		/// values follow detection.
		/// </summary>
		public TrackingState TrackingState => TrackingState.Stopped;
		public Plane SubsumedBy => null;
		public Pose CenterPose => Pose.Identity;
		public float ExtentX => 0;
		public float ExtentZ => 0;
		public FloatBuffer Polygon => FloatBuffer.Allocate (0);

		public new Type GetType () => Type.HorizontalUpwardFacing;

		[Register ("com/google/ar/core/Plane$Type", DoNotGenerateAcw = true)]
		public sealed class Type : Java.Lang.Enum
		{
			public static readonly Type HorizontalUpwardFacing = new Type ("HORIZONTAL_UPWARD_FACING");
			public static readonly Type HorizontalDownwardFacing = new Type ("HORIZONTAL_DOWNWARD_FACING");
			public static readonly Type Vertical = new Type ("VERTICAL");

			readonly string name;

			Type (string name)
				: base (PeerTable.NewHandle (), JniHandleOwnership.DoNotTransfer)
			{
				this.name = name;
			}

			public override string ToString () => name;
		}
	}
}
