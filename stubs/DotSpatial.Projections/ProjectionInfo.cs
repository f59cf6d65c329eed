// Stands in for DotSpatial.Projections' ProjectionInfo: one coordinate system, read from a proj4 string and
// held as a ProjNET coordinate system.
using System;
using ProjNet.CoordinateSystems;

namespace DotSpatial.Projections
{
    public class ProjectionInfo
    {
        private ProjectionInfo(string proj4, CoordinateSystem coordinateSystem)
        {
            Proj4String = proj4;
            CoordinateSystem = coordinateSystem;
        }

        public string Proj4String { get; }

        /// <summary>The ProjNET coordinate system the reprojection uses.</summary>
        public CoordinateSystem CoordinateSystem { get; }

        public bool IsLatLon => CoordinateSystem is GeographicCoordinateSystem;

        public string Name => CoordinateSystem.Name;

        public static ProjectionInfo FromProj4String(string proj4String)
        {
            if (string.IsNullOrWhiteSpace(proj4String))
                throw new ArgumentException("Empty proj4 string", nameof(proj4String));
            var parameters = Proj4Parser.Parse(proj4String);
            return new ProjectionInfo(proj4String.Trim(), Proj4Parser.CreateCoordinateSystem(parameters));
        }

        public string ToProj4String()
        {
            return Proj4String;
        }

        public override string ToString()
        {
            return Proj4String;
        }
    }
}
