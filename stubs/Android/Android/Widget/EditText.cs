// Stands in for Android.Widget.EditText of Mono.Android.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Widget
{
	[Register ("android/widget/EditText", DoNotGenerateAcw = true)]
	public partial class EditText : TextView
	{
		public EditText (Context context)
			: base (context)
		{
		}

		public EditText (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}

		public EditText (Context context, IAttributeSet attrs, int defStyleAttr)
			: base (context, attrs, defStyleAttr)
		{
		}

		public EditText (Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
			: base (context, attrs, defStyleAttr, defStyleRes)
		{
		}

		protected EditText (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public virtual int SelectionStart { get; private set; }

		public virtual int SelectionEnd { get; private set; }

		public void SetSelection (int index) => SetSelection (index, index);

		public void SetSelection (int start, int stop)
		{
			// Throws System.IndexOutOfRangeException here, where Mono.Android raises
			// Java.Lang.IndexOutOfBoundsException; a negative stop or a start past the end passes
			// this check.
			if (start < 0 || stop > Text.Length)
				throw new IndexOutOfRangeException ($"setSpan ({start} ... {stop}) ends beyond length {Text.Length}");
			SelectionStart = start;
			SelectionEnd = stop;
		}

		public void SelectAll () => SetSelection (0, Text.Length);
	}
}
