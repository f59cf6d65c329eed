/*
 * A linear layout that can block touch input to every child view it holds. While CancelAllTouches
 * is true, the intercept hook claims each incoming gesture for the layout itself, so nested
 * editors stop reacting. Otherwise it behaves like a plain LinearLayout.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Common.Droid.Controls.FormEntries
{
    public class EditorContainerLayout : LinearLayout
    {
        public bool CancelAllTouches { get; set; }

        protected EditorContainerLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public EditorContainerLayout(Context context) :
            base(context)
        {
        }

        public EditorContainerLayout(Context context, IAttributeSet attrs) :
            base(context, attrs)
        {
        }

        public EditorContainerLayout(Context context, IAttributeSet attrs, int defStyleAttr) :
            base(context, attrs, defStyleAttr)
        {
        }

        public EditorContainerLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) :
            base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            // Returning true from the intercept hook sends the gesture to this layout's own touch
            // handling and keeps it from the children. Returning the base result keeps the default
            // dispatch.
            if (CancelAllTouches)
            {
                return true;
            }

            return base.OnInterceptTouchEvent(ev);
        }
    }
}
