// Stands in for DotSpatial.Projections' Reproject: transforms points in place from one coordinate system to
// another through ProjNET. Geographic coordinates are longitude, latitude in degrees.
using System;
using System.Collections.Concurrent;
using ProjNet.CoordinateSystems.Transformations;

namespace DotSpatial.Projections
{
    public static class Reproject
    {
        private static readonly CoordinateTransformationFactory s_factory = new CoordinateTransformationFactory();
        private static readonly ConcurrentDictionary<(string, string), ICoordinateTransformation> s_transformations =
            new ConcurrentDictionary<(string, string), ICoordinateTransformation>();

        /// <summary>
        /// xy holds x0, y0, x1, y1, ...; numPoints points from startIndex are transformed in place.
        /// z (may be null) is left as it is.
        /// </summary>
        public static void ReprojectPoints(double[] xy, double[] z, ProjectionInfo source, ProjectionInfo dest, int startIndex, int numPoints)
        {
            if (xy == null)
                throw new ArgumentNullException(nameof(xy));
            if (source == null || dest == null)
                throw new ArgumentNullException(source == null ? nameof(source) : nameof(dest));
            if (source.Proj4String == dest.Proj4String)
                return;

            var transformation = s_transformations.GetOrAdd((source.Proj4String, dest.Proj4String),
                _ => s_factory.CreateFromCoordinateSystems(source.CoordinateSystem, dest.CoordinateSystem));
            var transform = transformation.MathTransform;
            for (int i = startIndex; i < startIndex + numPoints; i++)
            {
                double x = xy[2 * i], y = xy[2 * i + 1];
                transform.Transform(ref x, ref y);
                xy[2 * i] = x;
                xy[2 * i + 1] = y;
            }
        }
    }
}
