// Stands in for OpenTK-1.0's Vector3 (Xamarin.Android's OpenTK build): a 3D vector of floats, transformed as a row vector
// (v * M), as OpenTK does.
using System;

namespace OpenTK
{
	[Serializable]
	public struct Vector3 : IEquatable<Vector3>
	{
		public float X;
		public float Y;
		public float Z;

		public Vector3(float x, float y, float z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public static readonly Vector3 Zero = new Vector3(0, 0, 0);

		public float Length => MathF.Sqrt(X * X + Y * Y + Z * Z);

		/// <summary>Scales this vector to unit length in place.</summary>
		public void Normalize()
		{
			float scale = 1.0f / Length;
			X *= scale;
			Y *= scale;
			Z *= scale;
		}

		public static float Dot(Vector3 left, Vector3 right) => left.X * right.X + left.Y * right.Y + left.Z * right.Z;

		/// <summary>The direction transformed by the matrix: the translation row is ignored.</summary>
		public static Vector3 TransformNormal(Vector3 norm, Matrix4 mat)
		{
			return new Vector3(
				norm.X * mat.Row0.X + norm.Y * mat.Row1.X + norm.Z * mat.Row2.X,
				norm.X * mat.Row0.Y + norm.Y * mat.Row1.Y + norm.Z * mat.Row2.Y,
				norm.X * mat.Row0.Z + norm.Y * mat.Row1.Z + norm.Z * mat.Row2.Z);
		}

		/// <summary>The point transformed by the matrix, translation included (no perspective divide).</summary>
		public static Vector3 TransformPosition(Vector3 pos, Matrix4 mat)
		{
			return new Vector3(
				pos.X * mat.Row0.X + pos.Y * mat.Row1.X + pos.Z * mat.Row2.X + mat.Row3.X,
				pos.X * mat.Row0.Y + pos.Y * mat.Row1.Y + pos.Z * mat.Row2.Y + mat.Row3.Y,
				pos.X * mat.Row0.Z + pos.Y * mat.Row1.Z + pos.Z * mat.Row2.Z + mat.Row3.Z);
		}

		public static Vector3 operator +(Vector3 left, Vector3 right) => new Vector3(left.X + right.X, left.Y + right.Y, left.Z + right.Z);
		public static Vector3 operator -(Vector3 left, Vector3 right) => new Vector3(left.X - right.X, left.Y - right.Y, left.Z - right.Z);
		public static Vector3 operator -(Vector3 vec) => new Vector3(-vec.X, -vec.Y, -vec.Z);
		public static Vector3 operator *(Vector3 vec, float scale) => new Vector3(vec.X * scale, vec.Y * scale, vec.Z * scale);
		public static Vector3 operator *(float scale, Vector3 vec) => vec * scale;
		public static Vector3 operator /(Vector3 vec, float scale) => vec * (1.0f / scale);
		public static bool operator ==(Vector3 left, Vector3 right) => left.Equals(right);
		public static bool operator !=(Vector3 left, Vector3 right) => !left.Equals(right);

		public bool Equals(Vector3 other) => X == other.X && Y == other.Y && Z == other.Z;
		public override bool Equals(object obj) => obj is Vector3 v && Equals(v);
		public override int GetHashCode() => HashCode.Combine(X, Y, Z);
		public override string ToString() => $"({X}, {Y}, {Z})";
	}
}
