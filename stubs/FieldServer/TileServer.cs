// Stands in for the app's tile servers: a drawing's Zoomify tiles under its cache path (bim/drawings/<id>/:
// MapProperties.xml, ImageProperties.xml, TileGroup<n>/<level>-<x>-<y>.jpg or .png), drawn from the drawing's
// level (its rooms and zones, a 5 m grid), its snap file (bim/drawings/<id>.snap.gzip: the corners of those rooms and
// zones), and the street and satellite map tiles (maps/<type>/<level>/<x>/<y>.png, where StandardMapType.DefaultBaseURL
// and SatelliteMapType.DefaultBaseURL point on this machine). A HEAD (the app asks first) is answered as the GET is,
// without the body.
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using StbImageWriteSharp;

namespace FieldServer
{
	public class TileServer
	{
		public const int TileSize = 256;

		static readonly Regex s_drawingFile = new Regex(@"^bim/drawings/(\d+)/(MapProperties\.xml|ImageProperties\.xml|TileGroup\d+/(\d+)-(\d+)-(\d+)\.(jpg|png))$", RegexOptions.IgnoreCase);
		static readonly Regex s_snapFile = new Regex(@"^bim/drawings/(\d+)\.snap\.gzip$", RegexOptions.IgnoreCase);
		static readonly Regex s_mapTile = new Regex(@"^maps/(standard|satellite)/(\d+)/(\d+)/(\d+)\.png$", RegexOptions.IgnoreCase);

		readonly ServerData data;

		public TileServer(ServerData data)
		{
			this.data = data;
		}

		/// <summary>
		/// Answers a GET of a drawing file or a map tile; false when the path is neither.
		/// </summary>
		public bool Answer(HttpListenerContext context, string path)
		{
			byte[] bytes;
			string type;
			var drawingFile = s_drawingFile.Match(path);
			var snapFile = s_snapFile.Match(path);
			var mapTile = s_mapTile.Match(path);
			if (drawingFile.Success)
			{
				lock (data)
				{
					var drawing = data.Projects.Select(p => p.Drawing(int.Parse(drawingFile.Groups[1].Value))).FirstOrDefault(d => d != null);
					bytes = drawing == null ? null : DrawingFile(drawing, drawingFile.Groups);
					type = bytes == null ? null : drawingFile.Groups[6].Success ? "image/" + (drawingFile.Groups[6].Value.ToLowerInvariant() == "png" ? "png" : "jpeg") : "text/xml; charset=utf-8";
				}
			}
			else if (snapFile.Success)
			{
				lock (data)
				{
					var drawing = data.Projects.Select(p => p.Drawing(int.Parse(snapFile.Groups[1].Value))).FirstOrDefault(d => d != null);
					bytes = drawing == null ? null : SnapFile(drawing);
				}
				type = "application/gzip";
			}
			else if (mapTile.Success)
			{
				bytes = MapTile(mapTile.Groups[1].Value.ToLowerInvariant() == "satellite", int.Parse(mapTile.Groups[2].Value), int.Parse(mapTile.Groups[3].Value), int.Parse(mapTile.Groups[4].Value));
				type = "image/png";
			}
			else
				return false;

			if (bytes == null)
			{
				context.Response.StatusCode = 404;
				context.Response.Close();
				return true;
			}
			context.Response.ContentType = type;
			context.Response.ContentLength64 = bytes.Length;
			if (context.Request.HttpMethod != "HEAD")
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
			return true;
		}

		static int MaxLevel(ServerDrawing drawing)
		{
			int largest = Math.Max(drawing.Width, drawing.Height), level = 0;
			while (largest > TileSize << level)
				level++;
			return level;
		}

		static (int x, int y) TileCount(ServerDrawing drawing, int level)
		{
			int scale = 1 << (MaxLevel(drawing) - level);
			int w = (drawing.Width + scale - 1) / scale, h = (drawing.Height + scale - 1) / scale;
			return ((w + TileSize - 1) / TileSize, (h + TileSize - 1) / TileSize);
		}

		static byte[] DrawingFile(ServerDrawing drawing, GroupCollection groups)
		{
			string F(double d) => d.ToString(CultureInfo.InvariantCulture);
			if (groups[2].Value.Equals("MapProperties.xml", StringComparison.OrdinalIgnoreCase))
				return Encoding.UTF8.GetBytes(new XElement("MapProperties", new XAttribute("MINX", "0"), new XAttribute("MINY", "0"),
					new XAttribute("MAXX", F(drawing.WidthMetres)), new XAttribute("MAXY", F(drawing.HeightMetres))).ToString());
			if (groups[2].Value.Equals("ImageProperties.xml", StringComparison.OrdinalIgnoreCase))
			{
				int tiles = Enumerable.Range(0, MaxLevel(drawing) + 1).Sum(l => TileCount(drawing, l).x * TileCount(drawing, l).y);
				return Encoding.UTF8.GetBytes(new XElement("IMAGE_PROPERTIES", new XAttribute("WIDTH", drawing.Width), new XAttribute("HEIGHT", drawing.Height),
					new XAttribute("NUMTILES", tiles), new XAttribute("NUMIMAGES", 1), new XAttribute("VERSION", "1.8"), new XAttribute("TILESIZE", TileSize)).ToString());
			}

			int level = int.Parse(groups[3].Value), x = int.Parse(groups[4].Value), y = int.Parse(groups[5].Value);
			if (level > MaxLevel(drawing))
				return null;
			var count = TileCount(drawing, level);
			if (x >= count.x || y >= count.y)
				return null;
			int scale = 1 << (MaxLevel(drawing) - level);
			int width = Math.Min(TileSize, (drawing.Width + scale - 1) / scale - x * TileSize);
			int height = Math.Min(TileSize, (drawing.Height + scale - 1) / scale - y * TileSize);
			var plan = Plan(drawing);
			var pixels = new byte[width * height * 3];
			for (int j = 0; j < height; j++)
				for (int i = 0; i < width; i++)
				{
					int px = Math.Min(drawing.Width - 1, (x * TileSize + i) * scale), py = Math.Min(drawing.Height - 1, (y * TileSize + j) * scale);
					Array.Copy(plan, (py * drawing.Width + px) * 3, pixels, (j * width + i) * 3, 3);
				}
			return Encode(pixels, width, height, groups[6].Value.Equals("png", StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// The drawing at full size: white paper, a light 5 m grid, the zones on it tinted, its level's rooms outlined.
		/// </summary>
		static byte[] Plan(ServerDrawing drawing)
		{
			int w = drawing.Width, h = drawing.Height;
			double metresPerPixel = drawing.WidthMetres / w;
			var pixels = Enumerable.Repeat((byte)255, w * h * 3).ToArray();
			void Set(int px, int py, byte r, byte g, byte b)
			{
				if (px < 0 || py < 0 || px >= w || py >= h)
					return;
				int k = (py * w + px) * 3;
				pixels[k] = r; pixels[k + 1] = g; pixels[k + 2] = b;
			}
			for (int py = 0; py < h; py++)
				for (int px = 0; px < w; px++)
				{
					double u = px * metresPerPixel, v = py * metresPerPixel;
					if (PlanGeometry.InZone(drawing, u, v))
						Set(px, py, 225, 230, 250);
					if (px % (int)Math.Round(5 / metresPerPixel) == 0 || py % (int)Math.Round(5 / metresPerPixel) == 0)
						Set(px, py, 210, 210, 210);
				}
			foreach (var room in drawing.Building.Rooms.TryGetValue(drawing.Level.ID, out var rooms) ? rooms : new System.Collections.Generic.List<BIMProxy.ViewRoom>())
			{
				var (minX, minY, maxX, maxY) = PlanGeometry.Bounds(room);
				for (int px = (int)(minX / metresPerPixel); px <= (int)(maxX / metresPerPixel); px++)
					for (int t = 0; t < 2; t++)
					{
						Set(px, (int)(minY / metresPerPixel) + t, 60, 60, 60);
						Set(px, (int)(maxY / metresPerPixel) - t, 60, 60, 60);
					}
				for (int py = (int)(minY / metresPerPixel); py <= (int)(maxY / metresPerPixel); py++)
					for (int t = 0; t < 2; t++)
					{
						Set((int)(minX / metresPerPixel) + t, py, 60, 60, 60);
						Set((int)(maxX / metresPerPixel) - t, py, 60, 60, 60);
					}
			}
			return pixels;
		}

		/// <summary>
		/// The snap file as SnapLookup reads it: gzip-compressed XML, a Point (X, Y in drawing metres) at each corner of the
		/// rooms of the drawing's level and of the zones drawn on it (room and drawing coordinates are the same in the seed).
		/// </summary>
		static byte[] SnapFile(ServerDrawing drawing)
		{
			string F(double d) => d.ToString(CultureInfo.InvariantCulture);
			var rooms = drawing.Building.Rooms.TryGetValue(drawing.Level.ID, out var list) ? list.Select(r => PlanGeometry.Triangles(r).coords) : Enumerable.Empty<System.Collections.Generic.List<double>>();
			var zones = drawing.Building.Project.Zones.Where(z => z.DrawingExternalID == drawing.Drawing.ExternalID && z.MapZoneMesh != null).Select(z => z.MapZoneMesh.Positions);
			var corners = rooms.Concat(zones).SelectMany(c => Enumerable.Range(0, c.Count / 2).Select(i => (x: c[2 * i], y: c[2 * i + 1]))).Distinct();
			using (var stream = new MemoryStream())
			{
				using (var gzip = new GZipStream(stream, CompressionLevel.Optimal, true))
					new XElement("Snap", corners.Select(p => new XElement("Point", new XAttribute("X", F(p.x)), new XAttribute("Y", F(p.y))))).Save(gzip);
				return stream.ToArray();
			}
		}

		/// <summary>
		/// A map tile: land in the map type's colour with the tile's edges drawn.
		/// </summary>
		static byte[] MapTile(bool satellite, int level, int x, int y)
		{
			if (level < 0 || level > 22 || x < 0 || y < 0 || x >= 1 << level || y >= 1 << level)
				return null;
			var pixels = new byte[TileSize * TileSize * 3];
			for (int j = 0; j < TileSize; j++)
				for (int i = 0; i < TileSize; i++)
				{
					bool edge = i == 0 || j == 0;
					int k = (j * TileSize + i) * 3;
					pixels[k] = (byte)(edge ? 150 : satellite ? 70 : 235);
					pixels[k + 1] = (byte)(edge ? 150 : satellite ? 100 : 240);
					pixels[k + 2] = (byte)(edge ? 150 : satellite ? 60 : 225);
				}
			return Encode(pixels, TileSize, TileSize, true);
		}

		internal static byte[] Encode(byte[] pixels, int width, int height, bool png)
		{
			using (var stream = new MemoryStream())
			{
				var writer = new ImageWriter();
				if (png)
					writer.WritePng(pixels, width, height, ColorComponents.RedGreenBlue, stream);
				else
					writer.WriteJpg(pixels, width, height, ColorComponents.RedGreenBlue, stream, 90);
				return stream.ToArray();
			}
		}
	}
}
