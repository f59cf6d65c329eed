// Stands in for Android.Views.Animations.LinearInterpolator of Mono.Android.
using Android.Runtime;

namespace Android.Views.Animations
{
	[Register ("android/view/animation/LinearInterpolator", DoNotGenerateAcw = true)]
	public class LinearInterpolator : Java.Lang.Object, IInterpolator
	{
		public float GetInterpolation (float input) => input;
	}
}
