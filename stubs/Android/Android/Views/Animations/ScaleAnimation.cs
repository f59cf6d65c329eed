// Stands in for Android.Views.Animations.ScaleAnimation of Mono.Android.
using Android.Runtime;

namespace Android.Views.Animations
{
	[Register ("android/view/animation/ScaleAnimation", DoNotGenerateAcw = true)]
	public class ScaleAnimation : Animation
	{
		/// <summary>
		/// Ignores all arguments, unlike Android.
		/// </summary>
		public ScaleAnimation (float fromX, float toX, float fromY, float toY)
		{
		}
	}
}
