using System;

namespace RalsaRo.Geometry3D
{
	/// <summary>
	/// A 4D vector in single precision: a colour (RGBA) or a plane (normal X, Y, Z and distance W)
	/// as shaders take it.
	/// </summary>
	public struct Float4 : IEquatable<Float4>
	{
		public float X;
		public float Y;
		public float Z;
		public float W;

		public static readonly Float4 Zero = new Float4(0, 0, 0, 0);

		public Float4(float x, float y, float z, float w)
		{
			X = x;
			Y = y;
			Z = z;
			W = w;
		}

		public Float3 XYZ => new Float3(X, Y, Z);

		public static bool operator ==(Float4 a, Float4 b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z && a.W == b.W;
		public static bool operator !=(Float4 a, Float4 b) => !(a == b);

		public bool Equals(Float4 other) => this == other;
		public override bool Equals(object obj) => obj is Float4 other && this == other;
		public override int GetHashCode() => HashCode.Combine(X, Y, Z, W);
	}
}
