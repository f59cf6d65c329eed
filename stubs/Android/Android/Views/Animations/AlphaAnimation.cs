// Stands in for Android.Views.Animations.AlphaAnimation of Mono.Android.
using Android.Runtime;

namespace Android.Views.Animations
{
	[Register ("android/view/animation/AlphaAnimation", DoNotGenerateAcw = true)]
	public class AlphaAnimation : Animation
	{
		public AlphaAnimation (float fromAlpha, float toAlpha)
		{
		}
	}
}
