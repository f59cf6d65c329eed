// Stands in for Android.Views.ViewPropertyAnimator of Mono.Android: animates view properties. With no frames drawn
// here, Start sets the end values at once (after the start delay) and then runs the end action.
using System;
using Android.OS;
using Android.Runtime;

namespace Android.Views
{
	[Register ("android/view/ViewPropertyAnimator", DoNotGenerateAcw = true)]
	public class ViewPropertyAnimator : Java.Lang.Object
	{
		readonly View view;
		Action apply = () => { };
		Action endAction;
		long startDelay;

		internal ViewPropertyAnimator (View view)
		{
			this.view = view;
		}

		ViewPropertyAnimator Then (Action step)
		{
			var before = apply;
			apply = () => {
				before ();
				step ();
			};
			return this;
		}

		public ViewPropertyAnimator Alpha (float value) => Then (() => view.Alpha = value);
		public ViewPropertyAnimator TranslationX (float value) => Then (() => view.TranslationX = value);
		public ViewPropertyAnimator TranslationY (float value) => Then (() => view.TranslationY = value);
		public ViewPropertyAnimator ScaleX (float value) => Then (() => view.ScaleX = value);
		public ViewPropertyAnimator ScaleY (float value) => Then (() => view.ScaleY = value);
		public ViewPropertyAnimator Rotation (float value) => Then (() => view.Rotation = value);
		public ViewPropertyAnimator SetDuration (long duration) => this;
		public ViewPropertyAnimator SetStartDelay (long delay)
		{
			startDelay = delay;
			return this;
		}
		public ViewPropertyAnimator SetInterpolator (Java.Lang.Object interpolator) => this;
		public ViewPropertyAnimator WithEndAction (Action runnable)
		{
			endAction = runnable;
			return this;
		}

		public ViewPropertyAnimator WithEndAction (Java.Lang.IRunnable runnable) => WithEndAction (runnable.Run);

		public void Start ()
		{
			var run = apply + (() => endAction?.Invoke ());
			new Handler (Looper.MainLooper).PostDelayed (run, startDelay);
		}

		/// <summary>
		/// Cancel only clears the queued steps; a run that Start has already posted still sets the
		/// values and calls the end action, which Android's cancel skips.
		/// </summary>
		public void Cancel () => apply = () => { };
	}
}
