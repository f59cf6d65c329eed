/*
 * A 2D box that grows point by point. The default constructor starts it inverted, so the first
 * Update sets both corners to that point, and later points and boxes only widen it.
 */
using System;
using System.Collections.Generic;

namespace RalsaRo.Geometry2D
{
	/// <summary>
	/// An axis-aligned bounding box. A new box is empty (Min above Max) until a point is added.
	/// </summary>
	public class AABS
	{
		public Double2 Min;
		public Double2 Max;

		public AABS()
		{
			Min = new Double2(double.MaxValue, double.MaxValue);
			Max = new Double2(double.MinValue, double.MinValue);
		}

		public AABS(Double2 min, Double2 max)
		{
			Min = Double2.Min(min, max);
			Max = Double2.Max(min, max);
		}

		public bool IsEmpty => Min.X > Max.X || Min.Y > Max.Y;

		public Double2 Size => IsEmpty ? Double2.Zero : Max - Min;

		public Double2 Center => (Min + Max) * 0.5;

		public void Update(Double2 p)
		{
			Min = Double2.Min(Min, p);
			Max = Double2.Max(Max, p);
		}

		public void Update(IEnumerable<Double2> points)
		{
			foreach (var p in points)
				Update(p);
		}

		public void Update(AABS other)
		{
			// Empty boxes are skipped, since Update would otherwise take their inverted corners as
			// real points.
			if (other == null || other.IsEmpty)
			{
				return;
			}
			Update(other.Min);
			Update(other.Max);
		}

		/// <summary>
		/// An empty box contains no point, because its Min lies above its Max on at least one axis.
		/// </summary>
		public bool Contains(Double2 p) => p.X >= Min.X && p.X <= Max.X && p.Y >= Min.Y && p.Y <= Max.Y;

		public bool Intersects(AABS other) => !IsEmpty && other != null && !other.IsEmpty
			&& Min.X <= other.Max.X && other.Min.X <= Max.X && Min.Y <= other.Max.Y && other.Min.Y <= Max.Y;
	}
}
