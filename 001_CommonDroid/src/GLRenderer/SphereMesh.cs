/*
 * Builds a unit sphere as a grid of rings and segments, uploads it into a vertex buffer and a
 * 16-bit index buffer in the constructor, and draws it with one indexed call; Dispose drops both
 * buffers.
 */
namespace Common.Droid.GLRenderer;

using System;
using System.Collections.Generic;
using OpenTK.Graphics.ES30;

using static ExtensionMethods;

/// <summary>
/// A unit sphere around the origin (latitude/longitude grid) for the 360° photo renderer: vertex
/// positions (three floats, attribute 0) and triangle indices (16 bits).
/// </summary>
class SphereMesh : IDisposable
{
    const int Rings = 32;
    const int Segments = 64;

    Mesh.VertexBuffer VertexBuffer;
    Mesh.IndexBuffer IndexBuffer;

    public SphereMesh()
    {
        var vertices = new List<float>();
        // Both loops include their end value, so the seam and the poles get duplicate vertices: 33
        // rings of 65 give 2145 positions, within the range of 16-bit indices.
        for (int ring = 0; ring <= Rings; ring++)
        {
            double polar = Math.PI * ring / Rings;
            for (int segment = 0; segment <= Segments; segment++)
            {
                double azimuth = 2 * Math.PI * segment / Segments;
                vertices.Add((float)(Math.Sin(polar) * Math.Cos(azimuth)));
                // Y is the cosine of the polar angle, so ring 0 sits at Y = 1 and the last ring at
                // Y = -1.
                vertices.Add((float)Math.Cos(polar));
                vertices.Add((float)(Math.Sin(polar) * Math.Sin(azimuth)));
            }
        }

        var triangles = new List<ushort>();
        for (int ring = 0; ring < Rings; ring++)
        {
            for (int segment = 0; segment < Segments; segment++)
            {
                // a is a vertex on this ring and b the one below it; each cell yields two
                // triangles, 32 × 64 × 2 = 4096 in all.
                var a = (ushort)(ring * (Segments + 1) + segment);
                var b = (ushort)(a + Segments + 1);
                triangles.AddRange(new[] { a, b, (ushort)(a + 1), (ushort)(a + 1), b, (ushort)(b + 1) });
            }
        }

        VertexBuffer = new Mesh.VertexBuffer(vertices.ToByteArray()) { VertexAttribPointerType = VertexAttribPointerType.Float, Stride = 3 * sizeof(float), Size = 3 };
        IndexBuffer = new Mesh.IndexBuffer(triangles.ToByteArray(), triangles.Count);
    }

    public void Draw()
    {
        VertexBuffer.Bind();
        IndexBuffer.Bind();
        GL.DrawElements(BeginMode.Triangles, IndexBuffer.Count, DrawElementsType.UnsignedShort, IntPtr.Zero);
    }

    public void Dispose()
    {
        VertexBuffer?.Dispose();
        IndexBuffer?.Dispose();
        VertexBuffer = null;
        IndexBuffer = null;
    }
}
