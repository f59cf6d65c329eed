using RalsaRo.Geometry2D;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace RalsaRo.Util
{
	public class GenericMapTileProviderData
	{
		public List<MapLayerData> MapLayerData;
		public List<TileMatrixSetData> TileMatrixSetData;
	}

	public class MapLayerData
	{
		public string LayerName, LayerIdentifier, ResourceURL, FileFormat;
		public List<string> LinkedTileMatrixSets;
	}

	public class TileMatrixSetData
	{
		public string Identifier, CoordinateSystem, Mapping;
		public ProjectionType ProjectionType;
		public List<TileMatrixData> TileMatrices;
	}

	public class TileMatrixData
	{
		public string Identifier;
		public double ScaleDenominator,
			TopLeftCornerX, TopLeftCornerY;
		public int TileWidth, TileHeight,
			MatrixWidth, MatrixHeight;
	}


	/// <summary>
	/// Parses a WMTS-style capabilities document into layers and tile matrix sets.
	/// </summary>
	public class GenericMapTileProviderUtilities
	{
		/// <summary>
		/// Static and overwritten on each call, so concurrent calls with different documents can
		/// interfere.
		/// </summary>
		public static XNamespace RootNameSpace = "";

		/// <summary>
		/// Read the information needed to use a  GenericMapTiles loacted at the url provided.
		/// </summary>
		/// <param name="url">The url that points to the XML data containing the information.</param>
		/// <returns>The data asked for, if it can be found and read.</returns>
		public static GenericMapTileProviderData GetProviderData(string url)
		{
			GenericMapTileProviderData providerData = new GenericMapTileProviderData();
			try
			{
				// Downloads the XML data.
				XDocument doc;
				// DTDs are ignored so documents with a DOCTYPE still load without fetching it.
				var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, IgnoreWhitespace = true };
				using (var reader = XmlReader.Create(url, settings))
					doc = XDocument.Load(reader);
				// Finds the root element of the file.
				XElement root = doc.Root;

				// An empty document gives null, while any exception gives empty lists; callers
				// must handle both.
				if (root == null)
					return null;
				RootNameSpace = root.Name.Namespace;

				// Find the full namespace before each XElement (otherwise they can't be found even though they exist in the downloaded XML).
				XNamespace ns = root.Descendants().First().Name.Namespace;

				XElement content = root.Element(RootNameSpace + "Contents");
				providerData.MapLayerData = GetLayerData(content, root, ns);
				providerData.TileMatrixSetData = GetTileMatrixSetData(content, ns);

				return providerData;
			}
			catch (Exception)
			{
				return new GenericMapTileProviderData
				{
					MapLayerData = new List<MapLayerData>(),
					TileMatrixSetData = new List<TileMatrixSetData>()
				};
			}
		}

		private static List<MapLayerData> GetLayerData(XElement content, XElement root, XNamespace ns)
		{
			var layers = content.Elements(RootNameSpace + "Layer").ToList();
			var layerData = new List<MapLayerData>();
			foreach (var layer in layers)
			{
				var layerName = layer.Element(ns + "Title");
				var layerIdentifier = layer.Element(ns + "Identifier");
				string resourceURL = layer.Element(RootNameSpace + "ResourceURL")?.Attribute("template")?.Value;
				var dimension = layer.Element(RootNameSpace + "Dimension");
				string dimensionIdentifier = dimension?.Element(ns + "Identifier")?.Value;
				string dimensionDefault = dimension?.Element(RootNameSpace + "Default")?.Value;
				// Substitutes the dimension placeholder with its default value, e.g. "{Time}"
				// becomes the default time.
				if (dimension != null && resourceURL != null)
					resourceURL = resourceURL.Replace("{" + dimensionIdentifier + "}", dimensionDefault);
				// Some services appends the style identifier before the identifier, others appends it within the identifier.
				string styleIdentifier = layer.Element(RootNameSpace + "Style")?.Element(ns + "Identifier")?.Value;
				// Both "{Style}" and "{style}" spellings are replaced; a missing style identifier
				// removes the placeholder.
				if (resourceURL != null)
				{
					resourceURL = resourceURL.Replace("{Style}", styleIdentifier);
					resourceURL = resourceURL.Replace("{style}", styleIdentifier);
				}
				else // If resourceURL was null we have to find it differently
				{
					// Find all ows:Operation XElements that's conatining more XElements.
					var operations = root.Descendants(ns + "Operation").ToList();
					// Without a template or Operation elements the whole layer list result becomes
					// null, not just this layer.
					if (!operations.Any())
						return null;
					// Then find an xlink:href XElements that uses GetTile with an http request inside of it.
					resourceURL = operations.First(x => x.FirstAttribute.Value == "GetTile").Descendants(ns + "Get").First().FirstAttribute.Value
						+ "&style=" + (styleIdentifier??"default"); // No specific style (null) has to be handled for some.
				}
				string fileFormat = layer.Element(RootNameSpace + "Format")?.Value;

				List<string> linkedTileMatrixSets = layer.Elements(RootNameSpace + "TileMatrixSetLink")
					.Select(tileMatrixSetLink => tileMatrixSetLink.Element(RootNameSpace + "TileMatrixSet")?.Value).ToList();

				var layerArg = new MapLayerData
				{
					LayerName = layerName?.Value,
					LayerIdentifier = layerIdentifier?.Value,
					ResourceURL = resourceURL,
					FileFormat = fileFormat,
					LinkedTileMatrixSets = linkedTileMatrixSets
				};
				layerData.Add(layerArg);
			}
			return layerData;
		}

		private static List<TileMatrixSetData> GetTileMatrixSetData(XElement element, XNamespace ns)
		{
			List<XElement> tileMatrixSets = element.Elements(RootNameSpace + "TileMatrixSet").ToList();
			var setData = new List<TileMatrixSetData>();
			foreach (var current in tileMatrixSets)
			{
				string identifier = current.Element(ns + "Identifier")?.Value;
				// Keeps only the text after the last ":", so "urn:ogc:def:crs:EPSG::3857" gives
				// "3857".
				string crs = current.Element(ns + "SupportedCRS")?.Value.Split(':').Last();
				string mapping = "Not yet implemented";

				var tileMatrices = new List<TileMatrixData>();
				foreach (var tileMatrix in current.Elements(RootNameSpace + "TileMatrix"))
				{
					// Despite its name this holds the matrix Identifier, stored as Identifier
					// below.
					string scaleDenominator = tileMatrix.Element(ns + "Identifier")?.Value;

					// Unparseable or missing sizes stay 0 instead of failing.
					int.TryParse(tileMatrix.Element(RootNameSpace + "TileWidth")?.Value, out var tileWidth);
					int.TryParse(tileMatrix.Element(RootNameSpace + "TileHeight")?.Value, out var tileHeight);
					int.TryParse(tileMatrix.Element(RootNameSpace + "MatrixWidth")?.Value, out var matrixWidth);
					int.TryParse(tileMatrix.Element(RootNameSpace + "MatrixHeight")?.Value, out var matrixHeight);
					// Unlike the sizes, a missing or malformed scale throws and drops the whole
					// result to empty lists.
					var scaleDenominatorInt = double.Parse(tileMatrix.Element(RootNameSpace + "ScaleDenominator")?.Value, Globals.nfi);
					var topLeftCorner = CornerStringToDouble2(tileMatrix.Element(RootNameSpace + "TopLeftCorner"));

					var tileMatrixArg = new TileMatrixData
					{
						Identifier = scaleDenominator,
						ScaleDenominator = scaleDenominatorInt,
						TileHeight = tileHeight,
						TileWidth = tileWidth,
						TopLeftCornerX = topLeftCorner.X,
						TopLeftCornerY = topLeftCorner.Y,
						MatrixWidth = matrixWidth,
						MatrixHeight = matrixHeight
					};
					tileMatrices.Add(tileMatrixArg);
				}

				var setDataArg = new TileMatrixSetData
				{
					Identifier = identifier,
					CoordinateSystem = "EPSG:" + ((crs == "900913") ? "3857" : crs),
					Mapping = mapping,
					TileMatrices = tileMatrices
				};
				setData.Add(setDataArg);
			}
			return setData;
		}

		private static Double2 CornerStringToDouble2(XElement corner)
		{
			// TopLeftCorner is "x y" separated by one space; extra spaces make parsing throw.
			var coords = Array.ConvertAll(corner.Value.Split(' '), i => double.Parse(i, Globals.nfi));
			return new Double2(coords[0], coords[1]);
		}
	}
}
