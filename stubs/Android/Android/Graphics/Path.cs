// Stands in for Android.Graphics.Path of Mono.Android: the points of a path, with its bounds.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Graphics
{
	[Register ("android/graphics/Path", DoNotGenerateAcw = true)]
	public class Path : Java.Lang.Object
	{
		readonly List<(float X, float Y)> points = new List<(float, float)> ();

		public Path ()
		{
		}

		public bool IsEmpty => points.Count == 0;

		public void Reset () => points.Clear ();
		public void MoveTo (float x, float y) => points.Add ((x, y));
		public void LineTo (float x, float y) => points.Add ((x, y));
		public void QuadTo (float x1, float y1, float x2, float y2) { points.Add ((x1, y1)); points.Add ((x2, y2)); }
		public void CubicTo (float x1, float y1, float x2, float y2, float x3, float y3) { points.Add ((x1, y1)); points.Add ((x2, y2)); points.Add ((x3, y3)); }
		public void Close () { }

		public void AddRect (RectF rect, Direction dir)
		{
			MoveTo (rect.Left, rect.Top);
			LineTo (rect.Right, rect.Top);
			LineTo (rect.Right, rect.Bottom);
			LineTo (rect.Left, rect.Bottom);
		}

		/// <summary>
		/// The radii and direction are ignored. A round rect, and the circle below, are stored as
		/// the four corners of their bounding rectangle, which gives the same bounds Android
		/// computes.
		/// </summary>
		public void AddRoundRect (RectF rect, float rx, float ry, Direction dir) => AddRect (rect, dir);

		public void AddRoundRect (RectF rect, float [] radii, Direction dir) => AddRect (rect, dir);

		public void AddCircle (float x, float y, float radius, Direction dir) => AddRect (new RectF (x - radius, y - radius, x + radius, y + radius), dir);

		public void ComputeBounds (RectF bounds, bool exact)
		{
			if (points.Count == 0) {
				bounds.Left = bounds.Top = bounds.Right = bounds.Bottom = 0;
				return;
			}
			bounds.Left = bounds.Top = float.MaxValue;
			bounds.Right = bounds.Bottom = float.MinValue;
			foreach (var (x, y) in points) {
				bounds.Left = Math.Min (bounds.Left, x);
				bounds.Top = Math.Min (bounds.Top, y);
				bounds.Right = Math.Max (bounds.Right, x);
				bounds.Bottom = Math.Max (bounds.Bottom, y);
			}
		}

		public enum Direction
		{
			Cw = 0,
			Ccw = 1,
		}
	}
}
