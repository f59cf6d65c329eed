// Part of the Xamarin.Forms.Platform.Android stand-in: Device.Info for a phone screen of 1080 x 1920 pixels at 420 dpi.
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
	internal sealed class AndroidDeviceInfo : DeviceInfo
	{
		const double Density = 2.625;
		static readonly Size s_pixels = new Size (1080, 1920);

		public AndroidDeviceInfo ()
		{
			CurrentOrientation = DeviceOrientation.Portrait;
		}

		public override Size PixelScreenSize => s_pixels;

		public override Size ScaledScreenSize => new Size (s_pixels.Width / Density, s_pixels.Height / Density);

		public override double ScalingFactor => Density;
	}
}
