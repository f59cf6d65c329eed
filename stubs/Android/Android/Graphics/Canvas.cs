// Stands in for Android.Graphics.Canvas of Mono.Android: keeps its size and save stack; nothing is drawn on this machine.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Graphics
{
	[Register ("android/graphics/Canvas", DoNotGenerateAcw = true)]
	public class Canvas : Java.Lang.Object
	{
		readonly Stack<int> saves = new Stack<int> ();

		public Canvas ()
		{
		}

		public Canvas (Bitmap bitmap)
		{
			Width = bitmap.Width;
			Height = bitmap.Height;
		}

		public int Width { get; }
		public int Height { get; }
		public int SaveCount => saves.Count + 1;

		public int Save ()
		{
			saves.Push (saves.Count + 1);
			return saves.Count;
		}

		public void Restore ()
		{
			if (saves.Count == 0)
				throw new Java.Lang.IllegalStateException ("Underflow in restore");
			saves.Pop ();
		}

		public void RestoreToCount (int saveCount)
		{
			while (saves.Count >= saveCount && saves.Count > 0)
				saves.Pop ();
		}

		public void Translate (float dx, float dy) { }
		public void Rotate (float degrees) { }
		public void Rotate (float degrees, float px, float py) { }
		public void Scale (float sx, float sy) { }
		/// <summary>
		/// Both clip calls always give true, where Android's give false when the resulting clip is
		/// empty.
		/// </summary>
		public bool ClipRect (Rect rect) => true;
		public bool ClipPath (Path path) => true;
		public void DrawColor (Color color) { }
		public void DrawRect (Rect r, Paint paint) { }
		public void DrawRect (RectF rect, Paint paint) { }
		public void DrawRect (float left, float top, float right, float bottom, Paint paint) { }
		public void DrawRoundRect (RectF rect, float rx, float ry, Paint paint) { }
		public void DrawOval (RectF oval, Paint paint) { }
		public void DrawOval (float left, float top, float right, float bottom, Paint paint) { }
		public void DrawCircle (float cx, float cy, float radius, Paint paint) { }
		public void DrawLine (float startX, float startY, float stopX, float stopY, Paint paint) { }
		public void DrawPath (Path path, Paint paint) { }
		public void DrawText (string text, float x, float y, Paint paint) { }
		public void DrawBitmap (Bitmap bitmap, float left, float top, Paint paint) { }
		public void DrawBitmap (Bitmap bitmap, Rect src, Rect dst, Paint paint) { }
		public void DrawBitmap (Bitmap bitmap, Rect src, RectF dst, Paint paint) { }
		public void DrawBitmap (Bitmap bitmap, Matrix matrix, Paint paint) { }
	}
}
