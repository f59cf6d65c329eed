/*
 * Lets an ExtendedScrollView switch user scrolling on and off at runtime while its children still
 * receive touches. The renderer copies ScrollingEnabled from the element on attach and on every
 * change. The touch overrides then read that copy.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Widget;
using Android.Views;
using Common.Controls;
using Android.OS;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using Common.Utilities;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Common.Controls.ExtendedScrollView), typeof(Common.Droid.CustomRenderers.ExtendedScrollViewRenderer))]

namespace Common.Droid.CustomRenderers
{
	//We can't use native ScrollView user scrolling disable because it disables all Touch Events (like ImageButtonClick)
	public class ExtendedScrollViewRenderer : ScrollViewRenderer
	{
		/// <summary>
		/// Scrolling is enabled until an ExtendedScrollView element supplies its own value.
		/// </summary>
		bool ScrollEnabled = true;
		bool _disposed;
		ExtendedScrollView ExtendedScrollView;

		public ExtendedScrollViewRenderer(Context context) : base(context)
		{
		}

		protected override void OnElementChanged(VisualElementChangedEventArgs e)
		{
			base.OnElementChanged(e);

			if (ExtendedScrollView != null)
			{
				Detach();
			}

			if (e.NewElement != null)
			{
				// Only elements of type ExtendedScrollView are subscribed; any other element
				// leaves scrolling enabled.
				ExtendedScrollView = Element as ExtendedScrollView;

				if (ExtendedScrollView != null)
				{
					ExtendedScrollView.PropertyChanged += ExtendedScrollView_PropertyChanged;
					ScrollEnabled = ExtendedScrollView.ScrollingEnabled;
				}
			}

			if (e.OldElement != null)
			{
				Detach();
			}
		}

		void ExtendedScrollView_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(ExtendedScrollView.ScrollingEnabled))
			{
				ScrollEnabled = ExtendedScrollView.ScrollingEnabled;
			}
		}

		public override bool OnTouchEvent(MotionEvent ev)
		{
			switch (ev.Action)
			{
				case MotionEventActions.Down:
				case MotionEventActions.Move:
					// With scrolling off, Down and Move are not consumed, so the view never starts
					// a scroll. Up, Cancel and other actions still reach the base handling.
					return ScrollEnabled && base.OnTouchEvent(ev);
				default:
					return base.OnTouchEvent(ev);
			}
		}

		public override bool OnInterceptTouchEvent(MotionEvent ev)
		{
			// With scrolling off, the view never intercepts, so every touch goes to the child
			// under the finger. Buttons inside keep working.
			return ScrollEnabled && base.OnInterceptTouchEvent(ev);
		}

		protected override void Dispose(bool disposing)
		{
			if (_disposed)
			{
				return;
			}

			// The flag means the handler is removed and base disposal run only once.
			_disposed = true;

			if (disposing)
			{
				Detach();
			}

			base.Dispose(disposing);
		}

		void Detach()
		{
			if (ExtendedScrollView != null)
			{
				ExtendedScrollView.PropertyChanged -= ExtendedScrollView_PropertyChanged;
			}
		}
	}
}
