using System;

namespace RalsaRo.Geometry3D
{
	/// <summary>
	/// View and projection matrices for row vectors (see Double4x4), right-handed, with OpenGL's
	/// clip depth of -1..1.
	/// </summary>
	public static class Viewing
	{
		/// <summary>
		/// A camera at eye looking at target; up defaults to +Y.
		/// </summary>
		public static Double4x4 LookAt(Double3 eye, Double3 target, Double3? up = null)
		{
			var z = (eye - target).Normalize();
			var x = Double3.Cross(up ?? new Double3(0, 1, 0), z).Normalize();
			var y = Double3.Cross(z, x);
			return new Double4x4(
				x.X, y.X, z.X, 0,
				x.Y, y.Y, z.Y, 0,
				x.Z, y.Z, z.Z, 0,
				-Double3.Dot(x, eye), -Double3.Dot(y, eye), -Double3.Dot(z, eye), 1);
		}

		/// <summary>
		/// A perspective projection with a vertical field of view of fovY radians and the given
		/// width/height aspect.
		/// </summary>
		public static Double4x4 ProjectionFOV(double fovY, double aspect, double near, double far)
		{
			var yScale = 1.0 / Math.Tan(fovY * 0.5);
			var xScale = yScale / aspect;
			return new Double4x4(
				xScale, 0, 0, 0,
				0, yScale, 0, 0,
				0, 0, (far + near) / (near - far), -1,
				0, 0, 2 * near * far / (near - far), 0);
		}
	}
}
