// Stands in for OpenTK-1.0's Vector2 (Xamarin.Android's OpenTK build): a 2D vector of floats.
using System;

namespace OpenTK
{
	/// <summary>
	/// Plain componentwise arithmetic, and equality compares the floats exactly.
	/// </summary>
	[Serializable]
	public struct Vector2 : IEquatable<Vector2>
	{
		public float X;
		public float Y;

		public Vector2(float x, float y)
		{
			X = x;
			Y = y;
		}

		public static readonly Vector2 Zero = new Vector2(0, 0);

		public float Length => MathF.Sqrt(X * X + Y * Y);

		public static Vector2 operator +(Vector2 left, Vector2 right) => new Vector2(left.X + right.X, left.Y + right.Y);
		public static Vector2 operator -(Vector2 left, Vector2 right) => new Vector2(left.X - right.X, left.Y - right.Y);
		public static Vector2 operator *(Vector2 vec, float scale) => new Vector2(vec.X * scale, vec.Y * scale);
		public static bool operator ==(Vector2 left, Vector2 right) => left.Equals(right);
		public static bool operator !=(Vector2 left, Vector2 right) => !left.Equals(right);

		public bool Equals(Vector2 other) => X == other.X && Y == other.Y;
		public override bool Equals(object obj) => obj is Vector2 v && Equals(v);
		public override int GetHashCode() => HashCode.Combine(X, Y);
		public override string ToString() => $"({X}, {Y})";
	}
}
