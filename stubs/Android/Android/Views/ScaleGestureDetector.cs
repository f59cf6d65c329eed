// Stands in for Android.Views.ScaleGestureDetector of Mono.Android: a pinch with two fingers, told to its listener
// as the change of the distance between them.
using System;
using Android.Content;
using Android.Runtime;

namespace Android.Views
{
	[Register ("android/view/ScaleGestureDetector", DoNotGenerateAcw = true)]
	public class ScaleGestureDetector : Java.Lang.Object
	{
		readonly IOnScaleGestureListener listener;
		float previousSpan;
		bool inProgress;

		/// <summary>
		/// This stub ignores the context. Android reads the touch slop and a minimum span from it,
		/// so here a pinch begins at any span.
		/// </summary>
		public ScaleGestureDetector (Context context, IOnScaleGestureListener listener)
		{
			this.listener = listener;
		}

		public float ScaleFactor { get; private set; } = 1;
		public float CurrentSpan { get; private set; }
		public float PreviousSpan => previousSpan;
		public float FocusX { get; private set; }
		public float FocusY { get; private set; }
		public bool IsInProgress => inProgress;

		public virtual bool OnTouchEvent (MotionEvent e)
		{
			if (e.PointerCount < 2 || e.ActionMasked == MotionEventActions.Up || e.ActionMasked == MotionEventActions.Cancel) {
				if (inProgress)
					listener.OnScaleEnd (this);
				inProgress = false;
				return true;
			}
			var dx = e.GetX (1) - e.GetX (0);
			var dy = e.GetY (1) - e.GetY (0);
			// Only the first two pointers set the span and focus here; Android averages over all
			// pointers.
			CurrentSpan = (float) Math.Sqrt (dx * dx + dy * dy);
			FocusX = (e.GetX (0) + e.GetX (1)) / 2;
			FocusY = (e.GetY (0) + e.GetY (1)) / 2;
			if (!inProgress) {
				previousSpan = CurrentSpan;
				inProgress = listener.OnScaleBegin (this);
				return true;
			}
			ScaleFactor = previousSpan > 0 ? CurrentSpan / previousSpan : 1;
			if (listener.OnScale (this))
				previousSpan = CurrentSpan;
			return true;
		}

		[Register ("android/view/ScaleGestureDetector$OnScaleGestureListener", "", "Android.Views.ScaleGestureDetector/IOnScaleGestureListenerInvoker")]
		public interface IOnScaleGestureListener : IJavaObject
		{
			bool OnScale (ScaleGestureDetector detector);
			bool OnScaleBegin (ScaleGestureDetector detector);
			void OnScaleEnd (ScaleGestureDetector detector);
		}

		[Register ("android/view/ScaleGestureDetector$SimpleOnScaleGestureListener", DoNotGenerateAcw = true)]
		public class SimpleOnScaleGestureListener : Java.Lang.Object, IOnScaleGestureListener
		{
			public virtual bool OnScale (ScaleGestureDetector detector) => false;
			public virtual bool OnScaleBegin (ScaleGestureDetector detector) => true;
			public virtual void OnScaleEnd (ScaleGestureDetector detector) { }
		}
	}
}
