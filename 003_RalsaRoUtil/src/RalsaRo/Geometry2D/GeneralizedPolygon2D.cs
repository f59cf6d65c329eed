using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace RalsaRo.Geometry2D
{
	/// <summary>
	/// A polygon with holes: a point belongs to it when it lies inside OuterPolygon and outside
	/// every one of InnerPolygons.
	/// </summary>
	public class GeneralizedPolygon2D
	{
		public Polygon2D OuterPolygon;
		public List<Polygon2D> InnerPolygons;

		public GeneralizedPolygon2D(Polygon2D outerPolygon, List<Polygon2D> innerPolygons)
		{
			OuterPolygon = outerPolygon ?? new Polygon2D();
			InnerPolygons = innerPolygons ?? new List<Polygon2D>();
		}

		public bool ContainsPoint(Double2 p)
		{
			return OuterPolygon.ContainsPoint(p) && InnerPolygons.All(hole => !hole.ContainsPoint(p));
		}

		/// <summary>
		/// Written as a Polygon element holding one Outer element and one Inner element per hole.
		/// </summary>
		public XElement ToXML()
		{
			var element = new XElement("Polygon", Polygon2D.PointsToXML("Outer", OuterPolygon.Points));
			foreach (var hole in InnerPolygons)
				element.Add(Polygon2D.PointsToXML("Inner", hole.Points));
			return element;
		}

		public static GeneralizedPolygon2D CreateFromXML(XElement xml)
		{
			var outer = xml.Element("Outer");
			return new GeneralizedPolygon2D(
				new Polygon2D(outer != null ? Polygon2D.PointsFromXML(outer) : new List<Double2>()),
				xml.Elements("Inner").Select(inner => new Polygon2D(Polygon2D.PointsFromXML(inner))).ToList());
		}
	}
}
