using System.Collections.Generic;
using LibTessDotNet;

namespace RalsaRo.Geometry2D
{
	/// <summary>
	/// Triangulates polygons with LibTessDotNet.
	/// </summary>
	public static class Mesher2DLibTess
	{
		/// <summary>
		/// Triangles (three indices each, counter-clockwise) filling the contours by the winding rule.
		/// The indices count the contours' points in order: the first contour's points, then the
		/// second's, and so on, so they index the concatenation of the contours.
		/// </summary>
		public static IEnumerable<int> Triangulate(IEnumerable<IReadOnlyList<Double2>> contours, WindingRule windingRule)
		{
			var tess = new Tess();
			int offset = 0;
			foreach (var contour in contours)
			{
				var vertices = new ContourVertex[contour.Count];
				for (int i = 0; i < contour.Count; i++)
					vertices[i] = new ContourVertex(new Vec3((float)contour[i].X, (float)contour[i].Y, 0), offset + i);
				tess.AddContour(vertices);
				offset += contour.Count;
			}

			tess.Tessellate(windingRule, ElementType.Polygons, 3);

			var indices = new List<int>(tess.ElementCount * 3);
			for (int i = 0; i < tess.ElementCount * 3; i++)
				indices.Add((int)tess.Vertices[tess.Elements[i]].Data);
			return indices;
		}
	}
}
