/*
 * Checks the 2D overlay geometry: point hits on a closed L-shaped polygon and on an open stroked
 * line, the triangulation of that polygon, and hiding and removing bitmaps by the ID given when
 * each is added. Each test builds its own element, so the static outline is the only thing the
 * tests share.
 */
using System.Collections.Generic;
using Common.Overlay;
using RalsaRo.Geometry2D;
using TileEngine.TileProvider;
using Xunit;

namespace Field.Tests.Drawing
{
    public class OverlayTests
    {
        /// <summary>
        /// An L of area 7: a 4 × 4 square less the 3 × 3 notch above and to the right of (1, 1),
        /// with its six corners running counter-clockwise.
        /// </summary>
        static readonly List<Double2> LShape = new List<Double2>
        {
            new Double2(0, 0), new Double2(4, 0), new Double2(4, 1), new Double2(1, 1), new Double2(1, 4), new Double2(0, 4)
        };

        [Theory]
        [InlineData(0.5, 3.5, true)]
        [InlineData(3.5, 0.5, true)]
        // The notch of the L is outside.
        [InlineData(3, 3, false)]
        [InlineData(-1, 0.5, false)]
        public void AFilledOutlineIsHitInsideOnly(double x, double y, bool expected)
        {
            var polygon = new PolygonOverlayElement(null, LShape, true, 0xFF00FF00);

            Assert.Equal(expected, polygon.ContainsPoint(new Double2(x, y)));
        }

        [Fact]
        public void AnOutlineIsTriangulatedToItsOwnArea()
        {
            var triangles = MeshUtilities.TriangulatePolygon(LShape);

            double area = 0;
            // The result is a flat list with three points per triangle, and half the absolute
            // cross product of two edges is each triangle's area whatever its winding.
            for (int i = 0; i < triangles.Count; i += 3)
            {
                area += System.Math.Abs(Double2.Cross(triangles[i + 1] - triangles[i], triangles[i + 2] - triangles[i])) / 2;
            }
            // A simple polygon of n corners splits into n − 2 triangles, 4 here, and their areas
            // must add back to 7 to nine decimal places.
            Assert.Equal(LShape.Count - 2, triangles.Count / 3);
            Assert.Equal(7, area, 9);
        }

        [Theory]
        // Within half the stroke width of the line.
        [InlineData(5, 0.4, true)]
        [InlineData(5, 2, false)]
        public void AStrokeIsHitWithinItsWidth(double x, double y, bool expected)
        {
            // With StrokeWidth 1 the segment from (0, 0) to (10, 0) is hit up to 0.5 away, so y =
            // 0.4 hits and y = 2 misses.
            var line = new PolygonOverlayElement(null, new List<Double2> { new Double2(0, 0), new Double2(10, 0) }, false, null, 0xFF0000FF) { StrokeWidth = 1 };

            Assert.Equal(expected, line.ContainsPoint(new Double2(x, y)));
        }

        [Fact]
        public void BitmapsAreHiddenShownAndRemovedByID()
        {
            var overlay = new BitmapOverlayElement(null);
            overlay.AddBitmap(new Double2(1, 1), null, new Double2(8, 8), 3);
            overlay.AddBitmap(new Double2(2, 2), null, new Double2(8, 8), 4);

            // The IDs 3 and 4 are AddBitmap's last argument, so hiding 3 touches only the first
            // entry and removing 3 leaves only the second.
            overlay.HideBitmap(3);
            Assert.False(overlay.Bitmaps[0].Visible);
            Assert.True(overlay.Bitmaps[1].Visible);

            overlay.RemoveBitmap(3);
            Assert.Single(overlay.Bitmaps);
        }
    }
}
