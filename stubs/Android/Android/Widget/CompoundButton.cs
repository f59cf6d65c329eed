// Stands in for Android.Widget.CompoundButton of Mono.Android.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Widget
{
	[Register ("android/widget/CompoundButton", DoNotGenerateAcw = true)]
	public partial class CompoundButton : Button
	{
		public CompoundButton (Context context)
			: base (context)
		{
		}

		public CompoundButton (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}

		public CompoundButton (Context context, IAttributeSet attrs, int defStyleAttr)
			: base (context, attrs, defStyleAttr)
		{
		}

		public CompoundButton (Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
			: base (context, attrs, defStyleAttr, defStyleRes)
		{
		}

		protected CompoundButton (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		bool isChecked;

		public virtual bool Checked {
			get => isChecked;
			set {
				if (isChecked == value)
					return;
				isChecked = value;
				CheckedChange?.Invoke (this, new CheckedChangeEventArgs (value));
			}
		}

		public void SetChecked (bool value) => Checked = value;

		public virtual void Toggle () => Checked = !Checked;

		public override bool PerformClick ()
		{
			Toggle ();
			return base.PerformClick ();
		}

		/// <summary>
		/// Looks the drawable up with no theme, where Android's CompoundButton uses the context's
		/// getDrawable and so applies its theme; a 0 id clears the drawable in both.
		/// </summary>
		public virtual void SetButtonDrawable (int resId) => ButtonDrawable = resId == 0 ? null : Resources.GetDrawable (resId, null);

		public virtual void SetButtonDrawable (Android.Graphics.Drawables.Drawable drawable) => ButtonDrawable = drawable;

		public Android.Graphics.Drawables.Drawable ButtonDrawable { get; private set; }

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		public class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs (bool isChecked)
			{
				IsChecked = isChecked;
			}

			public bool IsChecked { get; }
		}
	}
}
