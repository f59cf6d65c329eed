// Stands in for Android.Views.Animations.AnimationUtils of Mono.Android. No animation resources are packaged here;
// the one loaded is an animation of the named resource that, as all on this machine, ends at once when started.
using Android.Content;
using Android.Runtime;

namespace Android.Views.Animations
{
	[Register ("android/view/animation/AnimationUtils", DoNotGenerateAcw = true)]
	public class AnimationUtils : Java.Lang.Object
	{
		public static Animation LoadAnimation (Context context, int id) => new ResourceAnimation (id);

		sealed class ResourceAnimation : Animation
		{
			public ResourceAnimation (int id)
			{
				Id = id;
			}

			public int Id { get; }
		}
	}
}
