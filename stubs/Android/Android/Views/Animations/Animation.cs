// Stands in for Android.Views.Animations.Animation of Mono.Android. Nothing is drawn here, so an animation started on
// a view runs to its end at once: its start and end are told to the listeners.
using System;
using Android.Runtime;

namespace Android.Views.Animations
{
	[Register ("android/view/animation/Animation", DoNotGenerateAcw = true)]
	public abstract class Animation : Java.Lang.Object
	{
		public const int Infinite = -1;

		public long Duration { get; set; }

		public IInterpolator Interpolator { get; set; }
		public bool FillAfter { get; set; }
		public long StartOffset { get; set; }
		public int RepeatCount { get; set; }

		public event EventHandler<AnimationStartEventArgs> AnimationStart;
		public event EventHandler<AnimationEndEventArgs> AnimationEnd;

		public bool HasEnded { get; private set; }

		public void Cancel () => HasEnded = true;

		internal void Run (View view)
		{
			AnimationStart?.Invoke (this, new AnimationStartEventArgs (this));
			AnimationEnd?.Invoke (this, new AnimationEndEventArgs (this));
		}

		public class AnimationStartEventArgs : EventArgs
		{
			public AnimationStartEventArgs (Animation animation)
			{
				Animation = animation;
			}

			public Animation Animation { get; }
		}

		public class AnimationEndEventArgs : EventArgs
		{
			public AnimationEndEventArgs (Animation animation)
			{
				Animation = animation;
			}

			public Animation Animation { get; }
		}
	}
}
