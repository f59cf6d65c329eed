/*
 * Writes one geometry group through group XML wrapped in a versioned Layer element, reads it back,
 * and checks each part of the group: an attribute, a polygon with a hole, a point and a line. A
 * second test checks that point containment treats holes as outside.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Calbedex.GIS.Models;
using RalsaRo.Geometry2D;
using Xunit;

namespace Field.Tests.Util
{
	public class GisGeometryLayerTests
	{
		[Fact]
		public void GroupSurvivesToXmlAndFromXml()
		{
			var polygon = new GeneralizedPolygon2D(
				new Polygon2D(new[] { new Double2(0, 0), new Double2(10, 0), new Double2(10, 10), new Double2(0, 10) }),
				new List<Polygon2D> { new Polygon2D(new[] { new Double2(4, 4), new Double2(6, 4), new Double2(6, 6) }) });
			// The last argument, 7, is what comes back as GroupID.
			var group = new GisGeometryGroup(
				new List<GisAttribute> { new GisAttribute("Owner", "Kommune", GisAttributeType.String) },
				new List<GeneralizedPolygon2D> { polygon },
				new List<Double2> { new Double2(1.5, -2.25) },
				new List<Line2D> { new Line2D(new List<Double2> { new Double2(0, 0), new Double2(3, 4) }) },
				7);
			// The Layer element carries the version attribute, with the group XML as its only
			// child.
			var layer = new XElement("Layer", new XAttribute("Version", 3), group.ToXML());

			// Writing to text and parsing it again makes the round trip go through the string
			// form, not the in-memory tree.
			var read = GisGeometryLayer.FromXML(XElement.Parse(layer.ToString()));

			Assert.Equal(3, read.Version);
			var g = Assert.Single(read.Groups);
			Assert.Equal(7, g.GroupID);
			Assert.Equal(new Double2(1.5, -2.25), Assert.Single(g.Points));
			Assert.Equal(new Double2(3, 4), Assert.Single(g.Lines).Points[1]);
			Assert.Equal(4, g.Polygons[0].OuterPolygon.Points.Count);
			Assert.Equal(new Double2(6, 6), g.Polygons[0].InnerPolygons[0].Points[2]);
			Assert.Equal(GisAttributeType.String, g.Attributes[0].Type);
			Assert.Equal("Kommune", g.Attributes[0].Value);
		}

		[Fact]
		public void PolygonHolesAreOutside()
		{
			var polygon = new GeneralizedPolygon2D(
				new Polygon2D(new[] { new Double2(0, 0), new Double2(10, 0), new Double2(10, 10), new Double2(0, 10) }),
				new List<Polygon2D> { new Polygon2D(new[] { new Double2(4, 4), new Double2(6, 4), new Double2(6, 6), new Double2(4, 6) }) });

			Assert.True(polygon.ContainsPoint(new Double2(2, 2)));
			// (5, 5) lies in the hole, so it is outside; (11, 5) lies beyond the outer square.
			Assert.False(polygon.ContainsPoint(new Double2(5, 5)));
			Assert.False(polygon.ContainsPoint(new Double2(11, 5)));
		}
	}
}
