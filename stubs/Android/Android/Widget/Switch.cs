// Stands in for Android.Widget.Switch of Mono.Android.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Widget
{
	[Register ("android/widget/Switch", DoNotGenerateAcw = true)]
	public partial class Switch : CompoundButton
	{
		public Switch (Context context)
			: base (context)
		{
		}

		public Switch (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}

		public Switch (Context context, IAttributeSet attrs, int defStyleAttr)
			: base (context, attrs, defStyleAttr)
		{
		}

		public Switch (Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
			: base (context, attrs, defStyleAttr, defStyleRes)
		{
		}

		protected Switch (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public virtual string TextOn { get; set; }

		public virtual string TextOff { get; set; }
	}
}
