// Stands in for OpenTK-1.0's Matrix4 (Xamarin.Android's OpenTK build): a row-major 4x4 float matrix for row vectors
// (v * M), translation in Row3, as OpenTK keeps it.
using System;

namespace OpenTK
{
	/// <summary>
	/// Builds and combines matrices row by row: Mult forms each row of the product by passing the
	/// matching row of the left matrix through Vector4.Transform, so a * b applied to a row vector
	/// applies a first and then b. Invert works in place on an 8-column augmented copy and writes
	/// the right half back into the rows.
	/// </summary>
	[Serializable]
	public struct Matrix4 : IEquatable<Matrix4>
	{
		public Vector4 Row0;
		public Vector4 Row1;
		public Vector4 Row2;
		public Vector4 Row3;

		public Matrix4(Vector4 row0, Vector4 row1, Vector4 row2, Vector4 row3)
		{
			Row0 = row0;
			Row1 = row1;
			Row2 = row2;
			Row3 = row3;
		}

		public Matrix4(
			float m00, float m01, float m02, float m03,
			float m10, float m11, float m12, float m13,
			float m20, float m21, float m22, float m23,
			float m30, float m31, float m32, float m33)
		{
			Row0 = new Vector4(m00, m01, m02, m03);
			Row1 = new Vector4(m10, m11, m12, m13);
			Row2 = new Vector4(m20, m21, m22, m23);
			Row3 = new Vector4(m30, m31, m32, m33);
		}

		public static readonly Matrix4 Identity = new Matrix4(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1);

		public float M11 { get => Row0.X; set => Row0.X = value; }
		public float M12 { get => Row0.Y; set => Row0.Y = value; }
		public float M13 { get => Row0.Z; set => Row0.Z = value; }
		public float M14 { get => Row0.W; set => Row0.W = value; }
		public float M21 { get => Row1.X; set => Row1.X = value; }
		public float M22 { get => Row1.Y; set => Row1.Y = value; }
		public float M23 { get => Row1.Z; set => Row1.Z = value; }
		public float M24 { get => Row1.W; set => Row1.W = value; }
		public float M31 { get => Row2.X; set => Row2.X = value; }
		public float M32 { get => Row2.Y; set => Row2.Y = value; }
		public float M33 { get => Row2.Z; set => Row2.Z = value; }
		public float M34 { get => Row2.W; set => Row2.W = value; }
		public float M41 { get => Row3.X; set => Row3.X = value; }
		public float M42 { get => Row3.Y; set => Row3.Y = value; }
		public float M43 { get => Row3.Z; set => Row3.Z = value; }
		public float M44 { get => Row3.W; set => Row3.W = value; }

		public static Matrix4 CreateTranslation(float x, float y, float z)
		{
			Matrix4 result = Identity;
			result.Row3 = new Vector4(x, y, z, 1);
			return result;
		}

		public static Matrix4 Scale(float scale) => Scale(scale, scale, scale);

		public static Matrix4 Scale(Vector3 scale) => Scale(scale.X, scale.Y, scale.Z);

		public static Matrix4 Scale(float x, float y, float z)
		{
			return new Matrix4(x, 0, 0, 0, 0, y, 0, 0, 0, 0, z, 0, 0, 0, 0, 1);
		}

		/// <summary>The rotation the quaternion describes.</summary>
		public static Matrix4 Rotate(Quaternion q)
		{
			q.ToAxisAngle(out Vector3 axis, out float angle);
			return CreateFromAxisAngle(axis, angle);
		}

		public static Matrix4 CreateFromAxisAngle(Vector3 axis, float angle)
		{
			float cos = MathF.Cos(-angle);
			float sin = MathF.Sin(-angle);
			float t = 1.0f - cos;
			axis.Normalize();
			return new Matrix4(
				t * axis.X * axis.X + cos, t * axis.X * axis.Y - sin * axis.Z, t * axis.X * axis.Z + sin * axis.Y, 0,
				t * axis.X * axis.Y + sin * axis.Z, t * axis.Y * axis.Y + cos, t * axis.Y * axis.Z - sin * axis.X, 0,
				t * axis.X * axis.Z - sin * axis.Y, t * axis.Y * axis.Z + sin * axis.X, t * axis.Z * axis.Z + cos, 0,
				0, 0, 0, 1);
		}

		public static Matrix4 Transpose(Matrix4 mat)
		{
			return new Matrix4(
				mat.Row0.X, mat.Row1.X, mat.Row2.X, mat.Row3.X,
				mat.Row0.Y, mat.Row1.Y, mat.Row2.Y, mat.Row3.Y,
				mat.Row0.Z, mat.Row1.Z, mat.Row2.Z, mat.Row3.Z,
				mat.Row0.W, mat.Row1.W, mat.Row2.W, mat.Row3.W);
		}

		public static Matrix4 Mult(Matrix4 left, Matrix4 right)
		{
			return new Matrix4(
				Vector4.Transform(left.Row0, right),
				Vector4.Transform(left.Row1, right),
				Vector4.Transform(left.Row2, right),
				Vector4.Transform(left.Row3, right));
		}

		/// <summary>
		/// Inverts this matrix in place (Gauss-Jordan with partial pivoting). A singular matrix throws
		/// InvalidOperationException, as OpenTK does.
		/// </summary>
		public void Invert()
		{
			float[,] a =
			{
				{ Row0.X, Row0.Y, Row0.Z, Row0.W, 1, 0, 0, 0 },
				{ Row1.X, Row1.Y, Row1.Z, Row1.W, 0, 1, 0, 0 },
				{ Row2.X, Row2.Y, Row2.Z, Row2.W, 0, 0, 1, 0 },
				{ Row3.X, Row3.Y, Row3.Z, Row3.W, 0, 0, 0, 1 },
			};
			for (int col = 0; col < 4; col++)
			{
				int pivot = col;
				for (int row = col + 1; row < 4; row++)
				{
					if (MathF.Abs(a[row, col]) > MathF.Abs(a[pivot, col]))
						pivot = row;
				}
				if (a[pivot, col] == 0)
					throw new InvalidOperationException("Matrix is singular and cannot be inverted.");
				for (int k = 0; k < 8; k++)
				{
					(a[col, k], a[pivot, k]) = (a[pivot, k], a[col, k]);
				}
				float div = a[col, col];
				for (int k = 0; k < 8; k++)
				{
					a[col, k] /= div;
				}
				for (int row = 0; row < 4; row++)
				{
					if (row == col)
						continue;
					float factor = a[row, col];
					for (int k = 0; k < 8; k++)
					{
						a[row, k] -= factor * a[col, k];
					}
				}
			}
			Row0 = new Vector4(a[0, 4], a[0, 5], a[0, 6], a[0, 7]);
			Row1 = new Vector4(a[1, 4], a[1, 5], a[1, 6], a[1, 7]);
			Row2 = new Vector4(a[2, 4], a[2, 5], a[2, 6], a[2, 7]);
			Row3 = new Vector4(a[3, 4], a[3, 5], a[3, 6], a[3, 7]);
		}

		public static Matrix4 operator *(Matrix4 left, Matrix4 right) => Mult(left, right);
		public static bool operator ==(Matrix4 left, Matrix4 right) => left.Equals(right);
		public static bool operator !=(Matrix4 left, Matrix4 right) => !left.Equals(right);

		public bool Equals(Matrix4 other) => Row0 == other.Row0 && Row1 == other.Row1 && Row2 == other.Row2 && Row3 == other.Row3;
		public override bool Equals(object obj) => obj is Matrix4 m && Equals(m);
		public override int GetHashCode() => HashCode.Combine(Row0, Row1, Row2, Row3);
		public override string ToString() => $"{Row0}\n{Row1}\n{Row2}\n{Row3}";
	}
}
