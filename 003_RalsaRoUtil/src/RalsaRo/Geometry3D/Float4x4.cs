namespace RalsaRo.Geometry3D
{
	/// <summary>
	/// A 4x4 matrix in single precision with the conventions of Double4x4 (row vectors,
	/// translation in M41..M43), as shaders take it.
	/// </summary>
	public struct Float4x4
	{
		public float M11, M12, M13, M14;
		public float M21, M22, M23, M24;
		public float M31, M32, M33, M34;
		public float M41, M42, M43, M44;

		public Float4x4(Double4x4 m)
		{
			M11 = (float)m.M11; M12 = (float)m.M12; M13 = (float)m.M13; M14 = (float)m.M14;
			M21 = (float)m.M21; M22 = (float)m.M22; M23 = (float)m.M23; M24 = (float)m.M24;
			M31 = (float)m.M31; M32 = (float)m.M32; M33 = (float)m.M33; M34 = (float)m.M34;
			M41 = (float)m.M41; M42 = (float)m.M42; M43 = (float)m.M43; M44 = (float)m.M44;
		}

		public Double4x4 ToDouble4x4()
		{
			return new Double4x4(M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44);
		}

		public static Float4x4 Invert(Float4x4 m)
		{
			return new Float4x4(Double4x4.Invert(m.ToDouble4x4()));
		}

		/// <summary>
		/// The point (v, 1) transformed and divided by its W.
		/// </summary>
		public Float3 TransformCoordinate(Float3 v)
		{
			var r = ToDouble4x4().TransformCoordinate(v.ToDouble3());
			return new Float3((float)r.X, (float)r.Y, (float)r.Z);
		}

		public OpenTK.Matrix4 ToMatrix()
		{
			return new OpenTK.Matrix4(M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44);
		}

		public float[] ToArray()
		{
			return new[] { M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44 };
		}
	}
}
