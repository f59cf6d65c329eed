/*
 * Stores an open polyline's points and converts them to and from a "Line" element of P children,
 * using Polygon2D's point helpers.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace RalsaRo.Geometry2D
{
	/// <summary>
	/// An open polyline through Points in order.
	/// </summary>
	public class Line2D
	{
		public List<Double2> Points;

		public Line2D(List<Double2> points)
		{
			// A null list becomes an empty one, so Points starts non-null.
			Points = points ?? new List<Double2>();
		}

		public XElement ToXML()
		{
			return Polygon2D.PointsToXML("Line", Points);
		}

		public static Line2D FromXML(XElement xml)
		{
			return new Line2D(Polygon2D.PointsFromXML(xml));
		}
	}
}
