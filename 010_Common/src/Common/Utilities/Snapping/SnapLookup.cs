using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using RalsaRo.Geometry2D;
using TileEngine.TileProvider;

namespace Common.Utilities.Snapping
{
    /// <summary>
    /// The points of a drawing a measurement can snap to (line ends and corners). The snap file
    /// is gzip-compressed XML with Point elements (X, Y in drawing space). A point snaps to the
    /// nearest snap point within a radius given in screen pixels.
    /// </summary>
    public class SnapLookup
    {
        public const double DefaultSnapPixelRadius = 20;

        readonly List<Double2> _points;
        double _pixelRadius = DefaultSnapPixelRadius;

        public SnapLookup(IEnumerable<Double2> points)
        {
            _points = points?.ToList() ?? new List<Double2>();
        }

        public IReadOnlyList<Double2> Points => _points;

        /// <summary>
        /// The snap radius in map units at the current zoom.
        /// </summary>
        public double SnapMapRadius { get; private set; }

        public static SnapLookup GetSnapLookup(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }
            using (var gzip = new GZipStream(stream, CompressionMode.Decompress, true))
            {
                var root = XElement.Load(gzip);
                return new SnapLookup(root.Descendants("Point").Select(p => new Double2(
                    double.Parse((string)p.Attribute("X"), CultureInfo.InvariantCulture),
                    double.Parse((string)p.Attribute("Y"), CultureInfo.InvariantCulture))));
            }
        }

        /// <summary>
        /// The radius in screen pixels; zoomed in by a magnifier of factor f, the same reach on
        /// the drawing takes f times as many pixels.
        /// </summary>
        public void SetSnapPixelRadius(double magnifierZoomFactor)
        {
            _pixelRadius = DefaultSnapPixelRadius * Math.Max(1, magnifierZoomFactor);
        }

        public void UpdateSnapMapRadius(TileProviderBase provider, double zoomLevel)
        {
            SnapMapRadius = provider == null ? 0 : _pixelRadius * provider.PixelSize(zoomLevel);
        }

        /// <summary>
        /// The snap point (or earlier measure point) nearest to point within the snap radius;
        /// null when there is none.
        /// </summary>
        public Double2? GetSnappingPoint(Double2 point, List<Double2> previousPoints)
        {
            Double2? best = null;
            double bestDistance = SnapMapRadius;
            foreach (var candidate in _points.Concat(previousPoints ?? new List<Double2>()))
            {
                var distance = Double2.Dist(point, candidate);
                if (distance <= bestDistance)
                {
                    bestDistance = distance;
                    best = candidate;
                }
            }
            return best;
        }
    }
}
