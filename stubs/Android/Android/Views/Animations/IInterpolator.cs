// Stands in for Android.Views.Animations.IInterpolator of Mono.Android.
using Android.Runtime;

namespace Android.Views.Animations
{
	[Register ("android/view/animation/Interpolator", "", "Android.Views.Animations.IInterpolatorInvoker")]
	public interface IInterpolator : IJavaObject
	{
		float GetInterpolation (float input);
	}
}
