/*
 * Models GIS geometry as a layer of numbered groups and maps it to and from XML; each group holds
 * attributes, polygons, lines and points. A layer is read by turning each child element of its
 * root into a group and by reading the integer Version attribute. A group writes one child element
 * per collection and reads each back by name. Attribute records round-trip their name, value and
 * enum type, while polygon and line elements are produced and consumed by the geometry library's
 * own XML methods.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Globalization;
using System.Collections.Generic;
using RalsaRo.Geometry2D;

namespace Calbedex.GIS.Models
{
    public class GisGeometryLayer
    {
        public List<GisGeometryGroup> Groups;
        public int Version;

        public GisGeometryLayer(List<GisGeometryGroup> groups, int version)
        {
            Groups = groups;
            Version = version;
        }

        /// <summary>
        /// Reads only the Version attribute, parsed with the invariant culture as in FromXML, so a
        /// version can be checked without parsing any groups; a missing attribute throws
        /// NullReferenceException.
        /// </summary>
        public static int GetVersionFromXML(XElement xml)
        {
            return int.Parse(xml.Attribute("Version").Value, NumberFormatInfo.InvariantInfo);
        }

        public static GisGeometryLayer FromXML(XElement xml)
        {
			// Every child element is taken as a group whatever its name, and the list keeps
			// document order.
			var groups = xml.Elements().Select(GisGeometryGroup.FromXML).ToList();
			var version = int.Parse(xml.Attribute("Version").Value, NumberFormatInfo.InvariantInfo);
            return new GisGeometryLayer(groups, version);
        }
    }

    public class GisGeometryGroup
    {
        public List<GisAttribute> Attributes;
        public List<GeneralizedPolygon2D> Polygons;
        public List<Line2D> Lines;
        public List<Double2> Points;
        public int GroupID;
        
        public GisGeometryGroup(
            List<GisAttribute> attributes,
            List<GeneralizedPolygon2D> polygons, 
            List<Double2> points, 
            List<Line2D> lines, 
            int groupID)
        {
            // Null collections become empty lists, so ToXML and callers can enumerate them without
            // null checks.
            Attributes = attributes ?? new List<GisAttribute>();
            Polygons = polygons ?? new List<GeneralizedPolygon2D>();
            Lines = lines ?? new List<Line2D>();
            Points = points ?? new List<Double2>();
            GroupID = groupID;
        }

        public XElement ToXML()
        {
            var groupElement = new XElement("Group");
            var polygonsElement = new XElement("Polygons");
            var pointsElement = new XElement("Points");
            var linesElement = new XElement("Lines");
            var attributesElement = new XElement("Attributes");

            foreach (var attribute in this.Attributes)
            {
                attributesElement.Add(attribute.ToXML());
            }

            foreach (var polygon in this.Polygons)
            {
                polygonsElement.Add(polygon.ToXML());
            }

            foreach (var line in this.Lines)
            {
                linesElement.Add(line.ToXML());
            }

            // Points are written inline as P elements; LINQ to XML formats doubles through
            // XmlConvert, which is culture-invariant and matches the invariant parse in FromXML.
            foreach (var point in this.Points)
            {
                var pointElement = new XElement("P");
                pointElement.SetAttributeValue("x", point.X);
                pointElement.SetAttributeValue("y", point.Y);
                pointsElement.Add(pointElement);
            }

            // Children are appended as Polygons, Attributes, Points, Lines, but FromXML looks each
            // up by name, so reading does not depend on this order.
            groupElement.SetAttributeValue("G", GroupID);
            groupElement.Add(polygonsElement);
            groupElement.Add(attributesElement);
            groupElement.Add(pointsElement);
            groupElement.Add(linesElement);
            return groupElement;
        }

        public static GisGeometryGroup FromXML(XElement attr)
        {
            // All four elements and the G attribute must be present; Element returns null for a
            // missing one, and the Elements call on it then throws.
            var polygonsElement = attr.Element("Polygons");
            var pointsElement = attr.Element("Points");
            var linesElement = attr.Element("Lines");
            var attributesElement = attr.Element("Attributes");

            var polygons = polygonsElement.Elements().Select(GeneralizedPolygon2D.CreateFromXML).ToList();
            var lines = linesElement.Elements().Select(Line2D.FromXML).ToList();
            var points = pointsElement.Elements().Select(pointElement => new Double2
            {
                X = double.Parse(pointElement.Attribute("x").Value, NumberFormatInfo.InvariantInfo),
                Y = double.Parse(pointElement.Attribute("y").Value, NumberFormatInfo.InvariantInfo),
            }).ToList();
			var attributes = attributesElement.Elements().Select(GisAttribute.FromXML).ToList();
			var id = int.Parse(attr.Attribute("G").Value, NumberFormatInfo.InvariantInfo);
			return new GisGeometryGroup(attributes, polygons, points, lines, id);
        }
    }

    public class GisAttribute
    {
        public string Name;
        public string Value;
        public GisAttributeType Type;

        public GisAttribute(string name, string value, GisAttributeType type)
        {
            Name = name;
            Value = value;
            Type = type;
        }

        public XElement ToXML()
        {
            var attributeElement = new XElement("A");
            // SetAttributeValue removes an attribute when given null, so a null Name or Value
            // leaves N or V out, and FromXML then throws when reading it.
            attributeElement.SetAttributeValue("N", Name);
            attributeElement.SetAttributeValue("V", Value);
            // The enum is stored as its member name, for example "URL", which FromXML turns back
            // with Enum.Parse.
            attributeElement.SetAttributeValue("T", Type);
            return attributeElement;
        }

        public static GisAttribute FromXML(XElement attr)
        {
			string name = attr.Attribute("N").Value;
			string value = attr.Attribute("V").Value;
			// Enum.Parse here is case-sensitive and also accepts a numeric string, so "2" gives
			// URL.
			var type = (GisAttributeType)Enum.Parse(typeof(GisAttributeType), attr.Attribute("T").Value);
			return new GisAttribute(name, value, type);
        }
    }

    public enum GisAttributeType
    {
        String,
        Number,
        URL,
        Date
    }

    public enum GisDataType
    {
        /// <summary>
        /// Explicit numbers fix each format's integer value regardless of member order.
        /// </summary>
        Undefined = 0,
        GML = 1,
        LandXML = 2,
        KML = 3,
        Shapefile = 4,
    }
}
