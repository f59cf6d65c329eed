// Stands in for Android.Views.GestureDetector of Mono.Android: taps and long presses from touch events.
using System;
using Android.Content;
using Android.Runtime;

namespace Android.Views
{
	[Register ("android/view/GestureDetector", DoNotGenerateAcw = true)]
	public class GestureDetector : Java.Lang.Object
	{
		const long LongPressTimeout = 500;
		readonly IOnGestureListener listener;
		MotionEvent down;

		public GestureDetector (Context context, IOnGestureListener listener)
		{
			this.listener = listener;
		}

		public virtual bool OnTouchEvent (MotionEvent e)
		{
			switch (e.ActionMasked) {
			case MotionEventActions.Down:
				down = MotionEvent.Obtain (e.DownTime, e.EventTime, e.Action, e.GetX (), e.GetY (), 0);
				return listener.OnDown (e);
			case MotionEventActions.Up:
				if (down == null)
					return false;
				var handled = false;
				// A long press is found only when the finger lifts, after 500 ms, while Android
				// raises it with the finger still down.
				if (e.EventTime - down.EventTime >= LongPressTimeout)
					listener.OnLongPress (down);
				else {
					handled = listener.OnSingleTapUp (e);
					// Fires at once, without Android's double-tap wait, and scrolls, flings and
					// double taps are never reported.
					if (listener is SimpleOnGestureListener simple)
						handled |= simple.OnSingleTapConfirmed (e);
				}
				down = null;
				return handled;
			}
			return false;
		}

		[Register ("android/view/GestureDetector$OnGestureListener", "", "Android.Views.GestureDetector/IOnGestureListenerInvoker")]
		public interface IOnGestureListener : IJavaObject
		{
			bool OnDown (MotionEvent e);
			bool OnFling (MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
			void OnLongPress (MotionEvent e);
			bool OnScroll (MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);
			void OnShowPress (MotionEvent e);
			bool OnSingleTapUp (MotionEvent e);
		}

		[Register ("android/view/GestureDetector$SimpleOnGestureListener", DoNotGenerateAcw = true)]
		public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener
		{
			public virtual bool OnDown (MotionEvent e) => false;
			public virtual bool OnFling (MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;
			public virtual void OnLongPress (MotionEvent e) { }
			public virtual bool OnScroll (MotionEvent e1, MotionEvent e2, float distanceX, float distanceY) => false;
			public virtual void OnShowPress (MotionEvent e) { }
			public virtual bool OnSingleTapUp (MotionEvent e) => false;
			public virtual bool OnSingleTapConfirmed (MotionEvent e) => false;
			public virtual bool OnDoubleTap (MotionEvent e) => false;
		}
	}
}
