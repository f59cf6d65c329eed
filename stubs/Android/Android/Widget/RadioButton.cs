// Stands in for Android.Widget.RadioButton of Mono.Android.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Widget
{
	[Register ("android/widget/RadioButton", DoNotGenerateAcw = true)]
	public partial class RadioButton : CompoundButton
	{
		public RadioButton (Context context)
			: base (context)
		{
		}

		public RadioButton (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}

		public RadioButton (Context context, IAttributeSet attrs, int defStyleAttr)
			: base (context, attrs, defStyleAttr)
		{
		}

		public RadioButton (Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
			: base (context, attrs, defStyleAttr, defStyleRes)
		{
		}

		protected RadioButton (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public override void Toggle ()
		{
			if (!Checked)
				Checked = true;
		}
	}
}
