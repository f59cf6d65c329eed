using RalsaRo.Geometry3D;

namespace RalsaRo.Extensions
{
	/// <summary>
	/// Hands geometry values to OpenTK, in single precision.
	/// </summary>
	public static class VectorExtensions
	{
		public static OpenTK.Vector3 ToVector3(this Double3 v)
		{
			return new OpenTK.Vector3((float)v.X, (float)v.Y, (float)v.Z);
		}
	}
}
