using RalsaRo.Geometry2D;
using RalsaRo.Geometry3D;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;

namespace RalsaRo.Util
{
	public class EPSGGridPoint
	{
		public double x;
		public double y;
		public double OffsetX;
		public double OffsetY;
	}

	/// <summary>
	/// Width and Height count points per row and rows; both lists come from one grid file.
	/// </summary>
	public class EPSGGrid
	{
		public List<EPSGGridPoint> GridToWSG84 = new List<EPSGGridPoint>();
		public List<EPSGGridPoint> GridFromWSG84 = new List<EPSGGridPoint>();
		public int Width;
		public int Height;
	}

	public class AdvancedSetting
	{
		public double OffsetX;
		public double OffsetY;
		public double Scale;
		public double Rotation;
		public bool Inverted;
	}

	public class EPSGCoordinateSystemEntry
	{

		public string Id;
		/// <summary>
		/// For ex. "Denmark - 12°E to 18°E. Onshore and offshore"
		/// </summary>
		public string Name, Area;
		/// <summary>
		/// The EPSG ID for the system.
		/// </summary>
		public string Code;
		/// <summary>
		/// The center for the projection for the grid, and general scale for fallbacks
		/// </summary>
		public Double2 Center;
		public EPSGGrid Grid;
		public EPSGAxisOrder AxisOrder;
		public bool HasGrid;
		// Only used in the custom format
		public AdvancedSetting AdvancedSettings;

		public EPSGCoordinateSystemEntry(string id, string name, string area, string code, Double2 center, EPSGGrid grid, EPSGAxisOrder axisOrder, bool hasGrid, AdvancedSetting advancedSettings)
		{
			Id = id;
			Name = name;
			Area = area;
			Code = code;
			Center = center;
			Grid = grid;
			AxisOrder = axisOrder;
			HasGrid = hasGrid;
			AdvancedSettings = advancedSettings;
		}

		public void SetAdvancedSetting(LatLongMapping mapping)
		{
			AdvancedSettings = new AdvancedSetting();
			AdvancedSettings.Scale = mapping.Scale;
			AdvancedSettings.Inverted = mapping.InvertedXY;
			AdvancedSettings.OffsetY = mapping.OffsetY;
			AdvancedSettings.OffsetX = mapping.OffsetX;
			// Rotation is never set here and stays 0.
			AdvancedSettings.Inverted = mapping.InvertedXY;
		}
	}

	/// <summary>
	/// Converts between latitude/longitude and world coordinates, either by a manual spherical
	/// mercator fit or through the Proj4 delegate.
	/// </summary>
	public class GisTransformHelper
	{
		public bool ManualMapping;
		/// <summary>
		/// This should contain the information given at the server.
		/// </summary>
		private LatLongMapping GPSMapping;
		/// <summary>
		/// The function needed to provide the transformation.
		/// </summary>
		private EPSGCoordinateSystemEntry CoordinateSystem;
		/// <summary>
		/// Proj4 WrapperUtilities.Reproject
		/// Input: double[],string,string
		/// return: double[]
		/// </summary>
		private Func<double[], string, string, double[]> Proj4Reproject;

		/// <summary>
		/// Equatorial circumference in metres, so tile coordinates in [0,1] scale to metres.
		/// </summary>
		private const double EarthSize = 40075016.68557849;
		private const bool DebugValidation = false;

		/// <summary>
		/// CoordinateSystem stays null for manual mappings; GetCorrectedXY then returns the input
		/// unchanged.
		/// </summary>
		public GisTransformHelper(string siteMappingXML, Func<double[], string, string, double[]> proj4Reproject, EPSGGrid grid)
		{
			GPSMapping = new LatLongMapping(siteMappingXML, out ManualMapping);
			Proj4Reproject = proj4Reproject;
			if (!ManualMapping)
				CoordinateSystem = ProjTransformer(GPSMapping, grid);
		}

		public GisTransformHelper(LatLongMapping GPSmapping, Func<double[], string, string, double[]> proj4Reproject, EPSGGrid grid)
		{
			Proj4Reproject = proj4Reproject;
			GPSMapping = GPSmapping;
			ManualMapping = GPSMapping.ManualMapping;
			if (!ManualMapping)
				CoordinateSystem = ProjTransformer(GPSMapping, grid);
		}

		public GisTransformHelper(EPSGCoordinateSystemEntry coordinateSystem, Func<double[], string, string, double[]> proj4Reproject)
		{
			CoordinateSystem = coordinateSystem;
			Proj4Reproject = proj4Reproject;
			ManualMapping = false;
		}

		/// <summary>
		/// Converts a LatLongMapping to the appropriate cordinate system entry
		/// </summary>
		private EPSGCoordinateSystemEntry ProjTransformer(LatLongMapping mapping, EPSGGrid grid)
		{
			// A null grid yields HasGrid false.
			EPSGCoordinateSystemEntry epsgEntry = new EPSGCoordinateSystemEntry(mapping.CoordinateSystemID, "", "", mapping.CoordinateSystemCode, new Double2(), grid, mapping.CoordinateSystemAxis, grid != null, null);

			epsgEntry.SetAdvancedSetting(mapping);
			return epsgEntry;
		}

		public LatLongMapping GetGPSMapping()
		{
			return GPSMapping;
		}

		public EPSGCoordinateSystemEntry GetCoordinateSystem()
		{
			return CoordinateSystem;
		}

		/// <returns>If the GisTransform can actually be used.</returns>
		public bool GisTransformValid()
		{
			return GPSMapping != null ? GPSMapping.Valid : CoordinateSystem != null;
		}

		/// <summary>
		/// Note! We need a higher percission bigger language is recommended!
		/// </summary>
		/// <returns>The world position given from the LatitLongMapping</returns>
		public Double3 LatLongToWorld(double lat, double lon)
		{
			return LatLongToWorld(new Double2(lat, lon));
		}

		public Double3 LatLongToWorld(Double2 latLon)
		{
			Double3 result;
			// If the maptype is manual we use the manual mapping.
			if (ManualMapping)
				result = ManualLatLongToWorld(latLon);
			else
				result = Proj4LatLongToWorld(latLon);
			return result;
		}

		public Double2 WorldToLatLong(Double3 worldPos)
		{
			Double2 result;
			if(ManualMapping)
				result = ManualWorldToLatLong(worldPos);
			else
				result = Proj4WorldToLatLong(worldPos);
			return result;
		}

		private Double3 ManualLatLongToWorld(Double2 latLon)
		{
			var pos = LatLongToSphericalMercator(latLon);
			return SphericalMercatorToWorld(pos);
		}

		private Double2 ManualWorldToLatLong(Double3 pos)
		{
			var spher = WorldToSphericalMercator(pos);
			return SphericalMercatorToLatLong(spher);
		}

		/// <param name="latLon">must have X = Lat, Y = Lon</param>
		private Double3 Proj4LatLongToWorld(Double2 latLon)
		{
			var result = ProjUtilities.FromWSG84(CoordinateSystem, latLon, Proj4Reproject);
			// Convert from north up to world cordinate space
			return new Double3(result.X, 0, -result.Y);
		}

		/// <returts>pos in EPSG (inverted for Proj4)!</returts>
		private Double2 Proj4WorldToLatLong(Double3 pos)
		{
			// Inverts the Z negation from Proj4LatLongToWorld before reprojecting.
			return ProjUtilities.ToWSG84(CoordinateSystem, new Double2(pos.X, -pos.Z), Proj4Reproject);
		}

		/// <summary>
		/// Converts from the latlong to a 2DPosition of bot the north and the east.
		/// </summary>
		/// <param name="latLong"></param> The given latlong posistion.
		/// <returns></returns> Returns spherical mercato representation of inputted latlong.
		private Double2 LatLongToSphericalMercator(Double2 latLong)
		{
			// Positions are made relative to GisOrigo so the large absolute mercator values
			// cancel.
			var origo = LatLongToPosIgnoreWorldCenter(GPSMapping.GisOrigo);
			return LatLongToPosIgnoreWorldCenter(latLong) - origo;
		}

		/// <summary>
		/// Converts from a 2D position to a latlong position (0,0)from the north-east corner.
		/// </summary>
		/// <param name="pos"></param> The given posistion.
		/// <returns></returns> Returns the longLat representation of position.
		private Double2 SphericalMercatorToLatLong(Double2 pos)
		{
			var inv = pos + LatLongToPosIgnoreWorldCenter(GPSMapping.GisOrigo);
			return PosToLatLongIgnoreWorldsCenter(inv);
		}

		/// <summary>
		/// Converts a geographic 2D position to a 3D "world" position.
		/// </summary>
		/// <param name="pos"></param> The given position in 2D to bo converted
		/// <returns></returns> returns the 3D world position as a Vector3.
		private Double3 SphericalMercatorToWorld(Double2 pos)
		{
			// Calculates the angle needed for the rotation.
			double angle = GPSMapping.North;

			Double2 projPos = new Double2(
				(pos.X * Math.Cos(angle) - pos.Y * Math.Sin(angle)),
				(pos.X * Math.Sin(angle) + pos.Y * Math.Cos(angle))
				);

			// Multiplying by 1.0 leaves the value unchanged; WorldOrigo then shifts into site
			// space.
			projPos = (projPos * 1.0) + GPSMapping.WorldOrigo;

			return new Double3(projPos.X, 0, projPos.Y);
		}

		/// <summary>
		/// Converts a geographic 3D position to a 2D position.
		/// </summary>
		/// <param name="worldPos"></param> The given position to be converted.
		/// <returns>Returns the converted position as a Double2.</returns>
		private Double2 WorldToSphericalMercator(Double3 worldPos)
		{
			// Correction of the world position with respect to the mappings world position.
			Double2 latLong = (worldPos.XZ - GPSMapping.WorldOrigo) * 1.0;

			// Calculate angle for the correction of correct coordinate system alignment.
			double angle = -GPSMapping.North;

			Double2 corrPos = new Double2(
					(latLong.X * Math.Cos(angle) - latLong.Y * Math.Sin(angle)),
					(latLong.X * Math.Sin(angle) + latLong.Y * Math.Cos(angle))
			);

			// Returns as Vector2.
			return corrPos;
		}

		/// <summary>
		/// Converts from a latlong to a pos (without worldcenter)
		/// </summary>
		/// <param name="latLong"></param> Latlong position.
		/// <returns></returns> Position
		private Double2 LatLongToPosIgnoreWorldCenter(Double2 latLong)
		{
			var scale = GetScale();
			return LatLongToTile(latLong) * (EarthSize * scale);
		}

		/// <summary>
		/// Converts from a pos to a latLong (without worldCenter).
		/// </summary>
		/// <param name="pos"></param> The given posistion.
		/// <returns></returns> The converted latlong value.
		private Double2 PosToLatLongIgnoreWorldsCenter(Double2 pos)
		{
			var scale = GetScale();
			Double2 res = pos * (1.0 / (EarthSize * scale));
			return TileToLatLong(res);
		}

		/// <summary>
		/// Gets the scale for the world.
		/// </summary>
		/// <returns></returns> Returns the current scale value.
		private double GetScale()
		{
			// Mercator stretches distances by 1/cos(latitude); scaling by cos at the origin gives
			// roughly true metres near the site, e.g. about 0.57 at 55°N.
			return Math.Cos(GPSMapping.GisOrigo.X * Math.PI / 180);
		}

		/// <summary>
		/// Converts from lat long to tiles.
		/// </summary>
		/// <param name="latlong"></param> The latitude and longitude values to be converted.
		/// <returns></returns> The Tile converted value.
		private static Double2 LatLongToTile(Double2 latlong)
		{
			// X is the longitude fraction of the world width, Y the mercator latitude from 0 at
			// the north edge; latitude 0, longitude 0 gives (0.5, 0.5).
			return new Double2(
					(latlong.Y / 360.0) + 0.5,
					0.5 - Math.Log(Math.Tan((90 + latlong.X) * Math.PI / 360.0)) / Math.PI * 0.5
			);
		}

		/// <summary>
		/// Converts the given tile position into latLong.
		/// </summary>
		/// <param name="pos"></param> The given position.
		/// <returns></returns> Converted tile position.
		private Double2 TileToLatLong(Double2 pos)
		{
			// Inverse of LatLongToTile, returning latitude in X and longitude in Y.
			return new Double2(Math.Atan(Math.Exp(-(pos.Y - 0.5) * Math.PI / 0.5)) / (Math.PI / 360) - 90, (pos.X - 0.5) * 360);
		}

		/// <summary>
		/// Reads in GIS grid files to correct accuracy of conversion
		/// </summary>
		/// <param name="zipFile">Read from bytes["filename"] or try File.Read("filename") to get a filestream</param>
		public static EPSGGrid ReadGridFile(byte[] zipFile)
		{
			EPSGGrid grid = new EPSGGrid();
			int width = 0, height = 0;

			// Read a grid file from a stream.
			using (Stream stream = new MemoryStream(zipFile))
			{
				using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Read))
				{
					foreach (var entry in archive.Entries)
					{
						using (Stream file = entry.Open())
						{
							using (StreamReader reader = new StreamReader(file))
							{
								// Only "toWSG84.csv" is recognised by name; every other entry, in
								// archive order, overwrites GridFromWSG84.
								if (entry.Name == "toWSG84.csv")
									grid.GridToWSG84 = ReadSingleGridCSV(reader, ref width, ref height);
								else
									grid.GridFromWSG84 = ReadSingleGridCSV(reader, ref width, ref height);
							}
						}
					}
				}
			}
			// Width and height come from whichever file was read last.
			grid.Width = width;
			grid.Height = height;
			return grid;
		}

		/// <summary>
		/// Reads in grid data
		/// </summary>
		private static List<EPSGGridPoint> ReadSingleGridCSV(StreamReader reader, ref int width, ref int height)
		{
			

			List<EPSGGridPoint> fromgrid = new List<EPSGGridPoint>();

			height = 0;
			width = 0;
			// Reads in the data
			while (reader.Peek() >= 0)
			{
				string line = reader.ReadLine();
				
				// Blank lines are skipped and do not count as rows.
				if (line != "")
				{
					string[] columns = line.Split(',');
					var rowLength = columns.Length;
					// Each row holds groups of four values: x, y, OffsetX, OffsetY; a row whose
					// length is not a multiple of four throws.
					for(int i = 0; rowLength > i; )
					{
						EPSGGridPoint point = new EPSGGridPoint();
						point.x = double.Parse(columns[i], CultureInfo.InvariantCulture);
						point.y = double.Parse(columns[i+1], CultureInfo.InvariantCulture);
						point.OffsetX = double.Parse(columns[i+2], CultureInfo.InvariantCulture);
						point.OffsetY = double.Parse(columns[i+3], CultureInfo.InvariantCulture);
						i += 4;
						fromgrid.Add(point);
					}
					
					// Width is taken from the last row, so all rows are assumed equally long.
					width = rowLength / 4;
					height++;
				}
			}
			return fromgrid;
		}

		/// <summary>
		/// Calculates the corrected X and Y position. This is important when working with different coordinate systems.
		/// </summary>
		/// <param name="p"></param> The given position to be corrected.
		/// <returns>Returns the new position as Double2.</returns>
		public Double2 GetCorrectedXY(Double2 p)
		{
			if (CoordinateSystem == null)
				return p;

			switch (CoordinateSystem.AxisOrder)
			{
				// NorthEast and SouthWest orders swap the components; the other orders keep them.
				case EPSGAxisOrder.NorthEast:
					return new Double2(p.Y, p.X);
				case EPSGAxisOrder.EastNorth:
					return new Double2(p.X, p.Y);
				case EPSGAxisOrder.SouthWest:
					return new Double2(p.Y, p.X);
				case EPSGAxisOrder.WestSouth:
					return new Double2(p.X, p.Y);
				case EPSGAxisOrder.GeocentricXY:
				default:
					return new Double2(p.X, p.Y);
			}
		}
	}
}
