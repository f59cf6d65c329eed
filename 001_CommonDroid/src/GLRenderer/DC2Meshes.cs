/*
 * Turns DC2 mesh and table data into OpenGL ES 3 GPU objects when they are first needed. The
 * extension methods dispatch on the mesh type and create a matching Mesh subclass or GPUTables
 * only while the target field is null. Each Mesh subclass uploads its byte data into GL buffers or
 * textures in its constructor. Its Draw method binds those objects and issues one draw call. The
 * constructors make GL calls, so they need a current GL context. Table textures use fixed units,
 * and Draw relies on the shader reading the same units.
 */
namespace Common.Droid.GLRenderer;

using System;
using System.IO;
using BimServer.Rendering.DC2;
using OpenTK.Graphics.ES30;
using static ExtensionMethods;
using ExifLib;
using Common.DependencyServices;

public static class DC2NodeExtensions
{
    /// <summary>
    /// Picks the overload by runtime type. A MeshBase of any other type matches no case and is left
    /// without GPU buffers.
    /// </summary>
    internal static void LoadGPUMesh(this MeshBase mesh)
    {
        switch (mesh)
        {
            case LineMesh lMesh:
                LoadGPUMesh(lMesh);
                break;
            case FaceMesh fMesh:
                LoadGPUMesh(fMesh);
                break;
            case InstancedGlyphMesh iMesh:
                LoadGPUMesh(iMesh);
                break;
            case TextureMesh tMesh:
                LoadGPUMesh(tMesh);
                break;
        }
    }
    
    /// <summary>
    /// Each overload builds its GPU object only while GPUBuffers is null, so later calls reuse the
    /// first upload instead of allocating new GL objects.
    /// </summary>
    internal static void LoadGPUMesh(this FaceMesh mesh)
    {
        if (mesh.GPUBuffers == null)
        {
            mesh.GPUBuffers = new IndexedMeshWithVertexBufferTableExpanded(mesh.PositionsAndTableIndices, mesh.Indices, mesh.QuadVertexCount);
        }
    }

    internal static void LoadGPUMesh(this LineMesh mesh)
    {
        if (mesh.GPUBuffers == null)
        {
            mesh.GPUBuffers = new NonIndexedMesh(mesh.PositionsAndTableIndices);
        }
    }

    /// <summary>
    /// A glyph mesh with zero positions is skipped and keeps a null GPUBuffers, so anything drawing
    /// it must tolerate that.
    /// </summary>
    internal static void LoadGPUMesh(this InstancedGlyphMesh mesh)
    {
        if (mesh.GlyphMesh.Positions.Size > 0)
        {
            if (mesh.GPUBuffers == null)
            {
                mesh.GPUBuffers = new IndexedInstancedMesh(mesh, mesh.Instances);
            }
        }
    }

    internal static void LoadGPUMesh(this TextureMesh mesh)
    {
        if (mesh.GPUBuffers == null)
        {
            mesh.GPUBuffers = new TexturedMesh(mesh.Positions, mesh.Indices, mesh.TexCoords, mesh.TextureStream);
        }
    }

    /// <summary>
    /// Mesh groups get colour and depth tables only. The TextGroup overload below also uploads
    /// scaled rotations.
    /// </summary>
    internal static void LoadGPUTables(this MeshGroup mesh)
    {
        if (mesh.GPUTables == null)
        {
            mesh.GPUTables = new GPUTables(mesh.Depths, mesh.Colors);
        }
    }

    internal static void LoadGPUTables(this TextGroup mesh)
    {
        if (mesh.GPUTables == null)
        {
            mesh.GPUTables = new GPUTables(mesh.Depths, mesh.Colors, mesh.ScaledRotations);
        }
    }
}

/// <summary>
/// Base for GPU meshes: subclasses fill the buffers they need in their constructors, and Draw binds
/// them and issues one GL draw call.
/// </summary>
public abstract class Mesh : IDC2GPU, IDisposable
{
    internal TextureWrapper Texture;
    internal VertexBuffer PositionsBuffer;
    /// <summary>
    /// Holds per-instance data in IndexedInstancedMesh but texture coordinates in TexturedMesh.
    /// </summary>
    internal VertexBuffer InstanceBuffer;
    internal IndexBuffer IndicesBuffer;

    public abstract void Draw();

    /// <summary>
    /// The finalizer reuses Dispose. Because Dispose nulls every field, a repeated call finds
    /// nothing left to release.
    /// </summary>
    ~Mesh()
    {
        Dispose();
    }

    public virtual void Dispose()
    {
        PositionsBuffer?.Dispose();
        PositionsBuffer = null;
        
        InstanceBuffer?.Dispose();
        InstanceBuffer = null;
        
        IndicesBuffer?.Dispose();
        IndicesBuffer = null;

        Texture?.Dispose();
        Texture = null;
    }

    /// <summary>
    /// Uploads the data once at construction with StaticDraw and leaves the buffer bound to its
    /// target.
    /// </summary>
    internal class Buffer
    {
        readonly int Handle;
        readonly BufferTarget Target;

        internal Buffer(byte[] data, BufferTarget target)
        {
            GL.GenBuffers(1, out Handle);
            GL.BindBuffer(target, Handle);
            GL.BufferData(target, new IntPtr(data.Length), data, BufferUsage.StaticDraw);
            Target = target;
        }

        public virtual void Bind()
        {
            GL.BindBuffer(Target, Handle);
        }

        /// <summary>
        /// Deletion goes through GLDisposeQueue with this handle rather than calling GL directly.
        /// </summary>
        public void Dispose()
        {
            GLDisposeQueue.DeleteBuffers(new[] { Handle });
        }
    }

    internal class IndexBuffer : Buffer
    {
        /// <summary>
        /// The number of indices to draw, not the byte length of the data.
        /// </summary>
        public int Count;

        public IndexBuffer(byte[] data, int count) : base(data, BufferTarget.ElementArrayBuffer)
        {
            Count = count;
        }
    }
    
    internal class VertexBuffer : Buffer
    {
        /// <summary>
        /// Only one of the two type fields is expected to be set. Bind uses VertexAttribPointerType
        /// when it is nonzero and the integer type otherwise.
        /// </summary>
        public VertexAttribPointerType VertexAttribPointerType;
        public VertexAttribIntegerType VertexAttribIntegerType;
        public int Index;
        public int Size;
        public int Stride;
        public int Offset;
        /// <summary>
        /// The Draw methods pass this as the vertex or instance count of the draw call.
        /// </summary>
        public int InstanceCount;
        public bool Normalized;

        public VertexBuffer(byte[] data) : base(data, BufferTarget.ArrayBuffer) { }

        public override void Bind()
        {
            base.Bind();

            // Zero is the enum default, so a buffer whose float type was never assigned takes the
            // integer path. That path passes uint values to integer shader inputs unconverted.
            if (VertexAttribPointerType != 0)
            {
                GL.VertexAttribPointer(Index, Size, VertexAttribPointerType, Normalized, Stride, Offset);
            }
            else
            {
                // Bind sets the pointer for Index but does not enable that attribute array.
                // Enabling it is left to the caller.
                GL.VertexAttribIPointer(Index, Size, VertexAttribIntegerType, Stride, new IntPtr(Offset));
            }
        }
    }
}

/// <summary>
/// Line mesh: each vertex carries two unsigned ints at attribute 0, and DrawArrays in Lines mode
/// pairs consecutive vertices, so 6 vertices give 3 segments.
/// </summary>
class NonIndexedMesh : Mesh
{
    internal NonIndexedMesh(StreamedDataSet positionsAndTableIndices)
    {
        PositionsBuffer = new VertexBuffer(positionsAndTableIndices.GetBuffer())
        {
            VertexAttribIntegerType = VertexAttribIntegerType.UnsignedInt,
            InstanceCount = positionsAndTableIndices.Count,
            Stride = positionsAndTableIndices.Stride,
            Size = 2
        };
    }

    public override void Draw()
    {
        if (PositionsBuffer == null) return;
        PositionsBuffer.Bind();
        GL.DrawArrays(BeginMode.Lines, 0, PositionsBuffer.InstanceCount);
        // Unbinding the array buffer means later buffer calls do not target this buffer.
        GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
    }
}

/// <summary>
/// Face mesh: the vertex stream holds only the 32-bit indices, one uint per vertex at attribute 0.
/// The positions and table indices go into an RG32UI texture on unit 3.
/// </summary>
class IndexedMeshWithVertexBufferTableExpanded : Mesh
{
    TextureWrapper _positionsTable;
    public readonly uint QuadVertexCount;

    internal IndexedMeshWithVertexBufferTableExpanded(StreamedDataSet positionsAndTableIndices, StreamedDataSet indices, uint quadVertexCount)
    {
        // force32Bit makes every index 4 bytes, so Stride 4 and the UnsignedInt attribute type
        // match the data.
        PositionsBuffer = new VertexBuffer(indices.GetBuffer(force32Bit: true))
        {
            VertexAttribIntegerType = VertexAttribIntegerType.UnsignedInt,
            Stride = 4,
            InstanceCount = indices.Count,
            Size = 1
        };

        _positionsTable = new TextureWrapper(positionsAndTableIndices,
            TextureUnit.Texture3,
            All.Rg32ui,
            All.RgInteger,
            All.UnsignedInt);
        QuadVertexCount = quadVertexCount;
    }

    public override void Draw()
    {
        if (PositionsBuffer == null || _positionsTable == null) return;
        _positionsTable.Bind();
        PositionsBuffer.Bind();
            
        // Draws one vertex per index as triangles, so 300 indices give 100 triangles.
        GL.DrawArrays(BeginMode.Triangles, 0, PositionsBuffer.InstanceCount);
        GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
    }

    public override void Dispose()
    {
        _positionsTable?.Dispose();
        _positionsTable = null;
        base.Dispose();
    }
}

class IndexedInstancedMesh : Mesh
{
    internal IndexedInstancedMesh(
        InstancedGlyphMesh instancedGlyphMesh,
        StreamedDataSet instances
    )
    {
        // Normalized unsigned shorts reach the shader scaled to 0..1, so 65535 becomes 1.0.
        PositionsBuffer = new VertexBuffer(instancedGlyphMesh.GlyphMesh.Positions.GetBuffer())
        {
            VertexAttribPointerType = VertexAttribPointerType.UnsignedShort,
            Stride = instancedGlyphMesh.GlyphMesh.Positions.Stride,
            Normalized = true,
            Index = 0,
            Size = 2
        };

        // Per-instance data: two uints per instance at attribute 1.
        InstanceBuffer = new VertexBuffer(instances.GetBuffer())
        {
            VertexAttribIntegerType = VertexAttribIntegerType.UnsignedInt,
            InstanceCount = instances.Count,
            Stride = instances.Stride,
            Index = 1,
            Size = 2
        };

        IndicesBuffer = new IndexBuffer(instancedGlyphMesh.GlyphMesh.Indices.GetBuffer(), 
            instancedGlyphMesh.GlyphMesh.Indices.Count);
    }

    public override void Draw()
    {
        if (PositionsBuffer == null || InstanceBuffer == null || IndicesBuffer == null) return;
        PositionsBuffer.Bind();
        InstanceBuffer.Bind();
        IndicesBuffer.Bind();
        // Divisor 1 advances attribute 1 once per instance instead of once per vertex. The divisor
        // is reset to 0 after drawing so later draws read attribute 1 per vertex again.
        GL.VertexAttribDivisor(InstanceBuffer.Index, 1);
        
        // Indices are read as 16-bit, so the glyph index data must hold unsigned shorts.
        GL.DrawElementsInstanced(PrimitiveType.Triangles, IndicesBuffer.Count, DrawElementsType.UnsignedShort,
            IntPtr.Zero, InstanceBuffer.InstanceCount);
        GL.VertexAttribDivisor(1, 0);
        GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
        GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
    }
}

/// <summary>
/// Textured triangle mesh: three floats per position at attribute 0, two floats per texture
/// coordinate at attribute 1, and 16-bit indices.
/// </summary>
public class TexturedMesh : Mesh
{
    public TexturedMesh(
        StreamedDataSet positions,
        StreamedDataSet indices,
        StreamedDataSet texCoords,
        Stream textureStream
    )
    {
        Texture = new TextureWrapper(textureStream);
        
        PositionsBuffer = new VertexBuffer(positions.GetBuffer())
        {
            VertexAttribPointerType = VertexAttribPointerType.Float,
            Stride = positions.Stride,
            Index = 0,
            Size = 3
        };
        
        InstanceBuffer = new VertexBuffer(texCoords.GetBuffer())
        {
            VertexAttribPointerType = VertexAttribPointerType.Float,
            Stride = texCoords.Stride,
            Index = 1,
            Size = 2
        };
        
        IndicesBuffer = new IndexBuffer(indices.GetBuffer(), indices.Count);
    }

    public override void Draw()
    {
        // If any resource is missing, the draw is skipped without error.
        if (PositionsBuffer == null || InstanceBuffer == null || IndicesBuffer == null || Texture == null) return;
        Texture.Bind();
        PositionsBuffer.Bind();
        InstanceBuffer.Bind();
        IndicesBuffer.Bind();

        GL.DrawElements(BeginMode.Triangles, 
            IndicesBuffer.Count, 
            DrawElementsType.UnsignedShort, 
            IntPtr.Zero);
            
        GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
        GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
    }
}

/// <summary>
/// Per-group lookup tables uploaded as textures on fixed units: colours as RGBA8 on unit 1, depths
/// as R16UI on unit 2 and, when given, scaled rotations as RG32F on unit 3. Unit 3 is also the unit
/// the face mesh's position table uses.
/// </summary>
public class GPUTables : IDC2GPU, IDisposable
{
    TextureWrapper _colorTexture;
    TextureWrapper _depthTexture;
    TextureWrapper _scaledRotationsTexture;

    public GPUTables(StreamedDataSet depths, StreamedDataSet colors, StreamedDataSet scaledRotations = null)
    {
        _colorTexture = new TextureWrapper(colors,
            TextureUnit.Texture1, All.Rgba, All.Rgba, All.UnsignedByte);

        _depthTexture = new TextureWrapper(depths,
            TextureUnit.Texture2, All.R16ui, All.RedInteger, All.UnsignedShort);

        if (scaledRotations != null)
        {
            _scaledRotationsTexture = new TextureWrapper(scaledRotations,
                TextureUnit.Texture3, All.Rg32f, All.Rg, All.Float);
        }
    }

    public void BindTextures()
    {
        // If the colour or depth texture is missing, nothing is bound, not even the optional
        // rotations.
        if (_colorTexture == null || _depthTexture == null) return;
        _colorTexture.Bind();
        _depthTexture.Bind();
        _scaledRotationsTexture?.Bind();
    }

    public void UnbindTextures()
    {
        // glBindTexture acts only on the active texture unit, so textures bound on other units
        // stay bound.
        GL.BindTexture(TextureTarget.Texture2D, 0);
    }

    public void Dispose()
    {
        _colorTexture?.Dispose();
        _colorTexture = null;
        _depthTexture?.Dispose();
        _depthTexture = null;
        _scaledRotationsTexture?.Dispose();
        _scaledRotationsTexture = null;
    }
}
