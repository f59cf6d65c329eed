// Stands in for Xamarin.Forms.Platform.Android.AppCompat.ViewRenderer<TView, TControl>.
using System;
using Android.Content;
using Android.Runtime;
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android.AppCompat
{
	public abstract class ViewRenderer<TView, TControl> : Xamarin.Forms.Platform.Android.ViewRenderer<TView, TControl> where TView : View where TControl : AView
	{
		[Obsolete ("This constructor is obsolete as of version 2.5. Please use ViewRenderer(Context) instead.")]
		protected ViewRenderer ()
			: this (Forms.Context)
		{
		}

		protected ViewRenderer (Context context)
			: base (context)
		{
		}

		protected ViewRenderer (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}
	}
}
