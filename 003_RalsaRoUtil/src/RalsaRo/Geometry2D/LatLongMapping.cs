using System;
using System.Globalization;
using System.Xml.Linq;

namespace RalsaRo.Geometry2D
{
	/// <summary>
	/// How a site's world coordinates sit on the earth, as the server stores it (the GIS transform
	/// text of a building). Either a manual fit (GisOrigo, WorldOrigo, North) or an EPSG coordinate
	/// system with offset, scale and axis settings. The text is one element whose attributes carry
	/// the members by name, with the two origins as child elements:
	/// &lt;LatLongMapping ManualMapping="true" North="0.1"&gt;&lt;GisOrigo x="55.6" y="12.5"/&gt;&lt;WorldOrigo x="0" y="0"/&gt;&lt;/LatLongMapping&gt;
	/// </summary>
	public class LatLongMapping
	{
		public bool ManualMapping;
		/// <summary>
		/// False when the text was empty or could not be read; the mapping then places nothing.
		/// </summary>
		public bool Valid;
		/// <summary>
		/// Latitude in X and longitude in Y, in degrees.
		/// </summary>
		public Double2 GisOrigo;
		/// <summary>
		/// The world position (X, Z) that GisOrigo maps to.
		/// </summary>
		public Double2 WorldOrigo;
		/// <summary>
		/// Rotation of north against the world axes, in radians.
		/// </summary>
		public double North;

		public string CoordinateSystemID;
		/// <summary>
		/// The projection definition handed to the reprojection function.
		/// </summary>
		public string CoordinateSystemCode;
		public EPSGAxisOrder CoordinateSystemAxis;
		public double OffsetX;
		public double OffsetY;
		public double Scale = 1.0;
		public bool InvertedXY;

		public LatLongMapping()
		{
		}

		public LatLongMapping(string siteMappingXML, out bool manualMapping)
		{
			try
			{
				var root = XElement.Parse(siteMappingXML);
				ManualMapping = ReadBool(root, nameof(ManualMapping), false);
				North = ReadDouble(root, nameof(North), 0);
				GisOrigo = ReadPoint(root.Element(nameof(GisOrigo)));
				WorldOrigo = ReadPoint(root.Element(nameof(WorldOrigo)));
				CoordinateSystemID = root.Attribute(nameof(CoordinateSystemID))?.Value;
				CoordinateSystemCode = root.Attribute(nameof(CoordinateSystemCode))?.Value;
				var axis = root.Attribute(nameof(CoordinateSystemAxis))?.Value;
				CoordinateSystemAxis = string.IsNullOrEmpty(axis) ? EPSGAxisOrder.EastNorth : (EPSGAxisOrder)Enum.Parse(typeof(EPSGAxisOrder), axis);
				OffsetX = ReadDouble(root, nameof(OffsetX), 0);
				OffsetY = ReadDouble(root, nameof(OffsetY), 0);
				Scale = ReadDouble(root, nameof(Scale), 1.0);
				InvertedXY = ReadBool(root, nameof(InvertedXY), false);
				// A projected mapping needs its coordinate system; a manual one its origin.
				Valid = ManualMapping ? root.Element(nameof(GisOrigo)) != null : !string.IsNullOrEmpty(CoordinateSystemCode);
			}
			catch (Exception e) when (e is System.Xml.XmlException || e is FormatException || e is ArgumentException)
			{
				// Unreadable text: nothing to project with, so it counts as a manual mapping that
				// is not valid.
				ManualMapping = true;
				Valid = false;
			}
			manualMapping = ManualMapping;
		}

		public XElement ToXML()
		{
			var element = new XElement(nameof(LatLongMapping),
				new XAttribute(nameof(ManualMapping), ManualMapping),
				new XAttribute(nameof(North), North),
				new XAttribute(nameof(CoordinateSystemAxis), CoordinateSystemAxis),
				new XAttribute(nameof(OffsetX), OffsetX),
				new XAttribute(nameof(OffsetY), OffsetY),
				new XAttribute(nameof(Scale), Scale),
				new XAttribute(nameof(InvertedXY), InvertedXY),
				new XElement(nameof(GisOrigo), new XAttribute("x", GisOrigo.X), new XAttribute("y", GisOrigo.Y)),
				new XElement(nameof(WorldOrigo), new XAttribute("x", WorldOrigo.X), new XAttribute("y", WorldOrigo.Y)));
			if (CoordinateSystemID != null)
				element.SetAttributeValue(nameof(CoordinateSystemID), CoordinateSystemID);
			if (CoordinateSystemCode != null)
				element.SetAttributeValue(nameof(CoordinateSystemCode), CoordinateSystemCode);
			return element;
		}

		private static bool ReadBool(XElement root, string name, bool fallback)
		{
			var value = root.Attribute(name)?.Value;
			return string.IsNullOrEmpty(value) ? fallback : bool.Parse(value);
		}

		private static double ReadDouble(XElement root, string name, double fallback)
		{
			var value = root.Attribute(name)?.Value;
			return string.IsNullOrEmpty(value) ? fallback : double.Parse(value, NumberFormatInfo.InvariantInfo);
		}

		private static Double2 ReadPoint(XElement point)
		{
			if (point == null)
				return Double2.Zero;
			return new Double2(
				double.Parse(point.Attribute("x").Value, NumberFormatInfo.InvariantInfo),
				double.Parse(point.Attribute("y").Value, NumberFormatInfo.InvariantInfo));
		}
	}
}
