using System;

namespace RalsaRo.Geometry2D
{
	/// <summary>
	/// A pair of integers, e.g. a size or position in pixels.
	/// </summary>
	public struct Int2 : IEquatable<Int2>
	{
		public int X;
		public int Y;

		public Int2(int x, int y)
		{
			X = x;
			Y = y;
		}

		public bool Equals(Int2 other) => X == other.X && Y == other.Y;

		public override bool Equals(object obj) => obj is Int2 other && Equals(other);

		public override int GetHashCode() => X * 397 ^ Y;

		public static bool operator ==(Int2 a, Int2 b) => a.Equals(b);
		public static bool operator !=(Int2 a, Int2 b) => !a.Equals(b);

		public override string ToString() => $"({X}, {Y})";
	}
}
