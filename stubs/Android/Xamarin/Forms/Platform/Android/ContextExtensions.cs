// Stands in for Xamarin.Forms.Platform.Android.ContextExtensions: device-independent units and pixels.
using System;
using Android.Content;

namespace Xamarin.Forms.Platform.Android
{
	public static class ContextExtensions
	{
		public static double FromPixels (this Context self, double pixels) => pixels / self.Resources.DisplayMetrics.Density;

		public static float ToPixels (this Context self, double dp) => (float) Math.Ceiling (dp * self.Resources.DisplayMetrics.Density);
	}
}
