using System.Linq;
using System.Xml.Linq;
using RalsaRo.Geometry2D;
using TileEngine.Core;
using TileEngine.TileProvider;
using Xunit;

namespace Field.Tests.Drawing
{
    public class TileProviderTests
    {
        // A 1000 x 500 image in 256-pixel tiles: levels 0..2, 4 x 2 tiles at the deepest level.
        static ZoomifyTileProvider Provider() => ZoomifyTileProvider.CreateFromProperties("https://tiles.test/drawing",
            new XElement("MapProperties"),
            XElement.Parse("<IMAGE_PROPERTIES WIDTH=\"1000\" HEIGHT=\"500\" NUMTILES=\"11\" NUMIMAGES=\"1\" VERSION=\"1.8\" TILESIZE=\"256\" />"));

        [Fact]
        public void ThePyramidEndsAtTheLevelThatShowsTheImageAtFullSize()
        {
            var provider = Provider();

            Assert.Equal(2, provider.MaxZoomLevel);
            Assert.Equal(new Int2(4, 2), provider.TileCount(2));
            Assert.Equal(new Int2(1, 1), provider.TileCount(0));
        }

        [Theory]
        // The whole image at the deepest level needs all eight tiles.
        [InlineData(0, 0, 1000, 500, 2.0, 8)]
        // A fractional zoom is rounded up to the next level.
        [InlineData(0, 0, 1000, 500, 1.2, 8)]
        // At level 0 one tile covers everything.
        [InlineData(0, 0, 1000, 500, 0.0, 1)]
        // A view inside the second and third columns of the top row.
        [InlineData(300, 10, 700, 200, 2.0, 2)]
        // A view past the image's edge asks only for tiles that exist.
        [InlineData(900, 400, 5000, 5000, 2.0, 1)]
        public void TheViewAsksForTheTilesItCovers(double minX, double minY, double maxX, double maxY, double zoom, int expected)
        {
            var tiles = Provider().GetTilesForView(new Double2(minX, minY), new Double2(maxX, maxY), zoom);

            Assert.Equal(expected, tiles.Count);
            Assert.All(tiles, t => Assert.InRange(t.X, 0, 3));
            Assert.All(tiles, t => Assert.InRange(t.Y, 0, 1));
        }

        [Fact]
        public void TileUrlsCountTilesFromTheTopLevelIntoGroupsOf256()
        {
            var provider = Provider();

            Assert.Equal("https://tiles.test/drawing/TileGroup0/2-1-0.jpg", provider.GetTileUrl(1, 0, 2));
            Assert.Equal(0, provider.GetTileGroup(3, 1, 2));
        }

        [Fact]
        public void ATileRenderMapsBetweenMapAndCanvasAroundItsCentre()
        {
            var provider = Provider();
            var render = new TileRender(provider) { Center = new Double2(500, 250), ZoomLevel = 1, Width = 400, Height = 200 };

            // At level 1 one canvas pixel covers two image pixels.
            Assert.Equal(new Double2(200, 100), render.MapToCanvasSpace(new Double2(500, 250)));
            Assert.Equal(new Double2(300, 100), render.MapToCanvasSpace(new Double2(700, 250)));
            Assert.Equal(new Double2(700, 250), render.CanvasToMapSpace(new Double2(300, 100)));
            // The view spans image x 100..900 and y 50..450; level 1 has one row of two tiles.
            Assert.Equal(new[] { (0, 0), (1, 0) }, render.GetVisibleTiles().Select(t => (t.X, t.Y)));
        }
    }
}
