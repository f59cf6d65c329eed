using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using RalsaRo.Geometry2D;

namespace BimServer.Shared
{
    /// <summary>
    /// The construction grid of a drawing and the naming of its cells. The grid file lists named
    /// grid lines (Line elements with Name, X1, Y1, X2, Y2 in drawing space); lines running up
    /// the drawing name the columns, lines running across name the rows. A point lies in the cell
    /// between the nearest line on each side, named like "A-B/1-2".
    /// </summary>
    public static class DrawingGridCell
    {
        /// <summary>
        /// The grid lines of a drawing, ordered by position: VerticalLines by x, HorizontalLines by
        /// y.
        /// </summary>
        public struct Grid2
        {
            public List<(string name, double position)> VerticalLines;
            public List<(string name, double position)> HorizontalLines;
        }

        public static Grid2 GetGridFromXml(XmlDocument doc)
        {
            var vertical = new List<(string, double)>();
            var horizontal = new List<(string, double)>();
            foreach (XmlElement line in doc.GetElementsByTagName("Line"))
            {
                double Read(string name) => double.Parse(line.GetAttribute(name), CultureInfo.InvariantCulture);
                var name = line.GetAttribute("Name");
                double x1 = Read("X1"), y1 = Read("Y1"), x2 = Read("X2"), y2 = Read("Y2");
                if (Math.Abs(x2 - x1) <= Math.Abs(y2 - y1))
                {
                    vertical.Add((name, (x1 + x2) / 2));
                }
                else
                {
                    horizontal.Add((name, (y1 + y2) / 2));
                }
            }
            return new Grid2
            {
                VerticalLines = vertical.OrderBy(l => l.Item2).ToList(),
                HorizontalLines = horizontal.OrderBy(l => l.Item2).ToList()
            };
        }

        /// <summary>
        /// The name of the cell the point lies in; a side without a line on both sides of the
        /// point is named by the nearest line alone. Null for a grid without lines.
        /// </summary>
        public static string TryGetCellNameFromPoint(Grid2 grid, Double2 point)
        {
            var columns = GetSpan(grid.VerticalLines, point.X);
            var rows = GetSpan(grid.HorizontalLines, point.Y);
            if (columns == null && rows == null)
            {
                return null;
            }
            if (columns == null || rows == null)
            {
                return columns ?? rows;
            }
            return columns + "/" + rows;
        }

        static string GetSpan(List<(string name, double position)> lines, double value)
        {
            if (lines == null || lines.Count == 0)
            {
                return null;
            }
            var before = lines.LastOrDefault(l => l.position <= value);
            var after = lines.FirstOrDefault(l => l.position > value);
            if (before.name != null && after.name != null)
            {
                return before.name + "-" + after.name;
            }
            return (before.name != null ? before : after).name;
        }
    }
}
