// Stands in for Android.Widget.Button of Mono.Android.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Widget
{
	[Register ("android/widget/Button", DoNotGenerateAcw = true)]
	public partial class Button : TextView
	{
		/// <summary>
		/// These constructors skip the theme's button style that Android's Button applies by
		/// default.
		/// </summary>
		public Button (Context context)
			: base (context)
		{
		}

		public Button (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}

		public Button (Context context, IAttributeSet attrs, int defStyleAttr)
			: base (context, attrs, defStyleAttr)
		{
		}

		public Button (Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
			: base (context, attrs, defStyleAttr, defStyleRes)
		{
		}

		protected Button (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}
	}
}
