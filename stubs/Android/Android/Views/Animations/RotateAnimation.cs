// Stands in for Android.Views.Animations.RotateAnimation of Mono.Android.
using Android.Runtime;

namespace Android.Views.Animations
{
	[Register ("android/view/animation/RotateAnimation", DoNotGenerateAcw = true)]
	public class RotateAnimation : Animation
	{
		/// <summary>
		/// Ignores all arguments, unlike Android.
		/// </summary>
		public RotateAnimation (float fromDegrees, float toDegrees, Dimension pivotXType, float pivotXValue, Dimension pivotYType, float pivotYValue)
		{
		}
	}
}
