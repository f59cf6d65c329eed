// Stands in for Android.Graphics.Rect of Mono.Android.
using Android.Runtime;

namespace Android.Graphics
{
	[Register ("android/graphics/Rect", DoNotGenerateAcw = true)]
	public sealed class Rect : Java.Lang.Object
	{
		public int Left;
		public int Top;
		public int Right;
		public int Bottom;

		public Rect ()
		{
		}

		public Rect (int left, int top, int right, int bottom)
		{
			Set (left, top, right, bottom);
		}

		/// <summary>
		/// A null source throws here, where Android's copy constructor gives an all-zero rectangle.
		/// </summary>
		public Rect (Rect r)
			: this (r.Left, r.Top, r.Right, r.Bottom)
		{
		}

		public int Width () => Right - Left;
		public int Height () => Bottom - Top;
		public int CenterX () => (Left + Right) >> 1;
		public int CenterY () => (Top + Bottom) >> 1;
		public bool IsEmpty => Left >= Right || Top >= Bottom;
		public bool Contains (int x, int y) => Left < Right && Top < Bottom && x >= Left && x < Right && y >= Top && y < Bottom;

		public void Set (int left, int top, int right, int bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public void Offset (int dx, int dy)
		{
			Left += dx;
			Right += dx;
			Top += dy;
			Bottom += dy;
		}

		public override string ToString () => $"Rect({Left}, {Top} - {Right}, {Bottom})";
	}
}
