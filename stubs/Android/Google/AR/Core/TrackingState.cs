// Stands in for Google.AR.Core.TrackingState (Xamarin.Google.ARCore).
using global::Android.Runtime;

namespace Google.AR.Core
{
	[Register ("com/google/ar/core/TrackingState", DoNotGenerateAcw = true)]
	public sealed class TrackingState : Java.Lang.Enum
	{
		public static readonly TrackingState Tracking = new TrackingState ("TRACKING");
		public static readonly TrackingState Paused = new TrackingState ("PAUSED");
		public static readonly TrackingState Stopped = new TrackingState ("STOPPED");

		readonly string name;

		TrackingState (string name)
			: base (PeerTable.NewHandle (), JniHandleOwnership.DoNotTransfer)
		{
			this.name = name;
		}

		public override string ToString () => name;
	}
}
