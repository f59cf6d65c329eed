// Stands in for Google.Android.Material.TextField.TextInputLayout (Xamarin.Google.Android.Material): an edit text
// with a floating hint and an error line. The layout makes its own EditText, as inflating its XML would.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Google.Android.Material.TextField
{
	[Register ("com/google/android/material/textfield/TextInputLayout", DoNotGenerateAcw = true)]
	public class TextInputLayout : LinearLayout
	{
		EditText editText;

		public TextInputLayout (Context context)
			: base (context)
		{
			Orientation = Orientation.Vertical;
		}

		public TextInputLayout (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
			Orientation = Orientation.Vertical;
		}

		protected TextInputLayout (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		/// <summary>The edit text inside; one is made when none was added.</summary>
		public EditText EditText {
			get {
				if (editText == null)
					AddView (new EditText (Context));
				return editText;
			}
		}

		public override void AddView (global::Android.Views.View child, int index, ViewGroup.LayoutParams @params)
		{
			base.AddView (child, index, @params);
			if (child is EditText text && editText == null)
				editText = text;
		}

		public virtual string Hint { get; set; }
		public virtual bool HintEnabled { get; set; } = true;
		public virtual bool HintAnimationEnabled { get; set; } = true;
		public virtual string Error { get; set; }
		public virtual bool ErrorEnabled { get; set; }
		public virtual bool CounterEnabled { get; set; }
		public virtual int CounterMaxLength { get; set; } = -1;
		public virtual string HelperText { get; set; }
		public virtual bool HelperTextEnabled { get; set; }
		public virtual int BoxBackgroundMode { get; set; }
	}
}
