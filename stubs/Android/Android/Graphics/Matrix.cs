// Stands in for Android.Graphics.Matrix of Mono.Android: a 3x3 affine transform.
using System;
using Android.Runtime;

namespace Android.Graphics
{
	/// <summary>
	/// Entries are kept as doubles, where Android's matrix holds floats, so mapped values can
	/// differ from a device's in the last digits.
	/// </summary>
	[Register ("android/graphics/Matrix", DoNotGenerateAcw = true)]
	public class Matrix : Java.Lang.Object
	{
		// a b c / d e f / 0 0 1
		double a = 1, b, c, d, e = 1, f;

		public Matrix ()
		{
		}

		public bool IsIdentity => a == 1 && b == 0 && c == 0 && d == 0 && e == 1 && f == 0;

		public void Reset ()
		{
			a = e = 1;
			b = c = d = f = 0;
		}

		void PostConcat (double na, double nb, double nc, double nd, double ne, double nf)
		{
			var ra = na * a + nb * d;
			var rb = na * b + nb * e;
			var rc = na * c + nb * f + nc;
			var rd = nd * a + ne * d;
			var re = nd * b + ne * e;
			var rf = nd * c + ne * f + nf;
			a = ra; b = rb; c = rc; d = rd; e = re; f = rf;
		}

		public bool PostTranslate (float dx, float dy)
		{
			PostConcat (1, 0, dx, 0, 1, dy);
			return true;
		}

		public bool PostScale (float sx, float sy)
		{
			PostConcat (sx, 0, 0, 0, sy, 0);
			return true;
		}

		public bool PostScale (float sx, float sy, float px, float py)
		{
			PostTranslate (-px, -py);
			PostScale (sx, sy);
			return PostTranslate (px, py);
		}

		public bool PostRotate (float degrees)
		{
			var r = degrees * Math.PI / 180;
			var cos = Math.Cos (r);
			var sin = Math.Sin (r);
			PostConcat (cos, -sin, 0, sin, cos, 0);
			return true;
		}

		public bool PostRotate (float degrees, float px, float py)
		{
			PostTranslate (-px, -py);
			PostRotate (degrees);
			return PostTranslate (px, py);
		}

		void PreConcat (double na, double nb, double nc, double nd, double ne, double nf)
		{
			var ra = a * na + b * nd;
			var rb = a * nb + b * ne;
			var rc = a * nc + b * nf + c;
			var rd = d * na + e * nd;
			var re = d * nb + e * ne;
			var rf = d * nc + e * nf + f;
			a = ra; b = rb; c = rc; d = rd; e = re; f = rf;
		}

		public bool PreRotate (float degrees)
		{
			var r = degrees * Math.PI / 180;
			PreConcat (Math.Cos (r), -Math.Sin (r), 0, Math.Sin (r), Math.Cos (r), 0);
			return true;
		}

		public bool PreRotate (float degrees, float px, float py)
		{
			PreConcat (1, 0, px, 0, 1, py);
			PreRotate (degrees);
			PreConcat (1, 0, -px, 0, 1, -py);
			return true;
		}

		public bool PreScale (float sx, float sy)
		{
			PreConcat (sx, 0, 0, 0, sy, 0);
			return true;
		}

		public bool PreTranslate (float dx, float dy)
		{
			PreConcat (1, 0, dx, 0, 1, dy);
			return true;
		}

		public void SetRotate (float degrees)
		{
			Reset ();
			PostRotate (degrees);
		}

		public void SetScale (float sx, float sy)
		{
			Reset ();
			PostScale (sx, sy);
		}

		public void SetTranslate (float dx, float dy)
		{
			Reset ();
			PostTranslate (dx, dy);
		}

		/// <summary>Sets inverse to this matrix's inverse; false, leaving it alone, when there is none.</summary>
		public bool Invert (Matrix inverse)
		{
			var det = a * e - b * d;
			if (det == 0)
				return false;
			var (ia, ib, id, ie) = (e / det, -b / det, -d / det, a / det);
			(inverse.a, inverse.b, inverse.c, inverse.d, inverse.e, inverse.f) = (ia, ib, -(ia * c + ib * f), id, ie, -(id * c + ie * f));
			return true;
		}

		/// <summary>Maps the rectangle to the bounds of its mapped corners; true when it stays a rectangle.</summary>
		public bool MapRect (RectF rect)
		{
			var pts = new [] { rect.Left, rect.Top, rect.Right, rect.Top, rect.Left, rect.Bottom, rect.Right, rect.Bottom };
			MapPoints (pts);
			rect.Left = Math.Min (Math.Min (pts [0], pts [2]), Math.Min (pts [4], pts [6]));
			rect.Right = Math.Max (Math.Max (pts [0], pts [2]), Math.Max (pts [4], pts [6]));
			rect.Top = Math.Min (Math.Min (pts [1], pts [3]), Math.Min (pts [5], pts [7]));
			rect.Bottom = Math.Max (Math.Max (pts [1], pts [3]), Math.Max (pts [5], pts [7]));
			// A matrix that collapses a side to zero, such as a scale of 0, still gives true here,
			// where Android's rectStaysRect needs those entries nonzero and gives false.
			return b == 0 && d == 0 || a == 0 && e == 0;
		}

		public void MapPoints (float [] pts)
		{
			for (int i = 0; i + 1 < pts.Length; i += 2) {
				var x = pts [i];
				var y = pts [i + 1];
				pts [i] = (float) (a * x + b * y + c);
				pts [i + 1] = (float) (d * x + e * y + f);
			}
		}

		/// <summary>The bitmap transformed (nearest pixel), in the bounds of its transformed corners.</summary>
		internal Bitmap Apply (Bitmap source)
		{
			var corners = new float [] { 0, 0, source.Width, 0, 0, source.Height, source.Width, source.Height };
			MapPoints (corners);
			float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
			for (int i = 0; i < 8; i += 2) {
				minX = Math.Min (minX, corners [i]);
				maxX = Math.Max (maxX, corners [i]);
				minY = Math.Min (minY, corners [i + 1]);
				maxY = Math.Max (maxY, corners [i + 1]);
			}
			var width = Math.Max (1, (int) Math.Round (maxX - minX));
			var height = Math.Max (1, (int) Math.Round (maxY - minY));
			var det = a * e - b * d;
			var result = Bitmap.CreateBitmap (width, height, source.BitmapConfig);
			if (det == 0)
				return result;
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++) {
					var tx = x + minX + 0.5 - c;
					var ty = y + minY + 0.5 - f;
					var sx = (int) Math.Floor ((e * tx - b * ty) / det);
					var sy = (int) Math.Floor ((-d * tx + a * ty) / det);
					if (sx >= 0 && sy >= 0 && sx < source.Width && sy < source.Height)
						result.Pixels [y * width + x] = source.Pixels [sy * source.Width + sx];
				}
			return result;
		}
	}
}
