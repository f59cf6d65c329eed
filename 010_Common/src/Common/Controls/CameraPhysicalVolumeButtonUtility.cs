using System;

namespace Common.Controls
{
	/// <summary>
	/// Lets a camera page take a photo with the phone's volume buttons. While anything listens to
	/// <see cref="VolumePressed"/>, the activity keeps the volume keys from changing the volume and
	/// reports each press here.
	/// </summary>
	public static class CameraPhysicalVolumeButtonUtility
	{
		public static event EventHandler VolumePressed;

		public static bool ShouldAppInterceptVolumeButtons()
		{
			return VolumePressed != null;
		}

		public static void VolumePressedEventOccurred()
		{
			VolumePressed?.Invoke(null, EventArgs.Empty);
		}
	}
}
