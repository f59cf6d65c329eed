// Stands in for OpenTK-1.0's Matrix3 (Xamarin.Android's OpenTK build): a 3x3 float matrix, entries named by row and column.
using System;

namespace OpenTK
{
	[Serializable]
	public struct Matrix3
	{
		public float R0C0, R0C1, R0C2;
		public float R1C0, R1C1, R1C2;
		public float R2C0, R2C1, R2C2;

		public Matrix3(float r0c0, float r0c1, float r0c2, float r1c0, float r1c1, float r1c2, float r2c0, float r2c1, float r2c2)
		{
			R0C0 = r0c0;
			R0C1 = r0c1;
			R0C2 = r0c2;
			R1C0 = r1c0;
			R1C1 = r1c1;
			R1C2 = r1c2;
			R2C0 = r2c0;
			R2C1 = r2c1;
			R2C2 = r2c2;
		}

		public static readonly Matrix3 Identity = new Matrix3(1, 0, 0, 0, 1, 0, 0, 0, 1);
	}
}
