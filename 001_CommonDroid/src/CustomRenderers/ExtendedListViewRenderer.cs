/*
 * Extends the Android ListView with three options. It can turn off the row selection highlight,
 * hide the vertical scroll bar, and block scrolling while keeping taps. It also hides the keyboard
 * once a vertical drag passes three times the system touch slop. The scrolling flag is read on
 * attach and on change; turning it on cancels any gesture in progress. DisableScrollBar is read
 * only on attach.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Common.Controls;
using Common.Droid.Utilities;
using Common.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Common.Controls.ExtendedListView), typeof(Common.Droid.CustomRenderers.ExtendedListViewRenderer))]

namespace Common.Droid.CustomRenderers
{
	public class ExtendedListViewRenderer : ListViewRenderer
	{
		float TouchSlop;
		float InitialTouchY;
		bool _isScrollingDisabled;

		public ExtendedListViewRenderer(Context context) : base(context)
		{
			// A drag must move three times the system's scaled touch slop to count. For an 8 px
			// slop that is 24 px.
			TouchSlop = ViewConfiguration.Get(context).ScaledTouchSlop * 3;
		}

		protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
		{
			base.OnElementChanged(e);

			if (e.NewElement != null)
			{
				if (((ExtendedListView)e.NewElement).DisableHighlightingAndroid)
				{
					Control.Selector = new ColorDrawable(Android.Graphics.Color.Transparent);
				}

				_isScrollingDisabled = ((ExtendedListView)e.NewElement).DisableScrolling;

				if (((ExtendedListView)e.NewElement).DisableScrollBar)
				{
					Control.VerticalScrollBarEnabled = false;
				}
			}
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);
			// The property names are matched as strings and must equal the element's property
			// names.
			if (e.PropertyName == "DisableHighlightingAndroid")
			{
				// Turning highlighting back on uses a GrayDim selector rather than the original
				// Android selector.
				Control.Selector = ((ExtendedListView)Element).DisableHighlightingAndroid ? new ColorDrawable(Android.Graphics.Color.Transparent) : new ColorDrawable(CalbedexColors.GrayDim.ToAndroid());
			}
			if (e.PropertyName == "DisableScrolling")
			{
				_isScrollingDisabled = ((ExtendedListView)sender).DisableScrolling;
				if (_isScrollingDisabled)
				{
					// Sends a Cancel so a scroll already in progress stops right away, rather than
					// finishing the gesture.
					StopScrolling();
				}
			}
		}

		public override bool DispatchTouchEvent(MotionEvent e)
		{
			if (!_isScrollingDisabled)
			{
				return base.DispatchTouchEvent(e);
			}
			// While scrolling is disabled, a Move is consumed here and never reaches the list, so
			// no scroll can start; other actions, row taps too, still pass through.
			return e.Action == MotionEventActions.Move || base.DispatchTouchEvent(e);
		}

		void StopScrolling()
		{
			if (Control != null)
			{
				// The event is obtained from the shared MotionEvent pool, so it is recycled once
				// it has been dispatched.
				var cancelEvent = MotionEvent.Obtain(0, 0, MotionEventActions.Cancel, 0, 0, 0);
				Control.DispatchTouchEvent(cancelEvent);
				cancelEvent.Recycle();
			}
		}

		public override bool OnInterceptTouchEvent(MotionEvent ev)
		{
			var isBeingDragged = IsBeingDragged(ev);
			if (isBeingDragged)
			{
				// Hides the keyboard on every Move beyond the slop during a drag. The touch is
				// still passed on to the base logic unchanged.
				Utils.HideKeyboard(null);
			}
			return base.OnInterceptTouchEvent(ev);
		}

		bool IsBeingDragged(MotionEvent ev)
		{
			if (ev.Action == MotionEventActions.Down)
				InitialTouchY = ev.GetAxisValue(Axis.Y);

			var isBeingDragged = false;
			if (ev.Action == MotionEventActions.Move)
			{
				var currentTouchY = ev.GetAxisValue(Axis.Y);
				var difTouchY = Math.Abs(currentTouchY - InitialTouchY);
				// For example, with a 24 px threshold, a finger that is 30 px from its Down point
				// counts as dragging, while one at 20 px does not.
				isBeingDragged = difTouchY > TouchSlop;
			}
			return isBeingDragged;
		}
	}
}
