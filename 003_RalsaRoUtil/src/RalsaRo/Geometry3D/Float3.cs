using System;

namespace RalsaRo.Geometry3D
{
	/// <summary>
	/// A 3D vector in single precision, as vertex and shader data take it.
	/// </summary>
	public struct Float3 : IEquatable<Float3>
	{
		public float X;
		public float Y;
		public float Z;

		public static readonly Float3 Zero = new Float3(0, 0, 0);

		public Float3(float x, float y, float z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public Float2 XY => new Float2(X, Y);

		public float Length()
		{
			// The squares are summed in float before Math.Sqrt widens to double, so the precision
			// is that of float.
			return (float)Math.Sqrt(X * X + Y * Y + Z * Z);
		}

		/// <summary>
		/// For a zero vector, 1 / 0 gives infinity and infinity times zero gives NaN, so every
		/// component comes out NaN.
		/// </summary>
		public static Float3 Normalize(Float3 v)
		{
			return v * (1f / v.Length());
		}

		public float Dot(Float3 other)
		{
			return X * other.X + Y * other.Y + Z * other.Z;
		}

		public static float Dot(Float3 a, Float3 b)
		{
			return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
		}

		public static Float3 Cross(Float3 a, Float3 b)
		{
			// Same formula as Double3.Cross: (1, 0, 0) with (0, 1, 0) gives (0, 0, 1).
			return new Float3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
		}

		public Double3 ToDouble3()
		{
			return new Double3(X, Y, Z);
		}

		public static Float3 operator +(Float3 a, Float3 b) => new Float3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
		public static Float3 operator -(Float3 a, Float3 b) => new Float3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
		public static Float3 operator -(Float3 a) => new Float3(-a.X, -a.Y, -a.Z);
		public static Float3 operator *(Float3 a, float s) => new Float3(a.X * s, a.Y * s, a.Z * s);
		public static Float3 operator *(float s, Float3 a) => new Float3(a.X * s, a.Y * s, a.Z * s);
		/// <summary>
		/// Exact comparison, so rounded results rarely compare equal and NaN never does.
		/// </summary>
		public static bool operator ==(Float3 a, Float3 b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
		public static bool operator !=(Float3 a, Float3 b) => !(a == b);

		public bool Equals(Float3 other) => this == other;
		public override bool Equals(object obj) => obj is Float3 other && this == other;
		public override int GetHashCode() => HashCode.Combine(X, Y, Z);
	}
}
