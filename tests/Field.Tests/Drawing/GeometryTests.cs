/*
 * Tests three geometry helpers on hand-built input. The first is the view frustum's box test for a
 * camera at the origin looking down -Z. The second is grid cell naming from a four-line grid. The
 * third is snapping a measure point to points read from a gzip-compressed snap XML.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml;
using BimServer.Shared;
using Common.BimEngine;
using Common.Utilities.Snapping;
using RalsaRo.Geometry2D;
using RalsaRo.Geometry3D;
using TileEngine.TileProvider;
using Xunit;

namespace Field.Tests.Drawing
{
    public class GeometryTests
    {
        [Theory]
        // In front of the camera, well inside the field of view.
        [InlineData(-1, -1, -11, 1, 1, -9, ViewFrustum.IntersectStatus.INSIDE)]
        // Behind the camera.
        [InlineData(-1, -1, 9, 1, 1, 11, ViewFrustum.IntersectStatus.OUTSIDE)]
        // Reaching out of the side of the view.
        [InlineData(-1, -1, -11, 50, 1, -9, ViewFrustum.IntersectStatus.INTERSECT)]
        public void TheFrustumSortsBoxesByWhatTheCameraSees(double x0, double y0, double z0, double x1, double y1, double z1, ViewFrustum.IntersectStatus expected)
        {
            var frustum = new ViewFrustum();
            // A field of view of π/2 opens 45 degrees each way. At a depth of about 10 the view is
            // therefore about 10 wide on each side, so a box reaching x=50 crosses a side plane.
            frustum.SetFrustum(Viewing.ProjectionFOV(System.Math.PI / 2, 1, 0.1, 100));
            // With the camera at the origin looking toward -Z and Y up, a box at negative z is in
            // front of it and one at positive z is behind it.
            frustum.SetView(Double3.Zero, new Double3(0, 0, -1), new Double3(0, 1, 0));

            Assert.Equal(expected, frustum.BBoxIntersecting(new AABB(new Double3(x0, y0, z0), new Double3(x1, y1, z1))));
        }

        [Theory]
        [InlineData(5, 5, "A-B/1-2")]
        // Beyond the last column line only that line names the column.
        [InlineData(25, 5, "B/1-2")]
        public void APointIsNamedByTheGridLinesAroundIt(double x, double y, string expected)
        {
            var doc = new XmlDocument();
            // Columns A and B are at x=0 and x=10, and rows 1 and 2 at y=0 and y=10. Point (5,5)
            // lies between both pairs.
            doc.LoadXml("<GridLines>" +
                "<Line Name=\"A\" X1=\"0\" Y1=\"-10\" X2=\"0\" Y2=\"30\"/>" +
                "<Line Name=\"B\" X1=\"10\" Y1=\"-10\" X2=\"10\" Y2=\"30\"/>" +
                "<Line Name=\"1\" X1=\"-10\" Y1=\"0\" X2=\"30\" Y2=\"0\"/>" +
                "<Line Name=\"2\" X1=\"-10\" Y1=\"10\" X2=\"30\" Y2=\"10\"/>" +
                "</GridLines>");

            var grid = DrawingGridCell.GetGridFromXml(doc);

            Assert.Equal(expected, DrawingGridCell.TryGetCellNameFromPoint(grid, new Double2(x, y)));
        }

        [Fact]
        public void AMeasurePointSnapsToTheNearestPointWithinTheScreenRadius()
        {
            var xml = Encoding.UTF8.GetBytes("<Snap><Point X=\"10\" Y=\"10\"/><Point X=\"40\" Y=\"10\"/></Snap>");
            var compressed = new MemoryStream();
            // leaveOpen keeps the memory stream usable after the gzip stream is disposed, which
            // flushes the compressed data into it.
            using (var gzip = new GZipStream(compressed, CompressionLevel.Fastest, true))
            {
                gzip.Write(xml, 0, xml.Length);
            }
            // Rewinds the stream so the lookup reads from the start.
            compressed.Position = 0;

            var snap = SnapLookup.GetSnapLookup(compressed);
            // A 1000 x 1000 image: at level 2, one screen pixel covers one image pixel, so the
            // radius is 20 image pixels.
            var provider = new ZoomifyTileProvider("https://tiles.test", 1000, 1000, 256);
            snap.UpdateSnapMapRadius(provider, provider.MaxZoomLevel);

            // (15,12) is about 5.4 from (10,10), which is within the radius of 20.
            Assert.Equal(new Double2(10, 10), snap.GetSnappingPoint(new Double2(15, 12), new List<Double2>()));
            // (25,40) is about 33.5 from both snap points, beyond 20, so there is no snap.
            Assert.Null(snap.GetSnappingPoint(new Double2(25, 40), new List<Double2>()));
            // Earlier measure points are candidates too.
            Assert.Equal(new Double2(26, 40), snap.GetSnappingPoint(new Double2(25, 40), new List<Double2> { new Double2(26, 40) }));
        }
    }
}
