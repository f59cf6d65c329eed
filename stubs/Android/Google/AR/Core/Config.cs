// Stands in for Google.AR.Core.Config (Xamarin.Google.ARCore): the settings of a session.
using global::Android.Runtime;

namespace Google.AR.Core
{
	[Register ("com/google/ar/core/Config", DoNotGenerateAcw = true)]
	public class Config : Java.Lang.Object
	{
		public Config (Session session)
		{
		}

		/// <summary>
		/// Null until SetUpdateMode is called, where ARCore's Config starts with a default mode.
		/// </summary>
		public UpdateMode GetUpdateMode () => updateMode;
		UpdateMode updateMode;
		PlaneFindingMode planeFindingMode;
		LightEstimationMode lightEstimationMode;
		CloudAnchorMode cloudAnchorMode;

		public Config SetUpdateMode (UpdateMode mode) { updateMode = mode; return this; }
		/// <summary>
		/// This mode and the two below are stored but never read back, so setting them changes
		/// nothing here.
		/// </summary>
		public Config SetPlaneFindingMode (PlaneFindingMode mode) { planeFindingMode = mode; return this; }
		public Config SetLightEstimationMode (LightEstimationMode mode) { lightEstimationMode = mode; return this; }
		public Config SetCloudAnchorMode (CloudAnchorMode mode) { cloudAnchorMode = mode; return this; }

		public sealed class UpdateMode : Java.Lang.Enum
		{
			public static readonly UpdateMode Blocking = new UpdateMode ();
			public static readonly UpdateMode LatestCameraImage = new UpdateMode ();
			UpdateMode () : base (PeerTable.NewHandle (), JniHandleOwnership.DoNotTransfer) { }
		}

		public sealed class PlaneFindingMode : Java.Lang.Enum
		{
			public static readonly PlaneFindingMode Disabled = new PlaneFindingMode ();
			public static readonly PlaneFindingMode Horizontal = new PlaneFindingMode ();
			public static readonly PlaneFindingMode HorizontalAndVertical = new PlaneFindingMode ();
			public static readonly PlaneFindingMode Vertical = new PlaneFindingMode ();
			PlaneFindingMode () : base (PeerTable.NewHandle (), JniHandleOwnership.DoNotTransfer) { }
		}

		public sealed class LightEstimationMode : Java.Lang.Enum
		{
			public static readonly LightEstimationMode Disabled = new LightEstimationMode ();
			public static readonly LightEstimationMode AmbientIntensity = new LightEstimationMode ();
			LightEstimationMode () : base (PeerTable.NewHandle (), JniHandleOwnership.DoNotTransfer) { }
		}

		public sealed class CloudAnchorMode : Java.Lang.Enum
		{
			public static readonly CloudAnchorMode Disabled = new CloudAnchorMode ();
			public static readonly CloudAnchorMode Enabled = new CloudAnchorMode ();
			CloudAnchorMode () : base (PeerTable.NewHandle (), JniHandleOwnership.DoNotTransfer) { }
		}
	}
}
