// Stands in for Android.Widget.ProgressBar of Mono.Android.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Widget
{
	[Register ("android/widget/ProgressBar", DoNotGenerateAcw = true)]
	public partial class ProgressBar : Android.Views.View
	{
		public ProgressBar (Context context)
			: base (context)
		{
		}

		public ProgressBar (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}

		public ProgressBar (Context context, IAttributeSet attrs, int defStyleAttr)
			: base (context, attrs, defStyleAttr)
		{
		}

		public ProgressBar (Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
			: base (context, attrs, defStyleAttr, defStyleRes)
		{
		}

		protected ProgressBar (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		int progress;

		public virtual bool Indeterminate { get; set; }

		// As the default progress bar style does, the bar comes with its spinner drawable.
		public virtual Android.Graphics.Drawables.Drawable IndeterminateDrawable { get; set; } = new Android.Graphics.Drawables.GradientDrawable ();

		/// <summary>
		/// Lowering Max leaves a larger Progress as it was in this stub, whereas Android's setMax
		/// also lowers the progress to the new maximum.
		/// </summary>
		public virtual int Max { get; set; } = 100;

		public virtual int Progress {
			get => progress;
			set => progress = Math.Max (0, Math.Min (Max, value));
		}
	}
}
