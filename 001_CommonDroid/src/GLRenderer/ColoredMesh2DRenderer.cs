/*
 * Draws batches of 2D colored meshes with OpenGL ES. The constructor compiles the shader programs.
 * UploadGPUMesh turns a CPU mesh into a GPU mesh that holds buffer handles; for meshes without
 * vertex attributes it packs the points into a float texture, which the circle or line shaders
 * then read. Render moves a grid-textured mesh to the end of the array, then walks the array. It
 * switches program, topology, texture, transform and color only when they change, and draws from
 * GPU buffers or from pinned client arrays.
 */
using Android.Media;
using Android.Widget;
using Common.DependencyServices;
using Common.Droid.Utilities;
using Common.Resources;
using RalsaRo.Geometry2D;
using RalsaRo.Geometry3D;
using OpenTK.Graphics.ES20;
using GL30 = OpenTK.Graphics.ES30.GL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Runtime.InteropServices;
using Vulkan;

namespace Common.Droid.GLRenderer
{
	class ColoredMesh2DRenderer : IDisposable
	{
		/// <summary>
		/// GPU-side mesh. IsCircles and IsLines make Render pick the point-texture shaders. Dispose
		/// passes all three handles to GLDisposeQueue, including zero for any buffer that was never
		/// created; the disposed flag turns every later call into a no-op.
		/// </summary>
		class Colored2DMeshGL : Colored2DMeshGPU
		{
			public int VBOHandle;
			public int TexCoordVBOHandle;
			public int IboHandle;
			public bool IsCircles;
			public bool IsLines;
			public bool Uploaded;

			bool disposed = false;
			public override void Dispose()
			{
				if (!this.disposed)
				{
					this.disposed = true;
					GLDisposeQueue.DeleteBuffers(new[] { VBOHandle, TexCoordVBOHandle, IboHandle });
				}
			}

			/// <summary>
			/// Queues the buffers for deletion even when the owner never calls Dispose.
			/// </summary>
			~Colored2DMeshGL()
			{
				if (!this.disposed)
				{
					Dispose();
				}
			}
		}

		int program;
		int programTex;
		int programSDF;
		int programExternalTex;

		int circleProgram;
		int lineProgram;
		/// <summary>
		/// colorHandle, borderHandle and texsizeHandle are re-queried in Render on every program
		/// switch. clipSizeHandle, vertexCountHandle and thicknessHandle keep the circle and line
		/// program locations found in the constructor.
		/// </summary>
		int colorHandle;
		int borderHandle;
		int texsizeHandle;
		int clipSizeHandle;
		int vertexCountHandle;
		int thicknessHandle;

		public ColoredMesh2DRenderer()
		{
			// Applies the 3x3 2D transform to xy and maps z to clip depth as -1 + z, so z = 0
			// lands on the near plane.
			const string vs = @"attribute highp vec3 vPosition;
uniform mat3 transform;
void main()
{
vec3 transformed = transform * vec3(vPosition.xy, 1.0);
gl_Position = vec4(transformed.xy, -1.0 + vPosition.z, 1.0);
}
";
			const string fs = @"uniform lowp vec4 color;
void main()
{
gl_FragColor =  color;
}
";

			// Each circle is six attribute-less vertices (two triangles). gl_VertexID / 6 selects
			// a texel in a 512-wide position texture, and gl_VertexID % 6 selects a corner.
			// Example: vertex 3077 is circle 512 at texel (0, 1), corner 5 = (1, -1). The centre
			// is scaled by ClipSize before the unit offset is added.
			const string vsCircle = @"#version 300 es
				vec2 VertexOffsets[6] = vec2[]
				(
					vec2(-1.0, 1.0), vec2(-1.0, -1.0), vec2(1.0, -1.0),
					vec2(-1.0, 1.0), vec2(1.0, 1.0), vec2(1.0, -1.0)
				);
				uniform highp sampler2D PositionsTexture;
				out vec2 VertexOffset;
				uniform mat3 transform;
				uniform vec2 ClipSize;
				#define MAX_TEXTURE_WIDTH 512
				#define TEXCOORDS(vertexId) ivec2(int(vertexId) % int(MAX_TEXTURE_WIDTH), int(vertexId) / int(MAX_TEXTURE_WIDTH))
				#define POSITIONS(texture, texCoords) texelFetch(texture, texCoords, 0)
				void main() 
				{
					vec3 position = vec3(POSITIONS(PositionsTexture, TEXCOORDS(gl_VertexID / 6)).xy, 1.0);
					VertexOffset = VertexOffsets[gl_VertexID % 6];
					gl_Position = vec4((transform * vec3(position.xy * ClipSize + VertexOffset, 1.0)).xy, -1.0 + position.z, 1.0);
				}";

			// Discards fragments outside the unit disk. A squared distance above 0.64 (radius 0.8)
			// takes the border color, so the outer fifth of the radius is border.
			const string fsCircle = @"#version 300 es
				precision lowp float;
				in highp vec2 VertexOffset;
				out vec4 OutColor;
				uniform vec4 color;
				uniform vec4 borderColor;
				#define SQUARE_NORM_2D(vector) dot(vector, vector)
				void main() 
				{
					float distanceSquared = SQUARE_NORM_2D(VertexOffset);
					if (distanceSquared > 1.0) 
						discard;
					else
						OutColor = distanceSquared > 0.64 ? borderColor : color;
				}";

			// Each node is fetched twice (gl_VertexID >> 1), and the two copies are pushed to
			// opposite sides: even IDs by -1, odd by +1. Channel w is -1 for open paths, or the
			// index of the node that closes the path. Middle nodes are shifted along the backward
			// direction by thickness * tan(half angle) to form a miter. Near a reversal (cos <=
			// -0.8) the shift is fixed at 0.6 / 0.2 = 3 thicknesses; a right angle gives tan = 1.
			// Offsets are applied before the transform, and z is used as clip depth unchanged.
			const string vsLine = @"#version 300 es
precision highp float;
uniform highp sampler2D PositionsTexture;
uniform mat3 transform;
uniform int VertexCount;
uniform float Thickness;
#define INDEX_TO_SIGN(index) (2 * (index & 1) - 1)
#define EPSILON 1e-20
#define EPSILON_BIG 2e-1
#define MAX_TEXTURE_WIDTH 512
#define TEXCOORDS(vertexId) ivec2(int(vertexId) % int(MAX_TEXTURE_WIDTH), int(vertexId) / int(MAX_TEXTURE_WIDTH))
#define POSITIONS(texture, texCoords) texelFetch(texture, texCoords, 0)
void main()
{
float thickness = Thickness;
int lastIndex = VertexCount - 1;
int vertexId = gl_VertexID >> 1;
vec2 direction = vec2(0.0);
vec2 positionShift = vec2(0.0);
vec4 position = POSITIONS(PositionsTexture, TEXCOORDS(vertexId));
gl_Position = vec4(position.xy, position.z, 1.0);
ivec2 texCoordsDec1 = TEXCOORDS(vertexId - 1);
ivec2 texCoordsInc1 = TEXCOORDS(vertexId + 1);
if (position.w < EPSILON && (vertexId == 0 || abs(position.w) < EPSILON || distance(position.xy, POSITIONS(PositionsTexture, texCoordsDec1).xy) < EPSILON)) // Line starting node
direction = normalize(POSITIONS(PositionsTexture, texCoordsInc1).xy - position.xy);
else if (position.w < 0.0 && (vertexId == lastIndex || distance(position.xy, POSITIONS(PositionsTexture, texCoordsInc1).xy) < EPSILON)) // Line ending node
direction = normalize(position.xy - POSITIONS(PositionsTexture, texCoordsDec1).xy);
else // middle nodes
{
int forwardNodeIndex = vertexId + 1;
int backwardNodeIndex = vertexId - 1;
if (position.w >= 0.0)
{
if (int(position.w) > vertexId)
backwardNodeIndex = int(position.w);
else
forwardNodeIndex = int(position.w);
}
ivec2 texCoordsForwardNode = TEXCOORDS(forwardNodeIndex);
ivec2 texCoordsBackwardNode = TEXCOORDS(backwardNodeIndex);
vec2 forwardDirection = normalize(POSITIONS(PositionsTexture, texCoordsForwardNode).xy - position.xy);
vec2 backwardDirection = normalize(position.xy - POSITIONS(PositionsTexture, texCoordsBackwardNode).xy);
// Due to floating point errors the value can be outside [-1, 1] which would make a problem when calculating the halfThetaValue
float cosTheta = clamp(dot(forwardDirection, backwardDirection), -1.0, 1.0);
// Get the tangent of the half angle between the forward and backward directions
float tanHalfTheta = cosTheta > -1.0 + EPSILON_BIG ? sqrt(1.0 - cosTheta * cosTheta) / (cosTheta + 1.0) : sqrt(1.0 - (-1.0 + EPSILON_BIG) * (-1.0 + EPSILON_BIG)) / EPSILON_BIG;
// Calculate the determinant of the two directions which would be used to determine how the vertices need to move at the intersection of two lines.
float directionDeterminant = backwardDirection.x * forwardDirection.y - backwardDirection.y * forwardDirection.x;
direction = backwardDirection;
positionShift = (2.0 * step(0.0, directionDeterminant) - 1.0) * thickness * tanHalfTheta * backwardDirection;
}
// Calculate the normal to the direction.
direction = vec2(direction.y, -direction.x);
gl_Position.xy += (positionShift + thickness * direction) * float(INDEX_TO_SIGN(gl_VertexID));
gl_Position.xy = (transform * vec3(gl_Position.xy, 1.0)).xy;
}
";
			const string fsLine = @"#version 300 es
precision lowp float;
out vec4 OutColor;
uniform vec4 color;
void main() 
{
OutColor = color; 
}
";
			// Same as vs, but also passes the texture coordinates through.
			const string vs2 = @"attribute highp vec3 vPosition;
attribute highp vec2 vTexCoords;
uniform mat3 transform;
varying mediump vec2 tc;
void main()
{
vec3 transformed = transform * vec3(vPosition.xy, 1.0);
gl_Position = vec4(transformed.xy, -1.0 + vPosition.z, 1.0);
tc = vTexCoords;
}
";

			// Samples an external OES image; compiled only when the extension is reported.
			const string fs2ext = @"#extension GL_OES_EGL_image_external : require
uniform samplerExternalOES tex;
uniform lowp vec4 color;
varying mediump vec2 tc;
void main()
{
gl_FragColor =  color*texture2D(tex,tc);
}
";
			const string fsTex = @"uniform sampler2D tex;
uniform lowp vec4 color;
varying mediump vec2 tc;
void main()
{
gl_FragColor =  color*texture2D(tex,tc);
}
";



			// Defines USE_DERIV only where standard derivatives exist, which selects the edge
			// formula below.
			const string sdfExt = @"#ifdef GL_OES_standard_derivatives
#define USE_DERIV
#extension GL_OES_standard_derivatives : enable
#endif
";

			// Alpha is 0.5 plus the distance-field offset from 0.5, divided by 0.1 times the
			// screen-space texel rate when derivatives exist, or multiplied by 50 when they don't.
			// Example without derivatives: w = 0.49 gives 0.0 and is discarded. If the border
			// color has alpha above 0, texels with w < 0.9 take the border RGB and keep the
			// computed alpha.
			const string sdfSource = @"uniform sampler2D tex;
uniform lowp vec4 color;
uniform lowp vec4 borderColor;
uniform lowp vec2 texsize;
varying mediump  vec2 tc;
void main()
{
gl_FragColor = color * vec4(1.0,1.0,1.0,.5+(texture2D(tex, tc).w-.5)
#ifdef USE_DERIV
/(0.1*length(dFdx(tc*texsize))));
#else
*50.0);
#endif
if (gl_FragColor.w < 0.01)
	discard;
if (borderColor.w > 0.0 && texture2D(tex, tc).w < 0.9)
	gl_FragColor = vec4(borderColor.xyz, gl_FragColor.w);
}
";

			program = GLHelper.CreateProgram(vs, fs, false);
			programTex = GLHelper.CreateProgram(vs2, fsTex, false);
			programSDF = GLHelper.CreateProgram(vs2, sdfExt + sdfSource, false);
			circleProgram = GLHelper.CreateProgram(vsCircle, fsCircle, false);
			lineProgram = GLHelper.CreateProgram(vsLine, fsLine, false);
			// Left at 0 when the device lacks the external-image extension.
			programExternalTex = Renderer.Extensions.Contains("GL_OES_EGL_image_external") ? GLHelper.CreateProgram(vs2, fs2ext, false) : 0;

			// colorHandle and borderHandle are overwritten on Render's first program switch. The
			// last three lookups are the only place those uniforms are located.
			colorHandle = GL.GetUniformLocation(program, "color");
			borderHandle = GL.GetUniformLocation(program, "borderColor");
			clipSizeHandle = GL.GetUniformLocation(circleProgram, "ClipSize");
			vertexCountHandle = GL.GetUniformLocation(lineProgram, "VertexCount");
			thicknessHandle = GL.GetUniformLocation(lineProgram, "Thickness");
		}

		/// <summary>
		/// Deletes four programs and ignores any exception from deletion.
		/// </summary>
		public void Dispose()
		{
			try
			{
				GLHelper.DeleteProgram(program);
				GLHelper.DeleteProgram(programTex);
				GLHelper.DeleteProgram(programSDF);
				GLHelper.DeleteProgram(circleProgram);
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// Reorders the caller's array in place.
		/// </summary>
		public unsafe void Render(Colored2DMeshBase[] meshes, bool doDepthTest = false)
		{
			// Searches from the end for the highest-index mesh using a grid texture and swaps it
			// into the last slot so it draws last. Example: four meshes with the grid at index 1
			// swaps meshes[1] and meshes[3].
			if (meshes.Length > 1)
			{
				int num = meshes.Length - 1;
				Colored2DMeshBase mesh = meshes[num];
				for (int i = num; i >= 0; i--)
				{
					if (meshes[i].Texture?.Source == Resources.ResourceManager.GetResource(Resources.ResourceManager.Type.Grid) || meshes[i].Texture?.Source == Resources.ResourceManager.GetResource(Resources.ResourceManager.Type.WhiteAndGridTexture))
					{
						if (i != num)
						{
							meshes[num] = meshes[i];
							meshes[i] = mesh;
						}
						break;
					}
				}
			}
			// Position attribute 0 stays enabled for the pass. The circle and line branches
			// disable it around their draws and re-enable it afterwards.
			GL.EnableVertexAttribArray(0);
			GL.CullFace(CullFaceMode.FrontAndBack);
			var mode = BeginMode.Triangles;
			Colored2DMeshBase.PrimitiveTopology? topology = null;
			// Shadows the field. Starting at -1 forces a program switch, and full uniform setup,
			// for the first mesh.
			int program = -1;
			uint currentColor = 0;
			uint currentBorderColor = 0;
			Texture currentTexture = null;
			// Caches whether identity is already uploaded. It resets on program switch because
			// uniforms belong to each program.
			bool identityTransform = false;
			var transformHandle = -1;

			foreach (Colored2DMeshBase meshbase in meshes)
			{
				// Textured meshes use the SDF or plain textured program, and external OES textures
				// use the external program. The circle and line flags below override both choices.
				int newProgram = meshbase.Texture != null ? (meshbase.SdfMesh ? programSDF : programTex) : this.program;
				if (newProgram == programTex && ((GLTexture)meshbase.Texture).Target == TextureTarget.TextureExternalOes)
				{
					newProgram = programExternalTex;
				}

				var mesh = meshbase as Colored2DMesh;

				var meshGL = meshbase as Colored2DMeshGL;
				if (meshGL != null && meshGL.IsCircles)
				{
					newProgram = circleProgram;
				}

				if (meshGL != null && meshGL.IsLines)
				{
					newProgram = lineProgram;
				}

				// A new program needs fresh uniform locations. The sampler is set to unit 0 (the
				// subtraction yields 0). Attribute 1 is enabled only when the switching mesh has a
				// texture and vertex attributes.
				if (newProgram != program)
				{
					GL.UseProgram(newProgram);
					colorHandle = GL.GetUniformLocation(newProgram, "color");
					borderHandle = GL.GetUniformLocation(newProgram, "borderColor");
					texsizeHandle = GL.GetUniformLocation(newProgram, "texsize");
					transformHandle = GL.GetUniformLocation(newProgram, "transform");
					GL.ActiveTexture(TextureUnit.Texture0);
					var texHandle = GL.GetUniformLocation(newProgram, "tex");
					if (texHandle >= 0)
					{
						GL.Uniform1(texHandle, TextureUnit.Texture0 - TextureUnit.Texture0);
					}
					if (meshbase.Texture != null && (mesh == null || !mesh.HasNoVertexAttributes))
					{
						GL.EnableVertexAttribArray(1);
					}
					else
					{
						GL.DisableVertexAttribArray(1);
					}
					identityTransform = false;
				}

				// mode matters only for the DrawArrays paths; lines drawn from GPU point textures
				// always use triangle strips.
				if (meshbase.Topology != topology)
				{
					topology = meshbase.Topology;
					switch (topology)
					{
						case Colored2DMeshBase.PrimitiveTopology.Triangle:
							mode = BeginMode.Triangles;
							break;
						case Colored2DMeshBase.PrimitiveTopology.Line:
							mode = BeginMode.Lines;
							break;
						case Colored2DMeshBase.PrimitiveTopology.Point:
							mode = BeginMode.Points;
							break;
					}
				}

				if (meshbase.Topology == Colored2DMeshBase.PrimitiveTopology.Line)
				{
					// Scales the line width by PixelDensity to get GL line width.
					GL.LineWidth(Utils.PixelDensity * meshbase.LineWidth);
				}

				// Binds only when the texture changes; texsize for the SDF shader is uploaded at
				// bind time.
				if (meshbase.Texture != null && meshbase.Texture != currentTexture)
				{
					currentTexture = meshbase.Texture;
					((GLTexture)currentTexture).Bind();
					if (texsizeHandle >= 0)
					{
						GL.Uniform2(texsizeHandle, new OpenTK.Vector2(meshbase.Texture.Width, meshbase.Texture.Height));
					}
				}

				int vertexCount = 0;
				Float3x3? transform = null;
				var tris = false;
				GCHandle vertexPin = default(GCHandle);
				GCHandle texCoordPin = default(GCHandle);
				// GPU meshes read from their buffers at offset 0. CPU meshes pass pinned array
				// pointers, which stay pinned until after the draw because GL reads client memory
				// when drawing.
				if (meshGL != null)
				{
					vertexCount = meshGL.VertexCount;
					transform = meshGL.Transform;

					GL.BindBuffer(BufferTarget.ArrayBuffer, meshGL.VBOHandle);
					GL.VertexAttribPointer(0, 3, VertexAttribPointerType.Float, false, 0, 0);
					if (meshGL.Texture != null)
					{
						GL.BindBuffer(BufferTarget.ArrayBuffer, meshGL.TexCoordVBOHandle);
						GL.VertexAttribPointer(1, 2, VertexAttribPointerType.Float, false, 0, 0);
					}
				}
				else if (mesh != null)
				{
					vertexCount = mesh.TriangleVertices.Length;
					vertexPin = GCHandle.Alloc(mesh.TriangleVertices, GCHandleType.Pinned);
					fixed (Float3* ptr = mesh.TriangleVertices)
					{
						GL.VertexAttribPointer(0, 3, VertexAttribPointerType.Float, false, 0, new IntPtr(ptr));
						// tris is true when the first vertex has z < 1; it is false for every GPU
						// mesh.
						tris = (IntPtr)ptr != IntPtr.Zero && ptr->Z < 1f;
					}

					if (mesh.TextureCoords != null)
					{
						texCoordPin = GCHandle.Alloc(mesh.TextureCoords, GCHandleType.Pinned);
						fixed (Float2* ptr = mesh.TextureCoords)
						{
							GL.VertexAttribPointer(1, 2, VertexAttribPointerType.Float, false, 0, new IntPtr(ptr));
						}
					}

					// Only CPU meshes set borderColor here; circles upload their own border before
					// drawing.
					if (newProgram != program || mesh.BorderColor != currentBorderColor)
					{
						GL.Uniform4(borderHandle, UINTtoRGBA(mesh.BorderColor));
						currentBorderColor = mesh.BorderColor;
					}
				}
				if (transform != null)
				{

					var t = (Float3x3)transform;
					GL.UniformMatrix3(transformHandle, 1, false, t.ToArray());
					identityTransform = false;
				}
				else if (!identityTransform)
				{
					GL.UniformMatrix3(transformHandle, 1, false, Float3x3.Identity.ToArray());
					identityTransform = true;
				}

				var a = (meshbase.Color >> 24) & 0xFF;
				// With depth testing requested, only opaque (alpha 255) CPU meshes whose first
				// vertex z < 1 draw with LEQUAL; all others draw without depth testing.
				if (doDepthTest)
				{
					GL.Enable(EnableCap.DepthTest);
					if (a < 255)
					{
						GL.Disable(EnableCap.DepthTest);
					}
					else if (tris)
					{
						GL.DepthFunc(DepthFunction.Lequal);
					}
					else
					{
						GL.Disable(EnableCap.DepthTest);
					}
				}

				if (newProgram != program || meshbase.Color != currentColor)
				{
					GL.Uniform4(colorHandle, UINTtoRGBA(meshbase.Color));
					currentColor = meshbase.Color;
				}

				if (meshGL != null && meshGL.IsCircles)
				{
					GL.DisableVertexAttribArray(0);
					GL.DisableVertexAttribArray(1);
					GL.Uniform2(clipSizeHandle, meshGL.ClipSize.X, meshGL.ClipSize.Y);
					GL.Uniform4(borderHandle, UINTtoRGBA(meshbase.BorderColor));
					// Six vertices per circle; VertexCount holds the circle count.
					GL.DrawArrays(mode, 0, meshGL.VertexCount * 6);
					GL.EnableVertexAttribArray(0);
				}
				else if (meshGL != null && meshGL.IsLines)
				{
					// ClipSize is reused here: X carries the node count and Y the thickness.
					// uint.MaxValue entries restart the strip under fixed-index restart, and two
					// indices per node give vertexCount * 2.
					GL.BindBuffer(BufferTarget.ElementArrayBuffer, meshGL.IboHandle);
					GL.DisableVertexAttribArray(0);
					GL.DisableVertexAttribArray(1);
					GL.Uniform1(vertexCountHandle, (int)meshGL.ClipSize.X);
					GL.Uniform1(thicknessHandle, meshGL.ClipSize.Y);
					GL30.Enable(OpenTK.Graphics.ES30.EnableCap.PrimitiveRestartFixedIndex);
					GL30.DrawElements(OpenTK.Graphics.ES30.BeginMode.TriangleStrip, vertexCount * 2, OpenTK.Graphics.ES30.DrawElementsType.UnsignedInt, IntPtr.Zero);
					GL30.Disable(OpenTK.Graphics.ES30.EnableCap.PrimitiveRestartFixedIndex);
					GL.EnableVertexAttribArray(0);
				}
				else
				{
					GL.DrawArrays(mode, 0, vertexCount);
				}
				if (vertexPin.IsAllocated)
					vertexPin.Free();
				if (texCoordPin.IsAllocated)
					texCoordPin.Free();
				// Unbinding matters because, while a buffer is bound, the next CPU mesh's pointer
				// would be read as an offset into it.
				GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
				program = newProgram;
			}
			// Restores depth, attribute 1 and texture binding for the code that draws next.
			GL.Disable(EnableCap.DepthTest);
			GL.DisableVertexAttribArray(1);
			GL.BindTexture(TextureTarget.Texture2D, 0);
		}

		int CreateGLArrayBuffer(Float2[] array)
		{
			GL.GenBuffers(1, out int handle);

			GL.BindBuffer(BufferTarget.ArrayBuffer, handle);
			// Byte size is length * 4 bytes * 2 floats; 100 points give 800 bytes.
			GL.BufferData(BufferTarget.ArrayBuffer, new IntPtr(array.Length * 4 * 2), array, BufferUsage.StaticDraw);
			GL.BindBuffer(BufferTarget.ArrayBuffer, 0);

			return handle;
		}

		int CreateGLArrayBuffer(Float3[] array)
		{
			GL.GenBuffers(1, out int handle);

			GL.BindBuffer(BufferTarget.ArrayBuffer, handle);
			// Byte size is length * 4 bytes * 3 floats per vertex.
			GL.BufferData(BufferTarget.ArrayBuffer, new IntPtr(array.Length * 4 * 3), array, BufferUsage.StaticDraw);
			GL.BindBuffer(BufferTarget.ArrayBuffer, 0);

			return handle;
		}

		int CreateGlElementArrayBuffer(uint[] array)
		{
			GL.GenBuffers(1, out int handle);

			GL.BindBuffer(BufferTarget.ElementArrayBuffer, handle);
			// Holds 32-bit indices: 4 bytes each.
			GL.BufferData(BufferTarget.ElementArrayBuffer, new IntPtr(array.Length * 4), array, BufferUsage.StaticDraw);
			GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);

			return handle;
		}

		/// <summary>
		/// A vertex VBO is built only for meshes that have vertex attributes. Attribute-less meshes
		/// get a point texture that replaces mesh.Texture.
		/// </summary>
		public Colored2DMeshGPU UploadGPUMesh(Colored2DMesh mesh)
		{
			var meshGL = new Colored2DMeshGL
			{
				Color = mesh.Color,
				Texture = mesh.Texture,
				SdfMesh = mesh.SdfMesh,
				LineWidth = mesh.LineWidth,
				Depth = mesh.Depth,
                Topology = mesh.Topology,
				VertexCount = mesh.TriangleVertices?.Length ?? 0,
				VBOHandle = (mesh.TriangleVertices != null && !mesh.HasNoVertexAttributes ? CreateGLArrayBuffer(mesh.TriangleVertices) : 0),
			};
			// Circle centres go into a two-float texture, and VertexCount becomes the circle
			// count.
			if (mesh.HasNoVertexAttributes && mesh.Topology == Colored2DMeshBase.PrimitiveTopology.Triangle)
			{
				var pointSet = new NativeList<Vector2>();
				for (int i = 0; i < mesh.Offsets.Length; i++)
				{
					pointSet.Add(new Vector2(mesh.Offsets[i].X, mesh.Offsets[i].Y));
				}
				var texture = GLTexture.CreateGl32BitFloat2Texture(pointSet);
				pointSet.Dispose();

				meshGL.Texture = texture;
				meshGL.IsCircles = true;
				meshGL.BorderColor = mesh.BorderColor;
				meshGL.VertexCount = mesh.Offsets.Length;
			}

			// Each node becomes (x, y, z, closing index or -1). A node at the same spot as the
			// previous node, when the previous node's line hasn't ended, ends the line if it is
			// the last node or node i+2 differs. Example: A,B,B,C,D gives 0,1,2,3,MAX,MAX,6,7,8,9.
			if (mesh.HasNoVertexAttributes && mesh.Topology == Colored2DMeshBase.PrimitiveTopology.Line && mesh.TriangleVertices?.Any() == true)
			{
				var pointSet = new NativeList<Vector4>();
				for (int i = 0; i < mesh.TriangleVertices.Length; i++)
				{
					pointSet.Add(new Vector4(mesh.TriangleVertices[i].X, mesh.TriangleVertices[i].Y, mesh.TriangleVertices[i].Z, mesh.ClosePathIndices == null ? -1 : mesh.ClosePathIndices[i]));
				}
				var lastIndices = new List<uint> { 0, 1 };
				for (uint i = 1; i < pointSet.Count; i++)
				{
					var nodeLocation = new Float2(pointSet[(int)i].X, pointSet[(int)i].Y);
					var lastNodeLocation = new Float2(pointSet[(int)(i) - 1].X, pointSet[(int)(i) - 1].Y);
					var previousLineEnded = lastIndices[((int)i - 1) * 2] == uint.MaxValue;
					var sameLocation = nodeLocation.Dist(lastNodeLocation) < float.Epsilon;
					var singleNode = i < pointSet.Count - 2 && nodeLocation.Dist(new Float2(pointSet[(int)i + 2].X, pointSet[(int)i + 2].Y)) > float.Epsilon;
					var endPrevious = sameLocation && !previousLineEnded;
					if (i == pointSet.Count - 1 && endPrevious || singleNode && endPrevious)
					{
						lastIndices.Add(uint.MaxValue);
						lastIndices.Add(uint.MaxValue);
					}
					else
					{
						lastIndices.Add(i * 2);
						lastIndices.Add(i * 2 + 1);
					}
				}
				var texture = GLTexture.CreateGl32BitFloat4Texture(pointSet);

				meshGL.Texture = texture;
				meshGL.IboHandle = CreateGlElementArrayBuffer(lastIndices.ToArray());
				meshGL.IsLines = true;
				pointSet.Dispose();
			}
			if (mesh.TextureCoords != null)
			{
				meshGL.TexCoordVBOHandle = CreateGLArrayBuffer(mesh.TextureCoords);
			}
			return meshGL;
		}

		/// <summary>
		/// Unpacks ARGB bytes into RGBA floats. Example: 0x80FF0000 gives (1, 0, 0, 0.502).
		/// </summary>
		OpenTK.Vector4 UINTtoRGBA(uint color)
		{
			return new OpenTK.Vector4(
					((color >> 16) & 0xFF) / 255f,
					((color >> 8) & 0xFF) / 255f,
					((color >> 0) & 0xFF) / 255f,
					((color >> 24) & 0xFF) / 255f);
		}
	}
}
