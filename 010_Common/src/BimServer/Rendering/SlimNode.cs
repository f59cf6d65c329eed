using System;
using System.Collections.Generic;
using System.Linq;
using Common.BimEngine;
using RalsaRo.Geometry3D;

namespace BimServer.Rendering
{
    /// <summary>
    /// One part of a building's 3D model as the viewer loads it: the model file holding its
    /// geometry, where it is (World, and the box it occupies in site space), how it is drawn, and
    /// the GPU buffers the platform renderer made for it. The element IDs inside a node are local;
    /// IDOffset makes them global. All nodes together keep count of the GPU memory they use.
    /// </summary>
    public class SlimNode
    {
        static int s_memoryUsageKb;

        /// <summary>
        /// GPU memory in use by all nodes' buffers.
        /// </summary>
        public static int MemoryUsageKb => System.Threading.Volatile.Read(ref s_memoryUsageKb);

        bool _memoryCounted;

        public string FilePath { get; set; }

        /// <summary>
        /// GPU memory the node's buffers take.
        /// </summary>
        public int SizeKb { get; set; }

        public Double4x4 World { get; set; } = Double4x4.Identity;

        public BoundingBox WorldBoundingBox { get; set; }

        public BoundingSphere WorldBoundingSphere
        {
            get
            {
                if (WorldBoundingBox == null)
                {
                    return new BoundingSphere();
                }
                var center = (WorldBoundingBox.Min + WorldBoundingBox.Max) * 0.5f;
                return new BoundingSphere(center, (WorldBoundingBox.Max - WorldBoundingBox.Min).Length() / 2);
            }
        }

        public int MeshID { get; set; }
        public int IDOffset { get; set; }
        public int[] ContainedIDs { get; set; }
        public bool IsTransparent { get; set; }
        public SlimNodeGeometryMode GeometryMode { get; set; }
        public Float4[] DiffuseColors { get; set; } = new Float4[0];

        /// <summary>
        /// Pairs of (first, end) index positions to draw; null draws all.
        /// </summary>
        public int[] VisibleIndexRanges { get; set; }

        /// <summary>
        /// Set by Cull: the clip plane passes through the node's box.
        /// </summary>
        public bool TouchesClipPlane { get; private set; }

        /// <summary>
        /// Set by the renderer when the node was hidden behind others in the last frame.
        /// </summary>
        public bool OccludedLastFrame { get; set; }

        /// <summary>
        /// GPU buffers of the node, owned by the platform renderer.
        /// </summary>
        public ISlimNodeGPU GPUBuffers { get; set; }

        /// <summary>
        /// The node's geometry in its model file: vertex positions (four normalized shorts per
        /// vertex), per-vertex element IDs (32 bits: the local element ID in the low 24 bits, the
        /// colour index in the top 8), triangle indices (16 bits each) and, for lines, the colour
        /// table.
        /// </summary>
        public DataSet VertexBuffer { get; set; }
        public DataSet VertexIDBuffer { get; set; }
        public DataSet IndexBuffer { get; set; }
        public DataSet ColorBuffer { get; set; }

        /// <summary>
        /// Distance from the eye to the nearest point of the node's box, as of the last
        /// UpdateMinCameraDist; nodes are drawn nearest first.
        /// </summary>
        public double MinCameraDist { get; private set; }

        public void UpdateMinCameraDist(Float3 eye)
        {
            if (WorldBoundingBox == null)
            {
                MinCameraDist = double.MaxValue;
                return;
            }
            var e = new Double3(eye.X, eye.Y, eye.Z);
            var nearest = Double3.Max(WorldBoundingBox.Min.ToDouble3(), Double3.Min(WorldBoundingBox.Max.ToDouble3(), e));
            MinCameraDist = (nearest - e).Length();
        }

        public SlimNodeGeometryMode GetGeometryMode() => GeometryMode;

        public int GPUBufferSize() => SizeKb;

        /// <summary>
        /// Counts the node's buffers once they are on the GPU.
        /// </summary>
        public void IncrementMemory()
        {
            if (!_memoryCounted)
            {
                _memoryCounted = true;
                System.Threading.Interlocked.Add(ref s_memoryUsageKb, SizeKb);
            }
        }

        /// <summary>
        /// Frees the node's GPU buffers and stops counting them.
        /// </summary>
        public void ReleaseMemory()
        {
            GPUBuffers?.Dispose();
            GPUBuffers = null;
            if (_memoryCounted)
            {
                _memoryCounted = false;
                System.Threading.Interlocked.Add(ref s_memoryUsageKb, -SizeKb);
            }
        }

        /// <summary>
        /// Frees nodes' buffers until at most maxMemKb is in use: nodes hidden in the last frame
        /// first, then the largest. Once per frame (firstInFrame) only, so a frame does not free
        /// what it is about to draw.
        /// </summary>
        public static void PruneMemory(List<SlimNode> nodes, int maxMemKb, ref bool firstInFrame)
        {
            if (!firstInFrame || nodes == null)
            {
                return;
            }
            firstInFrame = false;
            foreach (var node in nodes.Where(n => n.GPUBuffers != null).OrderByDescending(n => n.OccludedLastFrame).ThenByDescending(n => n.SizeKb).ToList())
            {
                if (MemoryUsageKb <= maxMemKb)
                {
                    break;
                }
                node.ReleaseMemory();
            }
        }

        /// <summary>
        /// Takes the element mask (one entry per global element ID; an entry whose top byte is 0
        /// hides its element) into each triangle node's VisibleIndexRanges: the runs of triangles
        /// whose element is shown, or null when all are (or the geometry can't be read).
        /// </summary>
        public static void UpdateMask(List<SlimNode> nodes, uint[] mask)
        {
            if (nodes == null)
            {
                return;
            }
            foreach (var node in nodes)
            {
                node.VisibleIndexRanges = mask == null ? null : node.GetVisibleIndexRanges(mask);
            }
        }

        int[] GetVisibleIndexRanges(uint[] mask)
        {
            if (GeometryMode != SlimNodeGeometryMode.Trianglestrip || IndexBuffer == null || VertexIDBuffer == null)
            {
                return null;
            }
            ushort[] indices;
            int[] vertexIDs;
            try
            {
                indices = IndexBuffer.ReadShortIndices();
                vertexIDs = VertexIDBuffer.ReadIndices();
            }
            catch (System.IO.IOException)
            {
                return null;
            }

            bool Shown(int vertex)
            {
                if (vertex >= vertexIDs.Length)
                {
                    return true;
                }
                long id = (vertexIDs[vertex] & 0xFFFFFF) + (long)IDOffset;
                return id < 0 || id >= mask.Length || (mask[id] & 0xFF000000) != 0;
            }

            var ranges = new List<int>();
            int start = -1;
            int end = indices.Length - indices.Length % 3;
            for (int i = 0; i < end; i += 3)
            {
                bool shown = Shown(indices[i]);
                if (shown && start < 0)
                {
                    start = i;
                }
                else if (!shown && start >= 0)
                {
                    ranges.Add(start);
                    ranges.Add(i);
                    start = -1;
                }
            }
            if (start == 0)
            {
                return null;
            }
            if (start > 0)
            {
                ranges.Add(start);
                ranges.Add(end);
            }
            return ranges.ToArray();
        }

        /// <summary>
        /// Whether the node can be skipped: its box is outside the view, entirely on the cut-away
        /// side of the clip plane (normal x, y, z and offset w; points with n.p + w below 0 are
        /// cut away), or, with useOcclusion, it was hidden in the last frame.
        /// </summary>
        public bool Cull(ViewFrustum frustum, Float4? clipPlane, bool useOcclusion = false)
        {
            TouchesClipPlane = false;
            if (WorldBoundingBox == null)
            {
                return false;
            }
            if (frustum != null && frustum.BBoxIntersecting(WorldBoundingBox.ToAABB()) == ViewFrustum.IntersectStatus.OUTSIDE)
            {
                return true;
            }
            if (clipPlane.HasValue && clipPlane.Value != Float4.Zero)
            {
                var (min, max) = PlaneRange(clipPlane.Value);
                if (max < 0)
                {
                    return true;
                }
                TouchesClipPlane = min < 0;
            }
            return useOcclusion && OccludedLastFrame;
        }

        /// <summary>
        /// Whether the box lies entirely on the far side of one of the planes.
        /// </summary>
        public bool Cull(List<Float4> planes)
        {
            if (WorldBoundingBox == null || planes == null)
            {
                return false;
            }
            return planes.Any(p => PlaneRange(p).max < 0);
        }

        (double min, double max) PlaneRange(Float4 plane)
        {
            var box = WorldBoundingBox;
            double Extreme(bool high) =>
                plane.X * (plane.X >= 0 == high ? box.Max.X : box.Min.X)
                + plane.Y * (plane.Y >= 0 == high ? box.Max.Y : box.Min.Y)
                + plane.Z * (plane.Z >= 0 == high ? box.Max.Z : box.Min.Z)
                + plane.W;
            return (Extreme(false), Extreme(true));
        }

        /// <summary>
        /// Whether the segment from a to b passes through the node's box; frac is where it enters,
        /// as a fraction of the segment.
        /// </summary>
        public bool IntersectsRaySegment(Float3 a, Float3 b, ref float frac)
        {
            if (WorldBoundingBox == null)
            {
                return false;
            }
            double tMin = 0, tMax = 1;
            var start = new[] { (double)a.X, a.Y, a.Z };
            var delta = new[] { (double)b.X - a.X, b.Y - a.Y, b.Z - a.Z };
            var lo = new[] { WorldBoundingBox.Min.X, WorldBoundingBox.Min.Y, WorldBoundingBox.Min.Z };
            var hi = new[] { WorldBoundingBox.Max.X, WorldBoundingBox.Max.Y, WorldBoundingBox.Max.Z };
            for (int axis = 0; axis < 3; axis++)
            {
                if (Math.Abs(delta[axis]) < 1e-12)
                {
                    if (start[axis] < lo[axis] || start[axis] > hi[axis])
                    {
                        return false;
                    }
                    continue;
                }
                double t1 = (lo[axis] - start[axis]) / delta[axis];
                double t2 = (hi[axis] - start[axis]) / delta[axis];
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
                if (tMin > tMax)
                {
                    return false;
                }
            }
            frac = (float)tMin;
            return true;
        }
    }
}
