// Stands in for Xamarin.Forms.Platform.Android.ViewRenderer<TView, TNativeView>: a renderer whose element is shown by
// one native control, the only child of the renderer.
using System;
using System.ComponentModel;
using Android.Content;
using Android.Runtime;
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android
{
	public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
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

		public TNativeView Control { get; private set; }

		protected virtual TNativeView CreateNativeControl () => default (TNativeView);

		/// <summary>
		/// Only swaps the child view. The Forms version also applies the element's IsEnabled and
		/// other settings to the new control. Here, Enabled first follows the element only on a
		/// later IsEnabled change.
		/// </summary>
		protected void SetNativeControl (TNativeView control)
		{
			if (Control != null)
				RemoveView (Control);
			Control = control;
			if (control != null)
				AddView (control);
		}

		protected override void OnElementPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == VisualElement.IsEnabledProperty.PropertyName && Control != null)
				Control.Enabled = Element.IsEnabled;
			base.OnElementPropertyChanged (sender, e);
		}

		protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
		{
			if (Control == null) {
				base.OnMeasure (widthMeasureSpec, heightMeasureSpec);
				return;
			}
			Control.Measure (widthMeasureSpec, heightMeasureSpec);
			SetMeasuredDimension (Control.MeasuredWidth, Control.MeasuredHeight);
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing && Control != null) {
				RemoveView (Control);
				Control.Dispose ();
				Control = null;
			}
			base.Dispose (disposing);
		}
	}
}
