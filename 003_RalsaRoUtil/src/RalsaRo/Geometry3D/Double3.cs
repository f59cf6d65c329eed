/*
 * A mutable double-precision 3D vector with the usual arithmetic, comparisons, and conversions to
 * its 2D projections and to Float3. Operators build new values and never change their operands.
 */
using System;
using System.Globalization;
using RalsaRo.Geometry2D;

namespace RalsaRo.Geometry3D
{
	/// <summary>
	/// A 3D vector or point in double precision. World space is Y up, with the ground plane in X
	/// and Z, so XZ gives the position seen from above.
	/// </summary>
	public struct Double3 : IEquatable<Double3>
	{
		public double X;
		public double Y;
		public double Z;

		public static readonly Double3 Zero = new Double3(0, 0, 0);

		public Double3(double x, double y, double z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public Double3(Double3 v)
		{
			X = v.X;
			Y = v.Y;
			Z = v.Z;
		}

		public Double2 XY => new Double2(X, Y);
		public Double2 XZ => new Double2(X, Z);
		public Double3 XYZ => this;

		public double Length()
		{
			return Math.Sqrt(X * X + Y * Y + Z * Z);
		}

		public Float3 ToFloat3()
		{
			// Each component is rounded to float, so large world coordinates lose detail: 16777217
			// becomes 16777216.
			return new Float3((float)X, (float)Y, (float)Z);
		}

		/// <summary>
		/// Compares distances without the square root, e.g. (3, 4, 0) gives 25 where Length gives
		/// 5.
		/// </summary>
		public double LengthSq()
		{
			return X * X + Y * Y + Z * Z;
		}

		/// <summary>
		/// A zero vector gives NaN components.
		/// </summary>
		public Double3 Normalize()
		{
			return this * (1.0 / Length());
		}

		public static Double3 Normalize(Double3 v)
		{
			return v.Normalize();
		}

		public static double Dot(Double3 a, Double3 b)
		{
			return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
		}

		public double Dot(Double3 other)
		{
			return X * other.X + Y * other.Y + Z * other.Z;
		}

		public static Double3 Cross(Double3 a, Double3 b)
		{
			// Cross((1, 0, 0), (0, 1, 0)) gives (0, 0, 1), and swapping the arguments flips the
			// sign.
			return new Double3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
		}

		public static double Dist(Double3 a, Double3 b)
		{
			return (a - b).Length();
		}

		public double Dist(Double3 other)
		{
			return (this - other).Length();
		}

		/// <summary>
		/// t = 0 gives a, t = 1 gives b; t is not clamped.
		/// </summary>
		public static Double3 Lerp(Double3 a, Double3 b, double t)
		{
			return a + (b - a) * t;
		}

		public static Double3 Min(Double3 a, Double3 b)
		{
			return new Double3(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Min(a.Z, b.Z));
		}

		public static Double3 Max(Double3 a, Double3 b)
		{
			return new Double3(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y), Math.Max(a.Z, b.Z));
		}

		public static Double3 operator +(Double3 a, Double3 b) => new Double3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
		public static Double3 operator -(Double3 a, Double3 b) => new Double3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
		public static Double3 operator -(Double3 a) => new Double3(-a.X, -a.Y, -a.Z);
		public static Double3 operator *(Double3 a, double s) => new Double3(a.X * s, a.Y * s, a.Z * s);
		public static Double3 operator *(double s, Double3 a) => new Double3(a.X * s, a.Y * s, a.Z * s);
		/// <summary>
		/// Multiplies component by component; it is neither the dot nor the cross product.
		/// </summary>
		public static Double3 operator *(Double3 a, Double3 b) => new Double3(a.X * b.X, a.Y * b.Y, a.Z * b.Z);
		public static Double3 operator /(Double3 a, double s) => new Double3(a.X / s, a.Y / s, a.Z / s);
		/// <summary>
		/// Equality is exact per component with no tolerance, so values that differ by rounding are
		/// unequal, and a NaN component makes a vector unequal to itself.
		/// </summary>
		public static bool operator ==(Double3 a, Double3 b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
		public static bool operator !=(Double3 a, Double3 b) => !(a == b);

		public bool Equals(Double3 other)
		{
			return this == other;
		}

		public override bool Equals(object obj)
		{
			return obj is Double3 other && this == other;
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(X, Y, Z);
		}

		public override string ToString()
		{
			// The invariant culture keeps the decimal point fixed, e.g. (1.5, 2, 3), whatever the
			// device locale.
			return string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2})", X, Y, Z);
		}
	}
}
