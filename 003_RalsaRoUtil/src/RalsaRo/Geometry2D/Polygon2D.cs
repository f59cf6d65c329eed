using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace RalsaRo.Geometry2D
{
	/// <summary>
	/// A closed ring of points; the last point connects back to the first, so it is not repeated.
	/// </summary>
	public class Polygon2D
	{
		public List<Double2> Points;

		public Polygon2D()
		{
			Points = new List<Double2>();
		}

		public Polygon2D(IEnumerable<Double2> points)
		{
			Points = points.ToList();
		}

		/// <summary>
		/// Even-odd rule: a ray from the point crosses the ring an odd number of times when the
		/// point is inside. Points exactly on an edge may fall either way.
		/// </summary>
		public bool ContainsPoint(Double2 p)
		{
			bool inside = false;
			for (int i = 0, j = Points.Count - 1; i < Points.Count; j = i++)
			{
				var a = Points[i];
				var b = Points[j];
				if ((a.Y > p.Y) != (b.Y > p.Y) && p.X < (b.X - a.X) * (p.Y - a.Y) / (b.Y - a.Y) + a.X)
					inside = !inside;
			}
			return inside;
		}

		/// <summary>
		/// Shoelace area: positive for counter-clockwise rings, negative for clockwise ones.
		/// </summary>
		public double SignedArea()
		{
			double area = 0;
			for (int i = 0, j = Points.Count - 1; i < Points.Count; j = i++)
				area += Double2.Cross(Points[j], Points[i]);
			return area / 2;
		}

		/// <summary>
		/// Each point is a P element with invariant x and y attributes, as in GIS geometry groups.
		/// </summary>
		internal static XElement PointsToXML(string name, IEnumerable<Double2> points)
		{
			return new XElement(name, points.Select(p => new XElement("P", new XAttribute("x", p.X), new XAttribute("y", p.Y))));
		}

		internal static List<Double2> PointsFromXML(XElement element)
		{
			return element.Elements("P").Select(p => new Double2(
				double.Parse(p.Attribute("x").Value, NumberFormatInfo.InvariantInfo),
				double.Parse(p.Attribute("y").Value, NumberFormatInfo.InvariantInfo))).ToList();
		}
	}
}
