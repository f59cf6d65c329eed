// Stands in for OpenTK-1.0's Vector4 (Xamarin.Android's OpenTK build): a 4D vector of floats, transformed as a row vector.
using System;

namespace OpenTK
{
	/// <summary>
	/// Componentwise arithmetic, plus Transform, which multiplies the vector as a row by a Matrix4;
	/// Matrix4.Mult repeats this step for each of its rows.
	/// </summary>
	[Serializable]
	public struct Vector4 : IEquatable<Vector4>
	{
		public float X;
		public float Y;
		public float Z;
		public float W;

		public Vector4(float x, float y, float z, float w)
		{
			X = x;
			Y = y;
			Z = z;
			W = w;
		}

		public Vector4(Vector3 v, float w) : this(v.X, v.Y, v.Z, w)
		{
		}

		public static readonly Vector4 Zero = new Vector4(0, 0, 0, 0);

		public Vector3 Xyz
		{
			get => new Vector3(X, Y, Z);
			set
			{
				X = value.X;
				Y = value.Y;
				Z = value.Z;
			}
		}

		public static float Dot(Vector4 left, Vector4 right) => left.X * right.X + left.Y * right.Y + left.Z * right.Z + left.W * right.W;

		/// <summary>vec * mat, vec taken as a row vector.</summary>
		public static Vector4 Transform(Vector4 vec, Matrix4 mat)
		{
			return new Vector4(
				vec.X * mat.Row0.X + vec.Y * mat.Row1.X + vec.Z * mat.Row2.X + vec.W * mat.Row3.X,
				vec.X * mat.Row0.Y + vec.Y * mat.Row1.Y + vec.Z * mat.Row2.Y + vec.W * mat.Row3.Y,
				vec.X * mat.Row0.Z + vec.Y * mat.Row1.Z + vec.Z * mat.Row2.Z + vec.W * mat.Row3.Z,
				vec.X * mat.Row0.W + vec.Y * mat.Row1.W + vec.Z * mat.Row2.W + vec.W * mat.Row3.W);
		}

		public static Vector4 operator +(Vector4 left, Vector4 right) => new Vector4(left.X + right.X, left.Y + right.Y, left.Z + right.Z, left.W + right.W);
		public static Vector4 operator -(Vector4 left, Vector4 right) => new Vector4(left.X - right.X, left.Y - right.Y, left.Z - right.Z, left.W - right.W);
		public static Vector4 operator *(Vector4 vec, float scale) => new Vector4(vec.X * scale, vec.Y * scale, vec.Z * scale, vec.W * scale);
		public static Vector4 operator *(float scale, Vector4 vec) => vec * scale;
		public static bool operator ==(Vector4 left, Vector4 right) => left.Equals(right);
		public static bool operator !=(Vector4 left, Vector4 right) => !left.Equals(right);

		public bool Equals(Vector4 other) => X == other.X && Y == other.Y && Z == other.Z && W == other.W;
		public override bool Equals(object obj) => obj is Vector4 v && Equals(v);
		public override int GetHashCode() => HashCode.Combine(X, Y, Z, W);
		public override string ToString() => $"({X}, {Y}, {Z}, {W})";
	}
}
