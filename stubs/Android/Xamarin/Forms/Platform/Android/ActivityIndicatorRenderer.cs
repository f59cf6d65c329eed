// Stands in for Xamarin.Forms.Platform.Android.ActivityIndicatorRenderer: renders a ActivityIndicator with a native ProgressBar, kept in step with the element.
using System;
using Android.Content;

namespace Xamarin.Forms.Platform.Android
{
	public class ActivityIndicatorRenderer : NativeControlRenderer<ActivityIndicator, global::Android.Widget.ProgressBar>
	{
		[Obsolete ("This constructor is obsolete as of version 2.5. Please use ActivityIndicatorRenderer(Context) instead.")]
		public ActivityIndicatorRenderer ()
			: this (Forms.Context)
		{
		}

		public ActivityIndicatorRenderer (Context context)
			: base (context)
		{
		}

		protected override global::Android.Widget.ProgressBar CreateNativeControl () => new global::Android.Widget.ProgressBar (Context) { Indeterminate = true };

		/// <summary>
		/// Only visibility follows the element here; the real renderer also tints the bar with
		/// Color.
		/// </summary>
		private protected override void UpdateNativeControl ()
		{
			Control.Visibility = Element.IsRunning ? global::Android.Views.ViewStates.Visible : global::Android.Views.ViewStates.Invisible;
		}
	}
}
