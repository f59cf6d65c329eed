using RalsaRo.Geometry3D;

namespace RalsaRo.Extensions
{
	/// <summary>
	/// A plane in double precision: the points p with Dot(Normal, p) + D = 0; a positive
	/// distance lies on the side the normal points to.
	/// </summary>
	public struct PlaneD
	{
		public Double3 Normal;
		public double D;

		public PlaneD(Double3 normal, double d)
		{
			Normal = normal;
			D = d;
		}

		public double Distance(Double3 p)
		{
			return Double3.Dot(Normal, p) + D;
		}
	}
}
