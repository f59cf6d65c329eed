/*
 * Two standalone renderers, each compiling its own GLSL ES 3.00 program in its constructor,
 * caching uniform locations and owning its geometry. SphericalPhotoRenderer draws a photo texture
 * on a sphere seen from inside, turning each fragment's direction into longitude and latitude
 * texture coordinates. SiteWalkDiskRenderer builds a flat disk once and redraws it at many
 * positions by changing one uniform. Every render call runs Use first, which resets culling, depth
 * and blend state and switches program. Callers must therefore restore any GL state they need
 * afterwards.
 */
namespace Common.Droid.GLRenderer;

using System;
using System.Collections.Generic;
using System.IO.Compression;
using OpenTK.Graphics.ES30;
using RalsaRo.Geometry3D;
using Matrix4 = OpenTK.Matrix4;

using static ExtensionMethods;

class SphericalPhotoRenderer : IDisposable
{
    int Program;
    int World;
    int ViewProjection;
    int Position;
    int Normal;
    int Color;
    int Sampler;

    SphereMesh SphereMesh;

    public SphericalPhotoRenderer()
    {
        string vsource = @"#version 300 es

				layout (location = 0) in highp vec3 Position;
			    uniform highp mat4 ViewProjection;
			    uniform highp mat4 World;
			    out highp vec3 vNormal;

			    void main() {
				    vNormal = normalize(Position.xyz);
					gl_Position = ViewProjection * World * vec4(Position.xyz, 1.0);
				}

			";

        // atan gives -π..π, and multiplying by 1/(2π) then adding 0.5 maps it to 0..1. acos gives
        // 0..π, and multiplying by 1/π maps it to 0..1. The rgb output is premultiplied by texture
        // alpha and Color.a to suit the One, OneMinusSrcAlpha blend set in Use.
        string fsource = @"#version 300 es

				uniform sampler2D Sampler;
			    uniform highp vec4 Color;
			    in highp vec3 vNormal;
				out lowp vec4 FragColor;

			    void main()
			    {
				    // calculate the lat/lon based on world position
					highp float lon = atan(vNormal.z, vNormal.x) * 0.15915494309 + 0.5;
					highp float lat = acos(vNormal.y) * 0.31830988618;

					lowp vec4 lcolor = texture(Sampler, vec2(lon, lat));
					FragColor = vec4(lcolor.rgb * lcolor.a * Color.a, Color.a);
				}

			";

        Program = GLHelper.CreateProgram(vsource, fsource);
        Position = GL.GetUniformLocation(Program, "Position");
        ViewProjection = GL.GetUniformLocation(Program, "ViewProjection");
        World = GL.GetUniformLocation(Program, "World");
        Normal = GL.GetUniformLocation(Program, "Normal");
        Color = GL.GetUniformLocation(Program, "Color");
        Sampler = GL.GetUniformLocation(Program, "Sampler");


        SphereMesh = new SphereMesh();
    }

    public void Dispose()
    {
        try
        {
            SphereMesh?.Dispose();
            GLHelper.DeleteProgram(Program);
        }
        catch (Exception)
        {
        }
    }

    ~SphericalPhotoRenderer()
    {
        Dispose();
    }

    public void Use(Matrix4 viewProjection)
    {
        // Culling front faces keeps the inside of the sphere visible. With depth testing off, the
        // photo is drawn without any depth comparison.
        GL.Enable(EnableCap.CullFace);
        GL.CullFace(CullFaceMode.Front);
        GL.Disable(EnableCap.DepthTest);
        GL.Enable(EnableCap.Blend);
        GL.BlendFunc(BlendingFactorSrc.One, BlendingFactorDest.OneMinusSrcAlpha);
        GL.ColorMask(true, true, true, true);
        GL.DepthMask(true);

        GL.UseProgram(Program);
        GL.EnableVertexAttribArray(0);

        // Sampler reads unit 0, which Render activates before binding the texture.
        Set(Sampler, 0);
        Set(ViewProjection, viewProjection);
    }

    public void Render(Matrix4 viewProjection, Common.DependencyServices.Texture texture, OpenTK.Quaternion rotation, float scale = 1f, float alpha = 1f)
    {
        Use(viewProjection);
        GL.ActiveTexture(TextureUnit.Texture0);
        ((GLTexture)texture)?.Bind();
        var world = Matrix4.Rotate(rotation) * Matrix4.Scale(new OpenTK.Vector3(scale, scale, scale));
        Set(World, world);
        // The fragment shader reads only the alpha of this colour, which fades the whole photo.
        Set(Color, new Double4(0, 0, 0, alpha));

        SphereMesh.Draw();
    }

    public void Set(int handle, Matrix4 value, bool transpose = false)
    {
        GL.UniformMatrix4(handle, transpose, ref value);
    }

    public void Set(int handle, int value)
    {
        GL.Uniform1(handle, value);
    }

    public void Set(int handle, Double4 value)
    {
        var color = value.ToFloat4();
        GL.Uniform4(handle, color.X, color.Y, color.Z, color.W);
    }
}

class SiteWalkDiskRenderer : IDisposable
{
    int Program;
    int DiskColor;
    int ViewProjection;
    int PositionAndScale;

    Mesh.VertexBuffer VertexBuffer;
    Mesh.IndexBuffer IndexBuffer;

    public SiteWalkDiskRenderer()
    {
        // The vertex shader lays the 2D disk in the XZ plane at y = 0, scales it by
        // PositionAndScale.w and moves it to xyz. vR runs from 0 at the centre to 1 at the rim.
        string vsource = @"#version 300 es

			layout (location = 0) in highp vec2 aPosition;
		    uniform highp mat4 ViewProjection;
			uniform highp vec4 PositionAndScale;
			out lowp float vR;
			
			void main() 
			{
				vR = length(aPosition);
				vec3 position = vec3(aPosition.x, 0.0, aPosition.y) * PositionAndScale.w + PositionAndScale.xyz;
			    gl_Position = (ViewProjection * vec4(position.xyz, 1.0));
			}
			
			";

        // smoothstep blends toward dark grey 0.2 between 0.875 and 0.925 of the radius, which
        // draws a darker ring near the rim. Alpha comes from DiskColor and is blended with
        // SrcAlpha, so the output is not premultiplied.
        string fsource = @"#version 300 es

			uniform highp vec4 DiskColor;
			in lowp float vR;
			out lowp vec4 FragColor;
			
			void main()
			{
				lowp vec3 col = mix(DiskColor.rgb, vec3(.2), smoothstep(0.875,.925,vR));
				FragColor = vec4(col.rgb, DiskColor.a);
			}

			";

        Program = GLHelper.CreateProgram(vsource, fsource, attribs: new[] { "aPosition" });
        DiskColor = GL.GetUniformLocation(Program, "DiskColor");
        ViewProjection = GL.GetUniformLocation(Program, "ViewProjection");
        PositionAndScale = GL.GetUniformLocation(Program, "PositionAndScale");

        (byte[] positions, byte[] indices, int count) = CreateDisk(4);
        VertexBuffer = new Mesh.VertexBuffer(positions) { VertexAttribPointerType = VertexAttribPointerType.Float, Stride = 2 * sizeof(float), Size = 2 };
        IndexBuffer = new Mesh.IndexBuffer(indices, count);
    }

    public void Use(Matrix4 viewProjection)
    {
        GL.Disable(EnableCap.CullFace);
        GL.Disable(EnableCap.DepthTest);
        GL.Enable(EnableCap.Blend);
        GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
        GL.ColorMask(true, true, true, true);
        GL.DepthMask(true);

        GL.UseProgram(Program);
        GL.EnableVertexAttribArray(0);

        Set(ViewProjection, viewProjection);
    }

    /// <summary>
    ///     Makes a unit disk with centre in (0,0,0) and radius 1, with <paramref name = "divisions" /> divisions.
    /// </summary>
    public (byte[] positions, byte[] indices, int Count) CreateDisk(int divisions)
    {
        // For divisions 4, iterations = 3 * 16 = 48 rim vertices.
        double iterations = 3 * Math.Pow(2, divisions);

        // angle between each division
        double angleUnit = Math.PI * 2 / iterations;

        // The centre vertex comes first, so rim vertex i has index i + 1.
        var vertices = new List<float> { 0f, 0f };
        var triangles = new List<ushort>();

        for (ushort i = 0; i < iterations; i++)
        {
            // unit step multiplied by current step
            double ang = angleUnit * i;
            var sin = (float) Math.Sin(ang);
            var cos = (float) Math.Cos(ang);

            // sin goes to x and cos to y, so angle 0 lies at (0, 1).
            vertices.Add(sin);
            vertices.Add(cos);
            triangles.Add(0);
            triangles.Add((ushort) (i + 1)); //++ is required
            // Wraps the last triangle back to the first rim vertex: for i = 47 of 48 it gives (0,
            // 48, 1).
            triangles.Add((ushort) ((i + 1) % ((ushort) iterations) + 1));
        }

        byte[] vertexFloats = vertices.ToByteArray();
        byte[] positionIndices = triangles.ToByteArray();
        // Count is the index count, three per rim vertex, so 144 for divisions 4. Indices are
        // ushort, so every vertex index must fit in 16 bits.
        return (vertexFloats, positionIndices, triangles.Count);
    }

    public void RenderDisks(Matrix4 viewProjection, List<Double3> positions, double scale, Double4 color)
    {
        Use(viewProjection);
        Set(DiskColor, color);

        VertexBuffer.Bind();
        IndexBuffer.Bind();

        // Geometry is bound once, and each disk changes only the PositionAndScale uniform before
        // its draw. An empty list still sets state but draws nothing.
        foreach (var p in positions)
        {
            Set(PositionAndScale, new Double4(p, scale));
            GL.DrawElements(BeginMode.Triangles, IndexBuffer.Count, DrawElementsType.UnsignedShort, IntPtr.Zero);
        }
    }


    public void Set(int handle, Double4 value)
    {
        var color = value.ToFloat4();
        GL.Uniform4(handle, color.X, color.Y, color.Z, color.W);
    }

    public void Set(int handle, Matrix4 value, bool transpose = false)
    {
        GL.UniformMatrix4(handle, transpose, ref value);
    }

    /// <summary>
    /// Exceptions are swallowed, so a call from the finalizer cannot throw.
    /// </summary>
    public void Dispose()
    {
        try
        {
            VertexBuffer.Dispose();
            IndexBuffer.Dispose();
            GLHelper.DeleteProgram(Program);
        }
        catch 
        {
        }
    }

    ~SiteWalkDiskRenderer()
    {
        Dispose();
    }
}
