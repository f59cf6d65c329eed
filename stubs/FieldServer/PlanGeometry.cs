// Stands in for the app's servers: where a point of a drawing lies: in which rooms of its level (their floor
// triangles, ViewRoom.Triangles) and in which zones drawn on it (their map meshes). Room and drawing coordinates are the
// same site metres in the seed (ServerData.Locations.cs).
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using BIMProxy;
using Field.Service;

namespace FieldServer
{
	public static class PlanGeometry
	{
		public static (List<double> coords, List<int> indices) Triangles(ViewRoom room)
		{
			var xml = XElement.Parse(room.Triangles);
			return (((string)xml.Attribute("coords")).Split(' ').Select(c => double.Parse(c, CultureInfo.InvariantCulture)).ToList(),
				((string)xml.Attribute("indices")).Split(' ').Select(int.Parse).ToList());
		}

		public static (double minX, double minY, double maxX, double maxY) Bounds(ViewRoom room)
		{
			var (coords, _) = Triangles(room);
			var xs = coords.Where((c, i) => i % 2 == 0).ToList();
			var ys = coords.Where((c, i) => i % 2 == 1).ToList();
			return (xs.Min(), ys.Min(), xs.Max(), ys.Max());
		}

		public static bool InRoom(ViewRoom room, double x, double y)
		{
			var (coords, indices) = Triangles(room);
			return InMesh(coords, indices, x, y);
		}

		/// <summary>The rooms of the drawing's level that hold the point.</summary>
		public static IEnumerable<ViewRoom> RoomsAt(ServerDrawing drawing, double u, double v)
		{
			return drawing.Building.Rooms.TryGetValue(drawing.Level.ID, out var rooms) ? rooms.Where(r => InRoom(r, u, v)) : Enumerable.Empty<ViewRoom>();
		}

		/// <summary>The zones drawn on the drawing that hold the point.</summary>
		public static IEnumerable<APP_Zone> ZonesAt(ServerProject project, ServerDrawing drawing, double u, double v)
		{
			return project.Zones.Where(z => z.DrawingExternalID == drawing.Drawing.ExternalID && z.MapZoneMesh != null && InMesh(z.MapZoneMesh.Positions, z.MapZoneMesh.Indices, u, v));
		}

		public static bool InZone(ServerDrawing drawing, double u, double v)
		{
			return ZonesAt(drawing.Building.Project, drawing, u, v).Any();
		}

		/// <summary>Whether (x, y) is in one of the triangles (index triples into x y pairs).</summary>
		public static bool InMesh(List<double> positions, List<int> indices, double x, double y)
		{
			for (int t = 0; t + 2 < indices.Count; t += 3)
			{
				double X(int k) => positions[indices[t + k] * 2];
				double Y(int k) => positions[indices[t + k] * 2 + 1];
				double d1 = (x - X(1)) * (Y(0) - Y(1)) - (X(0) - X(1)) * (y - Y(1));
				double d2 = (x - X(2)) * (Y(1) - Y(2)) - (X(1) - X(2)) * (y - Y(2));
				double d3 = (x - X(0)) * (Y(2) - Y(0)) - (X(2) - X(0)) * (y - Y(0));
				bool negative = d1 < 0 || d2 < 0 || d3 < 0, positive = d1 > 0 || d2 > 0 || d3 > 0;
				if (!(negative && positive))
					return true;
			}
			return false;
		}
	}
}
