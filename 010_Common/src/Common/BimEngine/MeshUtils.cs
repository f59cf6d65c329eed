using System.Collections.Generic;
using Common.DependencyServices;
using RalsaRo.Geometry3D;

namespace Common.BimEngine
{
    /// <summary>
    /// Simple meshes the 3D view draws itself.
    /// </summary>
    public static class MeshUtils
    {
        /// <summary>
        /// A box from -0.5 to 0.5 on every axis as a triangle list (12 triangles, outward
        /// facing, counter-clockwise); scaled and moved, it shows any box.
        /// </summary>
        public static Mesh3D CreateUnitBox()
        {
            var c = new Float3[8];
            for (int i = 0; i < 8; i++)
            {
                c[i] = new Float3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
            }

            // Each face as four corners counter-clockwise seen from outside.
            int[][] faces =
            {
                new[] { 0, 4, 6, 2 }, // -X
                new[] { 1, 3, 7, 5 }, // +X
                new[] { 0, 1, 5, 4 }, // -Y
                new[] { 2, 6, 7, 3 }, // +Y
                new[] { 0, 2, 3, 1 }, // -Z
                new[] { 4, 5, 7, 6 }  // +Z
            };

            var vertices = new List<Float3>();
            foreach (var f in faces)
            {
                vertices.Add(c[f[0]]);
                vertices.Add(c[f[1]]);
                vertices.Add(c[f[2]]);
                vertices.Add(c[f[0]]);
                vertices.Add(c[f[2]]);
                vertices.Add(c[f[3]]);
            }
            return new Mesh3D { Vertices = vertices.ToArray(), Topology = Mesh3D.PrimitiveTopology.TriangleList };
        }
    }
}
