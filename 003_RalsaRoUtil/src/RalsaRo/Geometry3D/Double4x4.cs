using System;

namespace RalsaRo.Geometry3D
{
	/// <summary>
	/// A 4x4 matrix in double precision for row vectors: a point p is transformed as p * M, so
	/// the translation sits in M41..M43 and a * b applies a first, then b.
	/// </summary>
	public struct Double4x4
	{
		public double M11, M12, M13, M14;
		public double M21, M22, M23, M24;
		public double M31, M32, M33, M34;
		public double M41, M42, M43, M44;

		public static readonly Double4x4 Zero = new Double4x4();
		public static readonly Double4x4 Identity = new Double4x4(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1);

		public Double4x4(double m11, double m12, double m13, double m14,
			double m21, double m22, double m23, double m24,
			double m31, double m32, double m33, double m34,
			double m41, double m42, double m43, double m44)
		{
			M11 = m11; M12 = m12; M13 = m13; M14 = m14;
			M21 = m21; M22 = m22; M23 = m23; M24 = m24;
			M31 = m31; M32 = m32; M33 = m33; M34 = m34;
			M41 = m41; M42 = m42; M43 = m43; M44 = m44;
		}

		public static Double4x4 CreateTranslation(Double3 t)
		{
			var m = Identity;
			m.M41 = t.X;
			m.M42 = t.Y;
			m.M43 = t.Z;
			return m;
		}

		public static Double4x4 CreateScaling(Double3 s)
		{
			return new Double4x4(s.X, 0, 0, 0, 0, s.Y, 0, 0, 0, 0, s.Z, 0, 0, 0, 0, 1);
		}

		/// <summary>
		/// Rotation by angle radians around axis (normalised here), counter-clockwise when
		/// looking down the axis towards the origin.
		/// </summary>
		public static Double4x4 CreateAxisRotation(double angle, Double3 axis)
		{
			var a = axis.Normalize();
			double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
			return new Double4x4(
				t * a.X * a.X + c, t * a.X * a.Y + s * a.Z, t * a.X * a.Z - s * a.Y, 0,
				t * a.X * a.Y - s * a.Z, t * a.Y * a.Y + c, t * a.Y * a.Z + s * a.X, 0,
				t * a.X * a.Z + s * a.Y, t * a.Y * a.Z - s * a.X, t * a.Z * a.Z + c, 0,
				0, 0, 0, 1);
		}

		public double this[int row, int column]
		{
			get
			{
				switch (row * 4 + column)
				{
					case 0: return M11; case 1: return M12; case 2: return M13; case 3: return M14;
					case 4: return M21; case 5: return M22; case 6: return M23; case 7: return M24;
					case 8: return M31; case 9: return M32; case 10: return M33; case 11: return M34;
					case 12: return M41; case 13: return M42; case 14: return M43; case 15: return M44;
					default: throw new ArgumentOutOfRangeException();
				}
			}
		}

		public static Double4x4 operator *(Double4x4 a, Double4x4 b)
		{
			var r = new double[16];
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
					r[i * 4 + j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j] + a[i, 3] * b[3, j];
			return FromArray(r);
		}

		/// <summary>
		/// The point (v, 1) transformed and divided by its W.
		/// </summary>
		public Double3 TransformCoordinate(Double3 v)
		{
			var r = Transform(new Double4(v, 1));
			return new Double3(r.X / r.W, r.Y / r.W, r.Z / r.W);
		}

		/// <summary>
		/// The direction (v, 0) transformed: rotation and scale only.
		/// </summary>
		public Double3 TransformNormal(Double3 v)
		{
			return Transform(new Double4(v, 0)).XYZ;
		}

		public Double4 Transform(Double4 v)
		{
			return new Double4(
				v.X * M11 + v.Y * M21 + v.Z * M31 + v.W * M41,
				v.X * M12 + v.Y * M22 + v.Z * M32 + v.W * M42,
				v.X * M13 + v.Y * M23 + v.Z * M33 + v.W * M43,
				v.X * M14 + v.Y * M24 + v.Z * M34 + v.W * M44);
		}

		public Double4x4 Transpose()
		{
			return new Double4x4(M11, M21, M31, M41, M12, M22, M32, M42, M13, M23, M33, M43, M14, M24, M34, M44);
		}

		/// <summary>
		/// The same entries in OpenTK's row-major matrix (transpose it for OpenGL's column-major
		/// uniforms).
		/// </summary>
		public OpenTK.Matrix4 ToMatrix()
		{
			return new OpenTK.Matrix4(
				(float)M11, (float)M12, (float)M13, (float)M14,
				(float)M21, (float)M22, (float)M23, (float)M24,
				(float)M31, (float)M32, (float)M33, (float)M34,
				(float)M41, (float)M42, (float)M43, (float)M44);
		}

		public double[] ToArray()
		{
			return new[] { M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44 };
		}

		/// <summary>
		/// The inverse by Gauss-Jordan elimination with partial pivoting; a singular matrix
		/// gives NaN entries.
		/// </summary>
		public static Double4x4 Invert(Double4x4 m)
		{
			var a = m.ToArray();
			var inv = Identity.ToArray();
			for (int col = 0; col < 4; col++)
			{
				int pivot = col;
				for (int row = col + 1; row < 4; row++)
					if (Math.Abs(a[row * 4 + col]) > Math.Abs(a[pivot * 4 + col]))
						pivot = row;
				if (pivot != col)
				{
					for (int k = 0; k < 4; k++)
					{
						(a[col * 4 + k], a[pivot * 4 + k]) = (a[pivot * 4 + k], a[col * 4 + k]);
						(inv[col * 4 + k], inv[pivot * 4 + k]) = (inv[pivot * 4 + k], inv[col * 4 + k]);
					}
				}
				double d = a[col * 4 + col];
				for (int k = 0; k < 4; k++)
				{
					a[col * 4 + k] /= d;
					inv[col * 4 + k] /= d;
				}
				for (int row = 0; row < 4; row++)
				{
					if (row == col)
						continue;
					double f = a[row * 4 + col];
					for (int k = 0; k < 4; k++)
					{
						a[row * 4 + k] -= f * a[col * 4 + k];
						inv[row * 4 + k] -= f * inv[col * 4 + k];
					}
				}
			}
			return FromArray(inv);
		}

		public static Double4x4 FromArray(double[] r)
		{
			return new Double4x4(r[0], r[1], r[2], r[3], r[4], r[5], r[6], r[7], r[8], r[9], r[10], r[11], r[12], r[13], r[14], r[15]);
		}
	}
}
