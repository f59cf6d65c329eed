using System;
using System.Globalization;

namespace RalsaRo.Geometry3D
{
	/// <summary>
	/// A 4D vector in double precision: a homogeneous point (W = 1), a direction (W = 0), a
	/// colour (RGBA) or a rotation quaternion (X, Y, Z, W with W the real part).
	/// </summary>
	public struct Double4 : IEquatable<Double4>
	{
		public double X;
		public double Y;
		public double Z;
		public double W;

		public static readonly Double4 Zero = new Double4(0, 0, 0, 0);

		public Double4(double x, double y, double z, double w)
		{
			X = x;
			Y = y;
			Z = z;
			W = w;
		}

		public Double4(Double3 xyz, double w)
		{
			X = xyz.X;
			Y = xyz.Y;
			Z = xyz.Z;
			W = w;
		}

		public Double3 XYZ => new Double3(X, Y, Z);

		public Float4 ToFloat4()
		{
			return new Float4((float)X, (float)Y, (float)Z, (float)W);
		}

		/// <summary>
		/// This vector read as a rotation quaternion (W the real part).
		/// </summary>
		public OpenTK.Quaternion AsQuaternion()
		{
			return new OpenTK.Quaternion((float)X, (float)Y, (float)Z, (float)W);
		}

		public double Length()
		{
			return Math.Sqrt(X * X + Y * Y + Z * Z + W * W);
		}

		public static double Dot(Double4 a, Double4 b)
		{
			return a.X * b.X + a.Y * b.Y + a.Z * b.Z + a.W * b.W;
		}

		public static Double4 operator +(Double4 a, Double4 b) => new Double4(a.X + b.X, a.Y + b.Y, a.Z + b.Z, a.W + b.W);
		public static Double4 operator -(Double4 a, Double4 b) => new Double4(a.X - b.X, a.Y - b.Y, a.Z - b.Z, a.W - b.W);
		public static Double4 operator *(Double4 a, double s) => new Double4(a.X * s, a.Y * s, a.Z * s, a.W * s);
		public static Double4 operator /(Double4 a, double s) => new Double4(a.X / s, a.Y / s, a.Z / s, a.W / s);
		public static bool operator ==(Double4 a, Double4 b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z && a.W == b.W;
		public static bool operator !=(Double4 a, Double4 b) => !(a == b);

		public bool Equals(Double4 other)
		{
			return this == other;
		}

		public override bool Equals(object obj)
		{
			return obj is Double4 other && this == other;
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(X, Y, Z, W);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2}, {3})", X, Y, Z, W);
		}
	}
}
