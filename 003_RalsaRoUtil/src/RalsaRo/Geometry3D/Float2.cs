using System;

namespace RalsaRo.Geometry3D
{
	/// <summary>
	/// A 2D vector in single precision, as vertex and texture data take it.
	/// </summary>
	public struct Float2
	{
		public float X;
		public float Y;

		public Float2(float x, float y)
		{
			X = x;
			Y = y;
		}

		public float Length()
		{
			return (float)Math.Sqrt(X * X + Y * Y);
		}

		public float Dist(Float2 other)
		{
			return (this - other).Length();
		}

		public static float Dist(Float2 a, Float2 b)
		{
			return (a - b).Length();
		}

		public static Float2 operator +(Float2 a, Float2 b) => new Float2(a.X + b.X, a.Y + b.Y);
		public static Float2 operator -(Float2 a, Float2 b) => new Float2(a.X - b.X, a.Y - b.Y);
		public static Float2 operator *(Float2 a, float s) => new Float2(a.X * s, a.Y * s);
	}
}
