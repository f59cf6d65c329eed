/*
 * Writes a minimal WMTS capabilities document to a temporary file. It then checks what
 * GetProviderData builds from it: the layer title, a resource template with the style filled in,
 * and the linked matrix sets. It also checks the coordinate system code and each level's scale,
 * corner and tile size.
 */
using System.IO;
using RalsaRo.Util;
using Xunit;

namespace Field.Tests.Util
{
	public class MapTileProviderTests
	{
		/// <summary>
		/// One layer with one style, linked to one tile matrix set that holds a single level;
		/// elements sit in the WMTS and OWS namespaces.
		/// </summary>
		const string Capabilities = @"<?xml version=""1.0""?>
<Capabilities xmlns=""http://www.opengis.net/wmts/1.0"" xmlns:ows=""http://www.opengis.net/ows/1.1"">
  <ows:ServiceIdentification><ows:Title>Test</ows:Title></ows:ServiceIdentification>
  <Contents>
    <Layer>
      <ows:Title>Orto</ows:Title>
      <ows:Identifier>orto</ows:Identifier>
      <Style><ows:Identifier>default</ows:Identifier></Style>
      <Format>image/jpeg</Format>
      <TileMatrixSetLink><TileMatrixSet>google</TileMatrixSet></TileMatrixSetLink>
      <ResourceURL format=""image/jpeg"" resourceType=""tile"" template=""http://tiles.test/{Style}/{TileMatrix}/{TileRow}/{TileCol}.jpg""/>
    </Layer>
    <TileMatrixSet>
      <ows:Identifier>google</ows:Identifier>
      <ows:SupportedCRS>urn:ogc:def:crs:EPSG::900913</ows:SupportedCRS>
      <TileMatrix>
        <ows:Identifier>0</ows:Identifier>
        <ScaleDenominator>559082264.0287178</ScaleDenominator>
        <TopLeftCorner>-20037508.34 20037508.34</TopLeftCorner>
        <TileWidth>256</TileWidth><TileHeight>256</TileHeight>
        <MatrixWidth>1</MatrixWidth><MatrixHeight>1</MatrixHeight>
      </TileMatrix>
    </TileMatrixSet>
  </Contents>
</Capabilities>";

		[Fact]
		public void CapabilitiesGiveLayersAndTileMatrixSets()
		{
			// GetProviderData takes a file path, so the document goes to a temporary file that the
			// finally block deletes even when an assertion fails.
			var file = Path.GetTempFileName();
			File.WriteAllText(file, Capabilities);
			try
			{
				var data = GenericMapTileProviderUtilities.GetProviderData(file);

				var layer = Assert.Single(data.MapLayerData);
				Assert.Equal("Orto", layer.LayerName);
				// {Style} is replaced by the layer's only style identifier, default; the other
				// placeholders stay as they are.
				Assert.Equal("http://tiles.test/default/{TileMatrix}/{TileRow}/{TileCol}.jpg", layer.ResourceURL);
				Assert.Equal(new[] { "google" }, layer.LinkedTileMatrixSets);
				var set = Assert.Single(data.TileMatrixSetData);
				// The CRS URN with code 900913 is expected to come back as EPSG:3857.
				Assert.Equal("EPSG:3857", set.CoordinateSystem);
				var matrix = Assert.Single(set.TileMatrices);
				Assert.Equal(559082264.0287178, matrix.ScaleDenominator);
				Assert.Equal(-20037508.34, matrix.TopLeftCornerX);
				Assert.Equal(256, matrix.TileWidth);
			}
			finally
			{
				File.Delete(file);
			}
		}
	}
}
