using System;

namespace RalsaRo.Geometry2D
{
	/// <summary>
	/// A 3x3 matrix in single precision for 2D transforms of row vectors (x, y, 1): the
	/// translation sits in M31, M32, and a * b applies a first, then b.
	/// </summary>
	public struct Float3x3
	{
		public float M11, M12, M13;
		public float M21, M22, M23;
		public float M31, M32, M33;

		public static readonly Float3x3 Identity = new Float3x3(1, 0, 0, 0, 1, 0, 0, 0, 1);

		public Float3x3(float m11, float m12, float m13, float m21, float m22, float m23, float m31, float m32, float m33)
		{
			M11 = m11; M12 = m12; M13 = m13;
			M21 = m21; M22 = m22; M23 = m23;
			M31 = m31; M32 = m32; M33 = m33;
		}

		/// <summary>
		/// Counter-clockwise rotation by angle radians around the origin.
		/// </summary>
		public static Float3x3 CreateRotation(double angle)
		{
			var c = (float)Math.Cos(angle);
			var s = (float)Math.Sin(angle);
			return new Float3x3(c, s, 0, -s, c, 0, 0, 0, 1);
		}

		public static Float3x3 operator *(Float3x3 a, Float3x3 b)
		{
			return new Float3x3(
				a.M11 * b.M11 + a.M12 * b.M21 + a.M13 * b.M31, a.M11 * b.M12 + a.M12 * b.M22 + a.M13 * b.M32, a.M11 * b.M13 + a.M12 * b.M23 + a.M13 * b.M33,
				a.M21 * b.M11 + a.M22 * b.M21 + a.M23 * b.M31, a.M21 * b.M12 + a.M22 * b.M22 + a.M23 * b.M32, a.M21 * b.M13 + a.M22 * b.M23 + a.M23 * b.M33,
				a.M31 * b.M11 + a.M32 * b.M21 + a.M33 * b.M31, a.M31 * b.M12 + a.M32 * b.M22 + a.M33 * b.M32, a.M31 * b.M13 + a.M32 * b.M23 + a.M33 * b.M33);
		}

		public OpenTK.Matrix3 ToMatrix()
		{
			return new OpenTK.Matrix3(M11, M12, M13, M21, M22, M23, M31, M32, M33);
		}

		/// <summary>
		/// The nine entries row by row.
		/// </summary>
		public float[] ToArray()
		{
			return new[] { M11, M12, M13, M21, M22, M23, M31, M32, M33 };
		}
	}
}
