// Part of the Xamarin.Forms.Platform.Android stand-in (no such type in Xamarin.Forms): what the simple renderers
// (ActivityIndicator, Button, Editor, Entry, Image, Label, ListView, SearchBar, WebView) share. The native control
// is made when the first element comes and kept in step with the element on every property change.
using System;
using System.ComponentModel;
using Android.Content;
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android
{
	public abstract class NativeControlRenderer<TView, TNativeView> : ViewRenderer<TView, TNativeView> where TView : View where TNativeView : AView
	{
		private protected NativeControlRenderer (Context context)
			: base (context)
		{
			AutoPackage = false;
		}

		protected override void OnElementChanged (ElementChangedEventArgs<TView> e)
		{
			base.OnElementChanged (e);
			if (e.NewElement == null)
				return;
			if (Control == null)
				SetNativeControl (CreateNativeControl ());
			UpdateNativeControl ();
		}

		protected override void OnElementPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged (sender, e);
			if (Control != null)
				UpdateNativeControl ();
		}

		/// <summary>Shows the element's values on the native control.</summary>
		private protected abstract void UpdateNativeControl ();
	}
}
