// Stands in for Android.Views.MotionEvent of Mono.Android: one touch event.
using System;
using Android.Runtime;

namespace Android.Views
{
	[Register ("android/view/MotionEvent", DoNotGenerateAcw = true)]
	public sealed class MotionEvent : Java.Lang.Object
	{
		readonly float [] xs;
		readonly float [] ys;

		MotionEvent (long downTime, long eventTime, MotionEventActions action, float [] xs, float [] ys)
		{
			DownTime = downTime;
			EventTime = eventTime;
			Action = action;
			this.xs = xs;
			this.ys = ys;
		}

		/// <summary>
		/// metaState is dropped in this stub, unlike Android, which keeps it for the event's meta
		/// state.
		/// </summary>
		public static MotionEvent Obtain (long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
		{
			return new MotionEvent (downTime, eventTime, action, new [] { x }, new [] { y });
		}

		public long DownTime { get; }
		public long EventTime { get; }
		public MotionEventActions Action { get; private set; }
		public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;
		public int ActionIndex => ((int) Action >> 8) & 0xff;
		public int PointerCount => xs.Length;
		/// <summary>
		/// This stub applies OffsetLocation and SetLocation to the raw coordinates too; on Android
		/// they stay screen coordinates.
		/// </summary>
		public float RawX => xs [0];
		public float RawY => ys [0];

		public float GetX () => xs [0];
		public float GetY () => ys [0];
		public float GetX (int pointerIndex) => xs [pointerIndex];
		public float GetY (int pointerIndex) => ys [pointerIndex];
		public int GetPointerId (int pointerIndex) => pointerIndex;

		public float GetAxisValue (Axis axis) => GetAxisValue (axis, 0);

		public float GetAxisValue (Axis axis, int pointerIndex)
		{
			switch (axis) {
			case Axis.X: return xs [pointerIndex];
			case Axis.Y: return ys [pointerIndex];
			default: return 0;
			}
		}

		public void SetAction (MotionEventActions action) => Action = action;

		public void OffsetLocation (float deltaX, float deltaY)
		{
			for (int i = 0; i < xs.Length; i++) {
				xs [i] += deltaX;
				ys [i] += deltaY;
			}
		}

		public void SetLocation (float x, float y) => OffsetLocation (x - xs [0], y - ys [0]);

		public void Recycle ()
		{
		}
	}
}
