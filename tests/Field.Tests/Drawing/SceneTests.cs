/*
 * Exercises the 3D scene code against real files: a node's visibility mask turned into index
 * ranges read from binary buffers, a lookup grid choosing which meshes a pick ray can reach, and a
 * height map reading a greyscale image. xUnit makes a new instance for each test, so each test
 * gets its own temporary folder from the constructor. Write puts buffers or images in that folder
 * and returns their full path, and Dispose deletes the folder with everything in it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BimServer.Rendering;
using BimServer.Shared;
using Common.BimEngine;
using RalsaRo.Geometry3D;
using Xunit;

namespace Field.Tests.Drawing
{
    public class SceneTests : IDisposable
    {
        readonly string _dir = Path.Combine(Path.GetTempPath(), "a5-scene-" + Guid.NewGuid().ToString("N"));

        public SceneTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        string Write(string name, byte[] bytes)
        {
            var path = Path.Combine(_dir, name);
            File.WriteAllBytes(path, bytes);
            return path;
        }

        [Fact]
        public void TheMaskLeavesHiddenElementsOutOfANodesDrawRanges()
        {
            // Four triangles over eight vertices; vertex IDs are local element IDs (colour index
            // in the top byte), made global by the node's IDOffset of 10.
            var indices = new ushort[] { 0, 1, 2, 1, 2, 3, 4, 5, 6, 5, 6, 7 };
            // OR-ing in 3 << 24 sets the top byte while the low bits stay 1 or 2, which IDOffset
            // 10 turns into global elements 11 and 12.
            var vertexIDs = new[] { 1, 1, 1, 1, 2, 2, 2, 2 }.Select(id => id | (3 << 24)).ToArray();
            // The ushort indices and int IDs are copied as raw bytes, two and four per value, so
            // each DataSet's Size counts bytes while Count counts values.
            var indexBytes = new byte[indices.Length * 2];
            Buffer.BlockCopy(indices, 0, indexBytes, 0, indexBytes.Length);
            var idBytes = new byte[vertexIDs.Length * 4];
            Buffer.BlockCopy(vertexIDs, 0, idBytes, 0, idBytes.Length);
            var node = new SlimNode
            {
                IDOffset = 10,
                GeometryMode = SlimNodeGeometryMode.Trianglestrip,
                IndexBuffer = new DataSet { File = Write("i.bin", indexBytes), Size = indexBytes.Length, Count = indices.Length },
                VertexIDBuffer = new DataSet { File = Write("v.bin", idBytes), Size = idBytes.Length, Count = vertexIDs.Length },
            };
            // Sixteen entries cover global IDs 0 to 15, and a top byte of 0xFF leaves every
            // element shown.
            var mask = Enumerable.Repeat(0xFF000000u, 16).ToArray();
            var nodes = new List<SlimNode> { node };

            SlimNode.UpdateMask(nodes, mask);
            // With nothing hidden, the ranges stay null.
            Assert.Null(node.VisibleIndexRanges);

            // A top byte of 0 hides global element 12: its two triangles (indices 6..12) go.
            mask[12] = 0x00FFFFFF;
            SlimNode.UpdateMask(nodes, mask);
            // Only the first six indices, those of element 11, are still drawn.
            Assert.Equal(new[] { 0, 6 }, node.VisibleIndexRanges);

            // Hiding element 11 as well gives an empty list, not null, so nothing of the node is
            // drawn.
            mask[11] = 0;
            SlimNode.UpdateMask(nodes, mask);
            Assert.Empty(node.VisibleIndexRanges);
        }

        [Theory]
        [InlineData(100, new[] { 1, 2 })]
        [InlineData(10, new[] { 1 })]
        public void APickRayOnlyTestsTheMeshesWhoseBoxesItCrosses(double maxDistance, int[] expected)
        {
            // Every box is a unit cube: mesh 1 at x 2..3 and mesh 2 at x 50..51 both contain the
            // ray's y 0.5 and z 0.5, while mesh 3 at z 30..31 lies off its path.
            SlimNode Node(int id, float x, float z) => new SlimNode { MeshID = id, WorldBoundingBox = new BoundingBox(new Float3(x, 0, z), new Float3(x + 1, 1, z + 1)) };
            var grid = new MeshLookupGrid(new List<SlimNode> { Node(1, 2, 0), Node(2, 50, 0), Node(3, 50, 30) });

            // The ray starts at x 0 heading toward +x, so a reach of 100 passes both boxes on its
            // line and a reach of 10 stops short of x 50. The IDs are sorted because their order
            // is not checked.
            var hits = grid.RayTraverse(new Double3(0, 0.5, 0.5), new Double3(1, 0, 0), maxDistance);

            Assert.Equal(expected, hits.OrderBy(id => id).ToArray());
        }

        [Fact]
        public void AHeightMapPutsADrawingPositionOnTheTerrain()
        {
            // A 2 x 1 greyscale image (uncompressed grey TGA, top row first): black at MINX,
            // white at MAXX.
            var tga = new byte[] { 0, 0, 3, 0, 0, 0, 0, 0, 0, 0, 0, 0, 2, 0, 1, 0, 8, 0x20, 0, 255 };
            Write("terrain.tga", tga);
            var properties = XElement.Parse("<HeightMap IMAGE=\"terrain.tga\" MINX=\"0\" MINZ=\"0\" MAXX=\"10\" MAXZ=\"10\" MINHEIGHT=\"100\" MAXHEIGHT=\"110\"/>");
            // The folder argument is where the image named by IMAGE is read from.
            var heightMap = new InfrastructureHeightMap(properties, _dir);

            // x = 5 lies halfway from MINX to MAXX and reads halfway from MINHEIGHT to MAXHEIGHT,
            // 105, while x = 20 lies past MAXX and gets the white end's 110.
            Assert.Equal(105, heightMap.GetPosition(new Double3(5, 0, 3)).Y, 6);
            Assert.Equal(110, heightMap.GetPosition(new Double3(20, 0, 3)).Y, 6);

            // Without its image the map can't give a height; the drawing view catches this.
            var missing = new InfrastructureHeightMap(properties);
            Assert.Throws<InfrastructureHeightMap.HeightMapNullException>(() => missing.GetPosition(Double3.Zero));
        }
    }
}
