/*
 * A 3D box whose corners may be given in any order, since the constructor sorts them per axis;
 * Contains includes the faces.
 */
namespace RalsaRo.Geometry3D
{
	/// <summary>
	/// An axis-aligned bounding box in 3D.
	/// </summary>
	public class AABB
	{
		public Double3 Min;
		public Double3 Max;

		public AABB(Double3 min, Double3 max)
		{
			Min = Double3.Min(min, max);
			Max = Double3.Max(min, max);
		}

		public Double3 Size => Max - Min;

		public Double3 Center => (Min + Max) * 0.5;

		public bool Contains(Double3 p) => p.X >= Min.X && p.X <= Max.X && p.Y >= Min.Y && p.Y <= Max.Y && p.Z >= Min.Z && p.Z <= Max.Z;
	}
}
