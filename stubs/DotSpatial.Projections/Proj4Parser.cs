// Part of the DotSpatial.Projections stand-in: reads a proj4 definition (+proj, +datum/+ellps/+a/+b/+rf/+R,
// +towgs84, +lat_0/+lon_0/+lat_1/+lat_2/+lat_ts/+k, +x_0/+y_0, +zone/+south, +units/+to_meter, +pm) and builds
// the matching ProjNET coordinate system.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ProjNet.CoordinateSystems;

namespace DotSpatial.Projections
{
    internal static class Proj4Parser
    {
        private static readonly CoordinateSystemFactory s_factory = new CoordinateSystemFactory();

        // name: semi-major axis, inverse flattening
        private static readonly Dictionary<string, (double A, double Rf)> s_ellipsoids = new Dictionary<string, (double, double)>(StringComparer.OrdinalIgnoreCase)
        {
            { "WGS84", (6378137.0, 298.257223563) },
            { "GRS80", (6378137.0, 298.257222101) },
            { "WGS72", (6378135.0, 298.26) },
            { "GRS67", (6378160.0, 298.247167427) },
            { "intl", (6378388.0, 297.0) },
            { "bessel", (6377397.155, 299.1528128) },
            { "bess_nam", (6377483.865, 299.1528128) },
            { "clrk66", (6378206.4, 294.9786982) },
            { "clrk80", (6378249.145, 293.4663) },
            { "clrk80ign", (6378249.2, 293.4660212936269) },
            { "krass", (6378245.0, 298.3) },
            { "airy", (6377563.396, 299.3249646) },
            { "mod_airy", (6377340.189, 299.3249646) },
            { "helmert", (6378200.0, 298.3) },
            { "evrstSS", (6377298.556, 300.8017) },
            { "aust_SA", (6378160.0, 298.25) },
            { "hough", (6378270.0, 297.0) },
        };

        // datum: ellipsoid, towgs84
        private static readonly Dictionary<string, (string Ellipsoid, double[] ToWgs84)> s_datums = new Dictionary<string, (string, double[])>(StringComparer.OrdinalIgnoreCase)
        {
            { "WGS84", ("WGS84", new double[] { 0, 0, 0 }) },
            { "NAD83", ("GRS80", new double[] { 0, 0, 0 }) },
            { "ETRS89", ("GRS80", new double[] { 0, 0, 0 }) },
            { "GGRS87", ("GRS80", new double[] { -199.87, 74.79, 246.62 }) },
            { "NAD27", ("clrk66", new double[] { -8, 160, 176 }) },
            { "potsdam", ("bessel", new double[] { 598.1, 73.7, 418.2, 0.202, 0.045, -2.455, 6.7 }) },
            { "carthage", ("clrk80ign", new double[] { -263.0, 6.0, 431.0 }) },
            { "hermannskogel", ("bessel", new double[] { 577.326, 90.129, 463.919, 5.137, 1.474, 5.297, 2.4232 }) },
            { "ire65", ("mod_airy", new double[] { 482.530, -130.596, 564.557, -1.042, -0.214, -0.631, 8.15 }) },
            { "nzgd49", ("intl", new double[] { 59.47, -5.04, 187.44, 0.47, -0.1, 1.024, -4.5993 }) },
            { "OSGB36", ("airy", new double[] { 446.448, -125.157, 542.060, 0.1502, 0.2470, 0.8421, -20.4894 }) },
        };

        private static readonly Dictionary<string, double> s_primeMeridians = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase)
        {
            { "greenwich", 0 },
            { "paris", 2.33722917 },
            { "lisbon", -9.131906111 },
            { "bogota", -74.08091667 },
            { "madrid", -3.687938889 },
            { "rome", 12.45233333 },
            { "bern", 7.439583333 },
            { "jakarta", 106.8077194 },
            { "ferro", -17.66666667 },
            { "brussels", 4.367975 },
            { "stockholm", 18.05827778 },
            { "athens", 23.7163375 },
            { "oslo", 10.72291667 },
        };

        public static Dictionary<string, string> Parse(string proj4)
        {
            var parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var token in proj4.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var t = token.TrimStart('+');
                if (t.Length == 0)
                    continue;
                var eq = t.IndexOf('=');
                if (eq < 0)
                    parameters[t] = null;
                else
                    parameters[t.Substring(0, eq)] = t.Substring(eq + 1);
            }
            if (!parameters.ContainsKey("proj"))
                throw new ArgumentException("No +proj in '" + proj4 + "'");
            return parameters;
        }

        public static CoordinateSystem CreateCoordinateSystem(Dictionary<string, string> p)
        {
            var geographic = CreateGeographic(p);
            var proj = p["proj"];
            if (proj == "longlat" || proj == "latlong" || proj == "lonlat" || proj == "latlon")
                return geographic;

            var parameters = new List<ProjectionParameter>();
            string className;
            void Add(string name, double value) => parameters.Add(new ProjectionParameter(name, value));
            void Origin(double latitude, double longitude)
            {
                Add("latitude_of_origin", latitude);
                Add("central_meridian", longitude);
            }
            void Center(double latitude, double longitude)
            {
                Add("latitude_of_center", latitude);
                Add("longitude_of_center", longitude);
            }
            double x0 = Number(p, "x_0", 0), y0 = Number(p, "y_0", 0);
            double lat0 = Number(p, "lat_0", 0), lon0 = Number(p, "lon_0", 0);

            switch (proj)
            {
                case "utm":
                    if (!p.TryGetValue("zone", out var zone) || zone == null)
                        throw new ArgumentException("+proj=utm needs +zone");
                    className = "transverse_mercator";
                    Origin(0, int.Parse(zone, CultureInfo.InvariantCulture) * 6 - 183);
                    Add("scale_factor", 0.9996);
                    x0 = 500000;
                    y0 = p.ContainsKey("south") ? 10000000 : 0;
                    break;
                case "tmerc":
                case "etmerc":
                case "sterea":
                    className = proj == "sterea" ? "oblique_stereographic" : "transverse_mercator";
                    Origin(lat0, lon0);
                    Add("scale_factor", ScaleFactor(p));
                    break;
                case "merc":
                    className = p.ContainsKey("lat_ts") ? "mercator_2sp" : "mercator_1sp";
                    Origin(0, lon0);
                    if (p.ContainsKey("lat_ts"))
                        Add("standard_parallel_1", Number(p, "lat_ts", 0));
                    else
                        Add("scale_factor", ScaleFactor(p));
                    break;
                case "lcc":
                    className = "lambert_conformal_conic_2sp";
                    var lat1 = Number(p, "lat_1", lat0);
                    Origin(lat0, lon0);
                    Add("standard_parallel_1", lat1);
                    Add("standard_parallel_2", Number(p, "lat_2", lat1));
                    break;
                case "aea":
                    className = "albers";
                    Center(lat0, lon0);
                    Add("standard_parallel_1", Number(p, "lat_1", 0));
                    Add("standard_parallel_2", Number(p, "lat_2", 0));
                    break;
                case "cass":
                case "poly":
                    className = proj == "cass" ? "cassini_soldner" : "polyconic";
                    Origin(lat0, lon0);
                    break;
                case "krovak":
                    className = "krovak";
                    Center(lat0, lon0);
                    Add("azimuth", Number(p, "alpha", 30.28813972222222));
                    Add("pseudo_standard_parallel_1", 78.5);
                    Add("scale_factor", ScaleFactor(p));
                    break;
                case "omerc":
                    className = "hotine_oblique_mercator";
                    Center(lat0, Number(p, "lonc", lon0));
                    Add("azimuth", Number(p, "alpha", 0));
                    Add("rectified_grid_angle", Number(p, "gamma", Number(p, "alpha", 0)));
                    Add("scale_factor", ScaleFactor(p));
                    break;
                default:
                    // Any +proj not listed in this switch throws here. DotSpatial, a port of
                    // proj4, reads many more projections.
                    throw new NotSupportedException("The projection '+proj=" + proj + "' is not supported");
            }
            Add("false_easting", x0);
            Add("false_northing", y0);

            var projection = s_factory.CreateProjection(proj, className, parameters);
            return s_factory.CreateProjectedCoordinateSystem(proj, geographic, projection, LinearUnitOf(p),
                new AxisInfo("East", AxisOrientationEnum.East), new AxisInfo("North", AxisOrientationEnum.North));
        }

        private static GeographicCoordinateSystem CreateGeographic(Dictionary<string, string> p)
        {
            string ellipsoidName = "WGS84";
            double[] toWgs84 = null;
            if (p.TryGetValue("datum", out var datumName) && datumName != null)
            {
                if (!s_datums.TryGetValue(datumName, out var datum))
                    throw new NotSupportedException("The datum '" + datumName + "' is not supported");
                ellipsoidName = datum.Ellipsoid;
                toWgs84 = datum.ToWgs84;
            }
            if (p.TryGetValue("ellps", out var ellps) && ellps != null)
                ellipsoidName = ellps;
            if (p.TryGetValue("towgs84", out var towgs84) && towgs84 != null)
                toWgs84 = towgs84.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();

            Ellipsoid ellipsoid;
            if (p.ContainsKey("R"))
            {
                var r = Number(p, "R", 6370997);
                ellipsoid = s_factory.CreateEllipsoid("sphere", r, r, LinearUnit.Metre);
            }
            else if (p.ContainsKey("a"))
            {
                var a = Number(p, "a", 6378137);
                if (p.ContainsKey("rf"))
                    ellipsoid = s_factory.CreateFlattenedSphere("custom", a, Number(p, "rf", 0), LinearUnit.Metre);
                else
                    ellipsoid = s_factory.CreateEllipsoid("custom", a, Number(p, "b", a), LinearUnit.Metre);
            }
            else
            {
                if (!s_ellipsoids.TryGetValue(ellipsoidName, out var e))
                    throw new NotSupportedException("The ellipsoid '" + ellipsoidName + "' is not supported");
                ellipsoid = s_factory.CreateFlattenedSphere(ellipsoidName, e.A, e.Rf, LinearUnit.Metre);
            }

            // Without datum shift parameters the datum is taken as WGS84-aligned.
            var shift = toWgs84 ?? new double[3];
            var conversion = shift.Length >= 7
                ? new Wgs84ConversionInfo(shift[0], shift[1], shift[2], shift[3], shift[4], shift[5], shift[6])
                : new Wgs84ConversionInfo(shift[0], shift[1], shift[2], 0, 0, 0, 0);
            var horizontalDatum = s_factory.CreateHorizontalDatum(datumName ?? ellipsoidName, DatumType.HD_Geocentric, ellipsoid, conversion);

            var primeMeridian = PrimeMeridian.Greenwich;
            if (p.TryGetValue("pm", out var pm) && pm != null)
            {
                if (!s_primeMeridians.TryGetValue(pm, out var pmLongitude))
                    pmLongitude = double.Parse(pm, CultureInfo.InvariantCulture);
                if (pmLongitude != 0)
                    primeMeridian = s_factory.CreatePrimeMeridian(pm, AngularUnit.Degrees, pmLongitude);
            }

            return s_factory.CreateGeographicCoordinateSystem(horizontalDatum.Name, AngularUnit.Degrees, horizontalDatum, primeMeridian,
                new AxisInfo("Lon", AxisOrientationEnum.East), new AxisInfo("Lat", AxisOrientationEnum.North));
        }

        private static LinearUnit LinearUnitOf(Dictionary<string, string> p)
        {
            if (p.ContainsKey("to_meter"))
            {
                var toMeter = Number(p, "to_meter", 1);
                return new LinearUnit(toMeter, "unit", "", -1, "", "", "");
            }
            p.TryGetValue("units", out var units);
            switch (units)
            {
                case null:
                case "m":
                    return LinearUnit.Metre;
                case "us-ft":
                    return LinearUnit.USSurveyFoot;
                case "ft":
                    return LinearUnit.Foot;
                case "km":
                    return new LinearUnit(1000, "kilometre", "", -1, "", "", "");
                default:
                    // Only metres, US survey feet, feet and kilometres are known here. Other proj4
                    // unit names, such as yards or miles, are rejected by this stub.
                    throw new NotSupportedException("The unit '" + units + "' is not supported");
            }
        }

        private static double ScaleFactor(Dictionary<string, string> p)
        {
            return p.ContainsKey("k_0") ? Number(p, "k_0", 1) : Number(p, "k", 1);
        }

        private static double Number(Dictionary<string, string> p, string key, double fallback)
        {
            if (!p.TryGetValue(key, out var value) || string.IsNullOrEmpty(value))
                return fallback;
            // Values are read only as invariant decimal numbers. Angle parameters written in
            // proj4's degree-minute-second form make double.Parse throw here.
            return double.Parse(value, CultureInfo.InvariantCulture);
        }
    }
}
