/*
 * Turns coordinate system definitions into ProjNet coordinate systems and reprojects coordinate
 * pairs between two of them; a definition is either a proj4-style string starting with '+' or WKT.
 * ReprojectPoints asks GetTransform for the transform of a definition pair, which parses both
 * definitions through Parse once and caches the result under the joined strings. Parse splits the
 * proj4 parameters into a dictionary and builds the geographic system through Geographic. For
 * projected systems it also builds the projection parameters and, through Unit, the linear unit.
 * Value and Number read parameters with a fallback.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace RalsaRo.Util
{
	/// <summary>
	/// Reprojects points between two coordinate systems given as proj4 definitions (or WKT), on
	/// ProjNET. Serves as the reprojection function of GisTransformHelper. Understood proj4
	/// projections: longlat, utm, tmerc, merc, lcc, sterea; ellipsoids by +ellps/+datum or
	/// +a/+b/+rf; +towgs84 with 3 or 7 values; +units/+to_meter for the linear unit.
	/// </summary>
	public static class CalbedexDotSpatialUtilities
	{
		static readonly CoordinateSystemFactory s_factory = new CoordinateSystemFactory();
		static readonly CoordinateTransformationFactory s_transformations = new CoordinateTransformationFactory();
		/// <summary>
		/// Every access goes through the lock in GetTransform; entries are never removed, so the
		/// cache grows with each distinct definition pair.
		/// </summary>
		static readonly Dictionary<string, MathTransform> s_cache = new Dictionary<string, MathTransform>();

		/// <summary>
		/// xy holds x,y pairs (longitude, latitude in degrees for geographic systems); the
		/// reprojected pairs are written back into it and it is returned.
		/// </summary>
		public static double[] ReprojectPoints(double[] xy, string fromDefinition, string toDefinition)
		{
			var transform = GetTransform(fromDefinition, toDefinition);
			// Pairs are taken two at a time; a trailing odd element is left unchanged, and the
			// input array itself is overwritten.
			for (int i = 0; i + 1 < xy.Length; i += 2)
			{
				var (x, y) = transform.Transform(xy[i], xy[i + 1]);
				xy[i] = x;
				xy[i + 1] = y;
			}
			return xy;
		}

		static MathTransform GetTransform(string fromDefinition, string toDefinition)
		{
			// The key uses the definitions as given, so two strings that differ only in
			// surrounding whitespace parse alike but get separate cache entries.
			var key = fromDefinition + "\n" + toDefinition;
			lock (s_cache)
			{
				if (!s_cache.TryGetValue(key, out var transform))
				{
					transform = s_transformations.CreateFromCoordinateSystems(Parse(fromDefinition), Parse(toDefinition)).MathTransform;
					s_cache[key] = transform;
				}
				return transform;
			}
		}

		public static CoordinateSystem Parse(string definition)
		{
			definition = definition.Trim();
			if (!definition.StartsWith("+"))
				return s_factory.CreateFromWkt(definition);

			// Example: "+proj=utm +zone=33 +south" becomes {proj: utm, zone: 33, south: ""}; a
			// flag without '=' gets an empty value, and for a repeated key the first occurrence
			// wins.
			var p = definition.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)
				.Select(part => part.TrimStart('+').Split(new[] { '=' }, 2))
				.GroupBy(kv => kv[0]).ToDictionary(g => g.Key, g => g.First().Length > 1 ? g.First()[1] : "");
			var gcs = Geographic(p);
			var proj = Value(p, "proj", "longlat");
			if (proj == "longlat" || proj == "latlong" || proj == "lonlat" || proj == "latlon")
				return gcs;

			var parameters = new List<ProjectionParameter>();
			string className;
			switch (proj)
			{
				case "utm":
					className = "transverse_mercator";
					var zone = int.Parse(Value(p, "zone", "0"), CultureInfo.InvariantCulture);
					parameters.Add(new ProjectionParameter("latitude_of_origin", 0));
					// UTM zones are 6° wide starting at 180° W, so zone 33 gives a central
					// meridian of 33 × 6 - 183 = 15°.
					parameters.Add(new ProjectionParameter("central_meridian", zone * 6 - 183));
					parameters.Add(new ProjectionParameter("scale_factor", 0.9996));
					parameters.Add(new ProjectionParameter("false_easting", 500000));
					parameters.Add(new ProjectionParameter("false_northing", p.ContainsKey("south") ? 10000000 : 0));
					break;
				case "tmerc":
				case "sterea":
					className = proj == "tmerc" ? "transverse_mercator" : "oblique_stereographic";
					parameters.Add(new ProjectionParameter("latitude_of_origin", Number(p, "lat_0", 0)));
					parameters.Add(new ProjectionParameter("central_meridian", Number(p, "lon_0", 0)));
					// A +k_0 value is preferred over +k, and the scale factor defaults to 1.
					parameters.Add(new ProjectionParameter("scale_factor", Number(p, "k_0", Number(p, "k", 1))));
					parameters.Add(new ProjectionParameter("false_easting", Number(p, "x_0", 0)));
					parameters.Add(new ProjectionParameter("false_northing", Number(p, "y_0", 0)));
					break;
				case "merc":
					// With +lat_ts the two-standard-parallel Mercator is used and no scale factor
					// is passed; without it, the one-parallel form takes k_0 or k.
					className = p.ContainsKey("lat_ts") ? "mercator_2sp" : "mercator_1sp";
					parameters.Add(new ProjectionParameter("central_meridian", Number(p, "lon_0", 0)));
					if (p.ContainsKey("lat_ts"))
						parameters.Add(new ProjectionParameter("standard_parallel_1", Number(p, "lat_ts", 0)));
					else
						parameters.Add(new ProjectionParameter("scale_factor", Number(p, "k_0", Number(p, "k", 1))));
					parameters.Add(new ProjectionParameter("false_easting", Number(p, "x_0", 0)));
					parameters.Add(new ProjectionParameter("false_northing", Number(p, "y_0", 0)));
					break;
				case "lcc":
					className = "lambert_conformal_conic_2sp";
					parameters.Add(new ProjectionParameter("standard_parallel_1", Number(p, "lat_1", 0)));
					// A missing +lat_2 reuses +lat_1, giving a cone with a single standard
					// parallel.
					parameters.Add(new ProjectionParameter("standard_parallel_2", Number(p, "lat_2", Number(p, "lat_1", 0))));
					parameters.Add(new ProjectionParameter("latitude_of_origin", Number(p, "lat_0", 0)));
					parameters.Add(new ProjectionParameter("central_meridian", Number(p, "lon_0", 0)));
					parameters.Add(new ProjectionParameter("false_easting", Number(p, "x_0", 0)));
					parameters.Add(new ProjectionParameter("false_northing", Number(p, "y_0", 0)));
					break;
				default:
					throw new NotSupportedException("The projection \"" + proj + "\" of \"" + definition + "\" is not supported");
			}
			// The proj name serves as the name of both the projection and the projected system;
			// the axes are always east, then north.
			var projection = s_factory.CreateProjection(proj, className, parameters);
			return s_factory.CreateProjectedCoordinateSystem(proj, gcs, projection, Unit(p),
				new AxisInfo("East", AxisOrientationEnum.East), new AxisInfo("North", AxisOrientationEnum.North));
		}

		static GeographicCoordinateSystem Geographic(Dictionary<string, string> p)
		{
			var datum = Value(p, "datum", null);
			// Without +ellps the ellipsoid follows the datum: NAD83 gives GRS80, NAD27 clrk66,
			// potsdam bessel, and any other or missing datum WGS84.
			var ellps = Value(p, "ellps", datum == "WGS84" || datum == null ? "WGS84" : datum == "NAD83" ? "GRS80" : datum == "NAD27" ? "clrk66" : datum == "potsdam" ? "bessel" : "WGS84");
			double a, rf;
			switch (ellps)
			{
				case "GRS80": a = 6378137; rf = 298.257222101; break;
				case "intl": a = 6378388; rf = 297; break;
				case "bessel": a = 6377397.155; rf = 299.1528128; break;
				case "clrk66": a = 6378206.4; rf = 294.978698214; break;
				case "airy": a = 6377563.396; rf = 299.3249646; break;
				case "krass": a = 6378245; rf = 298.3; break;
				default: a = 6378137; rf = 298.257223563; break;
			}
			a = Number(p, "a", a);
			if (p.ContainsKey("rf"))
				rf = Number(p, "rf", rf);
			else if (p.ContainsKey("b"))
				rf = a / (a - Number(p, "b", a));
			var ellipsoid = s_factory.CreateFlattenedSphere(ellps, a, rf, LinearUnit.Metre);

			var toWgs84 = new Wgs84ConversionInfo();
			if (p.TryGetValue("towgs84", out var shift))
			{
				// Missing values are padded with zeros, so "+towgs84=1,2,3" becomes a shift of (1,
				// 2, 3) with zero rotations and scale; values past the seventh are ignored.
				var v = shift.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).Concat(Enumerable.Repeat(0.0, 7)).ToArray();
				toWgs84 = new Wgs84ConversionInfo(v[0], v[1], v[2], v[3], v[4], v[5], v[6]);
			}
			// The datum name falls back to the ellipsoid name when +datum is absent.
			var horizontalDatum = s_factory.CreateHorizontalDatum(datum ?? ellps, DatumType.HD_Geocentric, ellipsoid, toWgs84);
			return s_factory.CreateGeographicCoordinateSystem(datum ?? ellps, AngularUnit.Degrees, horizontalDatum, PrimeMeridian.Greenwich,
				new AxisInfo("Lon", AxisOrientationEnum.East), new AxisInfo("Lat", AxisOrientationEnum.North));
		}

		static LinearUnit Unit(Dictionary<string, string> p)
		{
			if (p.ContainsKey("to_meter"))
				return new LinearUnit(Number(p, "to_meter", 1), "unit", "", 0, "", "", "");
			switch (Value(p, "units", "m"))
			{
				case "ft": return LinearUnit.Foot;
				case "us-ft": return LinearUnit.USSurveyFoot;
				default: return LinearUnit.Metre;
			}
		}

		static string Value(Dictionary<string, string> p, string key, string fallback)
		{
			return p.TryGetValue(key, out var value) ? value : fallback;
		}

		static double Number(Dictionary<string, string> p, string key, double fallback)
		{
			// Parsing uses the invariant culture, so decimals must use a point; a malformed value
			// throws FormatException.
			return p.TryGetValue(key, out var value) ? double.Parse(value, CultureInfo.InvariantCulture) : fallback;
		}
	}
}
