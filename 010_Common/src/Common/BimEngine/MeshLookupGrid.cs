using System;
using System.Collections.Generic;
using System.Linq;
using BimServer.Rendering;
using RalsaRo.Geometry3D;

namespace Common.BimEngine
{
    /// <summary>
    /// Finds the meshes (nodes, by MeshID) that a ray or a view can touch, from their boxes: the
    /// nodes are sorted into square cells of the ground plane (X and Z) by the boxes they cover,
    /// so a query only tests the nodes of the cells it passes.
    /// </summary>
    public class MeshLookupGrid
    {
        readonly double _cellSize;
        readonly Dictionary<(long, long), List<SlimNode>> _cells = new Dictionary<(long, long), List<SlimNode>>();
        readonly List<SlimNode> _nodes;

        public MeshLookupGrid(List<SlimNode> nodes, double cellSize = 10)
        {
            _cellSize = cellSize > 0 ? cellSize : 10;
            _nodes = (nodes ?? new List<SlimNode>()).Where(n => n.WorldBoundingBox != null).ToList();
            foreach (var node in _nodes)
            {
                var box = node.WorldBoundingBox;
                for (long x = Cell(box.Min.X); x <= Cell(box.Max.X); x++)
                {
                    for (long z = Cell(box.Min.Z); z <= Cell(box.Max.Z); z++)
                    {
                        if (!_cells.TryGetValue((x, z), out var list))
                        {
                            _cells[(x, z)] = list = new List<SlimNode>();
                        }
                        list.Add(node);
                    }
                }
            }
        }

        long Cell(double coordinate) => (long)Math.Floor(coordinate / _cellSize);

        /// <summary>
        /// The meshes whose boxes the ray from origin along dir meets within maxDistance.
        /// </summary>
        public HashSet<int> RayTraverse(Double3 origin, Double3 dir, double maxDistance)
        {
            var result = new HashSet<int>();
            if (dir.LengthSq() == 0)
            {
                return result;
            }
            var end = origin + dir.Normalize() * maxDistance;
            var a = origin.ToFloat3();
            var b = end.ToFloat3();
            var tested = new HashSet<SlimNode>();

            // The cells the segment crosses, walked in steps of at most half a cell.
            double length = Math.Sqrt((end.X - origin.X) * (end.X - origin.X) + (end.Z - origin.Z) * (end.Z - origin.Z));
            int steps = Math.Max(1, (int)Math.Ceiling(length / (_cellSize / 2)));
            var cells = new HashSet<(long, long)>();
            for (int i = 0; i <= steps; i++)
            {
                double t = (double)i / steps;
                long cx = Cell(origin.X + (end.X - origin.X) * t), cz = Cell(origin.Z + (end.Z - origin.Z) * t);
                for (long x = cx - 1; x <= cx + 1; x++)
                {
                    for (long z = cz - 1; z <= cz + 1; z++)
                    {
                        cells.Add((x, z));
                    }
                }
            }
            foreach (var cell in cells)
            {
                if (!_cells.TryGetValue(cell, out var list))
                {
                    continue;
                }
                foreach (var node in list)
                {
                    float frac = 0;
                    if (tested.Add(node) && node.IntersectsRaySegment(a, b, ref frac))
                    {
                        result.Add(node.MeshID);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The meshes whose boxes are in the view and not wholly behind one of the planes.
        /// </summary>
        public HashSet<int> GetMeshIDs(ViewFrustum frustum, List<Float4> planes)
        {
            return new HashSet<int>(_nodes
                .Where(n => frustum == null || frustum.BBoxIntersecting(n.WorldBoundingBox.ToAABB()) != ViewFrustum.IntersectStatus.OUTSIDE)
                .Where(n => !n.Cull(planes))
                .Select(n => n.MeshID));
        }
    }
}
