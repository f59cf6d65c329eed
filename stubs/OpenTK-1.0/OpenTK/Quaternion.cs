// Stands in for OpenTK-1.0's Quaternion (Xamarin.Android's OpenTK build): a rotation as (X, Y, Z, W).
using System;

namespace OpenTK
{
	[Serializable]
	public struct Quaternion
	{
		public float X;
		public float Y;
		public float Z;
		public float W;

		public Quaternion(float x, float y, float z, float w)
		{
			X = x;
			Y = y;
			Z = z;
			W = w;
		}

		public Vector3 Xyz => new Vector3(X, Y, Z);

		/// <summary>The rotation as a unit axis and an angle in radians.</summary>
		public void ToAxisAngle(out Vector3 axis, out float angle)
		{
			float length = MathF.Sqrt(X * X + Y * Y + Z * Z + W * W);
			float w = length == 0 ? 1 : W / length;
			angle = 2.0f * MathF.Acos(Math.Clamp(w, -1f, 1f));
			float den = MathF.Sqrt(1.0f - w * w);
			if (den > 0.0001f && length != 0)
				axis = new Vector3(X / length / den, Y / length / den, Z / length / den);
			else
				axis = new Vector3(1, 0, 0);
		}
	}
}
