// Stands in for Android.Widget.ImageView of Mono.Android: a view showing a drawable, sized by it.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	[Register ("android/widget/ImageView", DoNotGenerateAcw = true)]
	public partial class ImageView : View
	{
		public ImageView (Context context)
			: base (context)
		{
		}

		public ImageView (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}

		public ImageView (Context context, IAttributeSet attrs, int defStyleAttr)
			: base (context, attrs, defStyleAttr)
		{
		}

		public ImageView (Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
			: base (context, attrs, defStyleAttr, defStyleRes)
		{
		}

		protected ImageView (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public virtual Drawable Drawable { get; private set; }

		public virtual bool AdjustViewBounds { get; set; }

		public int MaxWidth { get; private set; } = int.MaxValue;

		public int MaxHeight { get; private set; } = int.MaxValue;

		public virtual void SetMaxWidth (int maxWidth) => MaxWidth = maxWidth;

		public virtual void SetMaxHeight (int maxHeight) => MaxHeight = maxHeight;

		public ScaleType GetScaleType () => scaleType;

		ScaleType scaleType = ScaleType.FitCenter;

		public virtual void SetScaleType (ScaleType scaleType) => this.scaleType = scaleType;

		public virtual void SetImageDrawable (Drawable drawable)
		{
			Drawable = drawable;
			RequestLayout ();
		}

		public virtual void SetImageBitmap (Bitmap bm) => SetImageDrawable (bm == null ? null : new BitmapDrawable (Resources, bm));

		public virtual void SetImageResource (int resId) => SetImageDrawable (resId == 0 ? null : Resources.GetDrawable (resId, null));

		/// <summary>
		/// The filter goes only onto the current drawable here, and a null drawable drops it;
		/// Android's ImageView keeps the filter and applies it to drawables set later too.
		/// </summary>
		public virtual void SetColorFilter (Color color) => Drawable?.SetColorFilter (color, PorterDuff.Mode.SrcAtop);

		public virtual void SetColorFilter (Color color, PorterDuff.Mode mode) => Drawable?.SetColorFilter (color, mode);

		public virtual void SetColorFilter (ColorFilter cf) => Drawable?.SetColorFilter (cf);

		public virtual void ClearColorFilter () => Drawable?.ClearColorFilter ();

		/// <summary>
		/// AdjustViewBounds, MaxWidth and MaxHeight do not change the size measured here; Android's
		/// ImageView uses them to keep the drawable's aspect and cap the size.
		/// </summary>
		protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
		{
			var w = Math.Max (0, Drawable?.IntrinsicWidth ?? 0) + PaddingLeft + PaddingRight;
			var h = Math.Max (0, Drawable?.IntrinsicHeight ?? 0) + PaddingTop + PaddingBottom;
			SetMeasuredDimension (ResolveSize (Math.Max (w, SuggestedMinimumWidth), widthMeasureSpec), ResolveSize (Math.Max (h, SuggestedMinimumHeight), heightMeasureSpec));
		}

		[Register ("android/widget/ImageView$ScaleType", DoNotGenerateAcw = true)]
		public sealed class ScaleType : Java.Lang.Enum
		{
			public static readonly ScaleType Matrix = new ScaleType ("MATRIX");
			public static readonly ScaleType FitXy = new ScaleType ("FIT_XY");
			public static readonly ScaleType FitStart = new ScaleType ("FIT_START");
			public static readonly ScaleType FitCenter = new ScaleType ("FIT_CENTER");
			public static readonly ScaleType FitEnd = new ScaleType ("FIT_END");
			public static readonly ScaleType Center = new ScaleType ("CENTER");
			public static readonly ScaleType CenterCrop = new ScaleType ("CENTER_CROP");
			public static readonly ScaleType CenterInside = new ScaleType ("CENTER_INSIDE");

			readonly string name;

			ScaleType (string name)
				: base (PeerTable.NewHandle (), JniHandleOwnership.DoNotTransfer)
			{
				this.name = name;
			}

			public override string ToString () => name;
		}
	}
}
