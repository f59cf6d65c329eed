// Stands in for Android.Graphics.Drawables.Drawable of Mono.Android: something that can be drawn, with its bounds,
// alpha and tint; nothing is drawn on this machine.
using System;
using Android.Runtime;

namespace Android.Graphics.Drawables
{
	[Register ("android/graphics/drawable/Drawable", DoNotGenerateAcw = true)]
	public abstract partial class Drawable : Java.Lang.Object
	{
		protected Drawable ()
		{
		}

		protected Drawable (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public Rect Bounds { get; private set; } = new Rect ();
		public virtual int IntrinsicWidth => -1;
		public virtual int IntrinsicHeight => -1;
		public virtual int MinimumWidth => Math.Max (0, IntrinsicWidth);
		public virtual int MinimumHeight => Math.Max (0, IntrinsicHeight);
		public virtual int Alpha { get; set; } = 255;
		public virtual ColorFilter ColorFilter { get; set; }

		public void SetBounds (int left, int top, int right, int bottom) => Bounds = new Rect (left, top, right, bottom);

		public virtual void SetAlpha (int alpha) => Alpha = alpha;

		public virtual void SetColorFilter (ColorFilter colorFilter) => ColorFilter = colorFilter;

		public virtual void SetColorFilter (Color color, PorterDuff.Mode mode) => ColorFilter = new PorterDuffColorFilter (color, mode);

		/// <summary>
		/// This replaces the color filter with a SrcIn filter, where Android keeps tint apart from
		/// the color filter and its base Drawable ignores tint.
		/// </summary>
		public virtual void SetTint (int tintColor) => ColorFilter = new PorterDuffColorFilter (new Color (tintColor), PorterDuff.Mode.SrcIn);

		public virtual void ClearColorFilter () => ColorFilter = null;

		public virtual Drawable Mutate () => this;

		public abstract void Draw (Canvas canvas);

		public ICallback Callback { get; set; }

		public virtual void InvalidateSelf () => Callback?.InvalidateDrawable (this);

		/// <summary>The image file at the path as a drawable; null when there is no image there.</summary>
		public static Drawable CreateFromPath (string pathName)
		{
			var bitmap = BitmapFactory.DecodeFile (pathName);
			return bitmap == null ? null : new BitmapDrawable (Android.Content.Res.Resources.System, bitmap);
		}

		[Register ("android/graphics/drawable/Drawable$Callback", "", "Android.Graphics.Drawables.Drawable/ICallbackInvoker")]
		public interface ICallback : IJavaObject
		{
			void InvalidateDrawable (Drawable who);
		}
	}
}
