using System;
using System.Globalization;

namespace RalsaRo.Geometry2D
{
	/// <summary>
	/// A 2D vector or point in double precision. A value type, so "Double2?" marks an optional
	/// position.
	/// </summary>
	public struct Double2 : IEquatable<Double2>
	{
		public double X;
		public double Y;

		public static readonly Double2 Zero = new Double2(0, 0);

		public Double2(double x, double y)
		{
			X = x;
			Y = y;
		}

		public double Length()
		{
			return Math.Sqrt(X * X + Y * Y);
		}

		public double LengthSq()
		{
			return X * X + Y * Y;
		}

		/// <summary>
		/// A zero vector gives NaN components.
		/// </summary>
		public Double2 Normalize()
		{
			return this * (1.0 / Length());
		}

		public static Double2 Normalize(Double2 v)
		{
			return v.Normalize();
		}

		public static double Dot(Double2 a, Double2 b)
		{
			return a.X * b.X + a.Y * b.Y;
		}

		/// <summary>
		/// The z component of the 3D cross product: positive when b turns counter-clockwise from a.
		/// </summary>
		public static double Cross(Double2 a, Double2 b)
		{
			return a.X * b.Y - a.Y * b.X;
		}

		public static double Dist(Double2 a, Double2 b)
		{
			return (a - b).Length();
		}

		public double Dist(Double2 other)
		{
			return (this - other).Length();
		}

		/// <summary>
		/// Rotates this vector in place, counter-clockwise by angle radians around the origin.
		/// </summary>
		public void Rotate(double angle)
		{
			var cos = Math.Cos(angle);
			var sin = Math.Sin(angle);
			var x = X * cos - Y * sin;
			Y = X * sin + Y * cos;
			X = x;
		}

		/// <summary>
		/// The direction in radians, counter-clockwise from the X axis, in -π..π.
		/// </summary>
		public double Angle()
		{
			return Math.Atan2(Y, X);
		}

		public double Dot(Double2 other)
		{
			return X * other.X + Y * other.Y;
		}

		public static Double2 Min(Double2 a, Double2 b)
		{
			return new Double2(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y));
		}

		public static Double2 Max(Double2 a, Double2 b)
		{
			return new Double2(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y));
		}

		public static Double2 Lerp(Double2 a, Double2 b, double t)
		{
			return a + (b - a) * t;
		}

		public static Double2 operator +(Double2 a, Double2 b) => new Double2(a.X + b.X, a.Y + b.Y);
		public static Double2 operator -(Double2 a, Double2 b) => new Double2(a.X - b.X, a.Y - b.Y);
		public static Double2 operator -(Double2 a) => new Double2(-a.X, -a.Y);
		public static Double2 operator *(Double2 a, double s) => new Double2(a.X * s, a.Y * s);
		public static Double2 operator *(double s, Double2 a) => new Double2(a.X * s, a.Y * s);
		public static Double2 operator *(Double2 a, Double2 b) => new Double2(a.X * b.X, a.Y * b.Y);
		public static Double2 operator /(Double2 a, double s) => new Double2(a.X / s, a.Y / s);
		public static Double2 operator /(Double2 a, Double2 b) => new Double2(a.X / b.X, a.Y / b.Y);
		public static bool operator ==(Double2 a, Double2 b) => a.X == b.X && a.Y == b.Y;
		public static bool operator !=(Double2 a, Double2 b) => !(a == b);

		public bool Equals(Double2 other)
		{
			return this == other;
		}

		public override bool Equals(object obj)
		{
			return obj is Double2 other && this == other;
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(X, Y);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0}, {1})", X, Y);
		}
	}
}
