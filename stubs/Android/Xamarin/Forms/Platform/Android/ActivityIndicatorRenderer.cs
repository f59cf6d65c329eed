// Stands in for Xamarin.Forms.Platform.Android.ActivityIndicatorRenderer: renders a ActivityIndicator with a native ProgressBar, kept in step with the element.
using System;
using System.ComponentModel;
using Android.Content;

namespace Xamarin.Forms.Platform.Android
{
	public class ActivityIndicatorRenderer : ViewRenderer<ActivityIndicator, global::Android.Widget.ProgressBar>
	{
		[Obsolete ("This constructor is obsolete as of version 2.5. Please use ActivityIndicatorRenderer(Context) instead.")]
		public ActivityIndicatorRenderer ()
			: this (Forms.Context)
		{
		}

		public ActivityIndicatorRenderer (Context context)
			: base (context)
		{
			AutoPackage = false;
		}

		protected override global::Android.Widget.ProgressBar CreateNativeControl () => new global::Android.Widget.ProgressBar (Context) { Indeterminate = true };

		protected override void OnElementChanged (ElementChangedEventArgs<ActivityIndicator> e)
		{
			base.OnElementChanged (e);
			if (e.NewElement == null)
				return;
			if (Control == null)
				SetNativeControl (CreateNativeControl ());
			Update ();
		}

		protected override void OnElementPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged (sender, e);
			if (Control != null)
				Update ();
		}

		void Update ()
		{
			Control.Visibility = Element.IsRunning ? global::Android.Views.ViewStates.Visible : global::Android.Views.ViewStates.Invisible;
		}
	}
}
