/*
 * Draws screen-space textured quads with five GLES 2 shader programs, and offers a GPU query that
 * can be polled for completion. Every program takes a unit square in attribute 0, which the
 * positions uniform stretches into clip space and the uvs uniform into texture coordinates or view
 * angles. The public Render methods all end in RenderNoShader, which issues one draw call per
 * quad. RenderCubes first binds an ID texture on a second texture unit.
 */
using System;
using Android.Opengl;
using Common.DependencyServices;
using OpenTK;
using OpenTK.Graphics.ES20;
using GL = OpenTK.Graphics.ES20.GL;


namespace Common.Droid.GLRenderer
{
	class QuadRenderer : IDisposable
	{
		int program;
		int depthprogram;
		int cubeprogram;
		int cubemaskprogram;
		int equirectangularprogram;

		public QuadRenderer()
		{
			var vertexsrc = @"attribute vec2 inpos;
uniform vec4 positions,uvs;
varying vec2 tc;
void main()
{
gl_Position = vec4(mix(positions.xy, positions.zw, inpos), 1, 1);
tc=mix(uvs.xy, uvs.zw, inpos.xy);
}
";
			var fragmentsrc = @"uniform sampler2D tex;
varying highp vec2 tc;
void main()
{
gl_FragColor =  texture2D(tex,tc);  
}
";

			var fragmentsrcext = @"#enable GL_OES_EGL_image_external;
uniform samplerExternalOES tex;
varying highp vec2 tc;
void main()
{
gl_FragColor =  texture2D(tex,tc);  
}
";

			// Spreads one depth value over the four 8-bit output channels by taking the fractional
			// part at scales of 1, 256, 65536 and 16777216. For d = 0.001 the channels get 0.001,
			// 0.256, 0.536 and 0.216.
			var depthfragmentsrc = @"uniform highp sampler2D tex;
varying highp vec2 tc;
void main()
{
highp float d = texture2D(tex,tc).x;
gl_FragColor =  fract(vec4(d,d*256.,d*65536.,d*16777216.));
}
";
			// Treats uvs as angles. The centred square is scaled by tan(size/2) at z = 0.5, so its
			// edges sit size/2 off the view axis. It is then turned by center.y about X, through
			// the yxz swizzle, and by center.x about Y to give a cube-map direction.
			var vertexsrccube = @"attribute vec2 inpos;
uniform vec4 positions,uvs;
varying vec3 tc;
vec3 RotateY(vec3 r, float v) {float c = cos(v), s = sin(v);return vec3(r.x * c + r.z * s, r.y, r.z * c - r.x * s);}
void main(){
gl_Position = vec4(mix(positions.xy, positions.zw, inpos), 1, 1);
vec2 center = (uvs.xy + uvs.zw) / 2.0, size = abs(uvs.xy - uvs.zw);
tc=RotateY(RotateY(vec3((inpos-0.5)*tan(size/2.0), 0.5).yxz, center.y).yxz, center.x);
}
";
			var fragmentsrccube = @"uniform samplerCube tex;
varying mediump vec3 tc;
void main()
{
gl_FragColor =  textureCube(tex,tc);
}
";

			// Distance times 255 below 0.7 accepts only ID colours within less than one 8-bit step
			// of matchcolor, in effect an exact byte match. Those pixels become opaque maskcolor
			// instead of sampling tex.
			var fragmentsrccubemask = @"uniform samplerCube tex,idtex;
uniform mediump vec4 matchcolor,maskcolor;
varying mediump vec3 tc;
void main()
{
mediump vec3 m = textureCube(idtex,tc).xyz
;if (length(m - matchcolor.xyz)*255. < .7)
gl_FragColor = vec4(maskcolor.xyz, 1.);
else
gl_FragColor =  textureCube(tex,tc);
}
";

			var vertexsrcequi = @"attribute vec2 inpos;
uniform vec4 positions,uvs;
varying vec3 texcoords;
vec3 RotateY(vec3 r, float v) {float c = cos(v), s = sin(v);return vec3(r.x * c + r.z * s, r.y, r.z * c - r.x * s);}
void main()
{
gl_Position = vec4(mix(positions.xy, positions.zw, inpos), 1, 1);
vec2 center = (uvs.xy + uvs.zw) / 2.0, size = abs(uvs.xy - uvs.zw);
vec3 rotated = RotateY(RotateY(vec3((inpos-0.5)*tan(size/2.0), 0.5).yxz, center.y).yxz, center.x); 
 texcoords = rotated;
}
";


			// Longitude from atan(z, x) and latitude from acos(-y) are scaled to fractions of a
			// turn and subtracted from (0.5, 1). A direction straight along -y gives latitude 0
			// and so v = 1.
			var fragmentsrcequi = @"uniform sampler2D tex;				
varying highp vec3 texcoords;					
highp float PI = 3.1415926535897932384626433832795;	
highp vec2 ToRadialCoords(highp vec3 coords)							
{																										
	highp vec3 normalizedCoords = normalize(coords);										
	highp float latitude = acos(-normalizedCoords.y);										
	highp float longitude = atan(normalizedCoords.z, normalizedCoords.x);				
	highp vec2 sphereCoords = vec2(longitude, latitude) * vec2(0.5 / PI, 1.0 / PI);		
	return vec2(0.5, 1.0) - sphereCoords;											
}																														
void main()				
{						
highp vec2 tc = ToRadialCoords(texcoords);		
gl_FragColor = texture2D(tex, tc);			
}						
";


			program = GLHelper.CreateProgram(vertexsrc, fragmentsrc);
			cubeprogram = GLHelper.CreateProgram(vertexsrccube, fragmentsrccube);
			cubemaskprogram = GLHelper.CreateProgram(vertexsrccube, fragmentsrccubemask);
			depthprogram = GLHelper.CreateProgram(vertexsrc, depthfragmentsrc);
			equirectangularprogram = GLHelper.CreateProgram(vertexsrcequi, fragmentsrcequi);
		}


		public void Dispose()
		{
			try
			{
				GLHelper.DeleteProgram(program);
				GLHelper.DeleteProgram(cubeprogram);
				GLHelper.DeleteProgram(cubemaskprogram);
				GLHelper.DeleteProgram(depthprogram);
				GLHelper.DeleteProgram(equirectangularprogram);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// The six vertices form two triangles covering the unit square. Each quad's corners come
		/// only from the positions and uvs uniforms. A quad without a texture draws with whatever
		/// is already bound to unit 0.
		/// </summary>
		internal static void RenderNoShader(TexturedQuad[] quads, int curprogram, bool pointsampled)
		{
			GL.UseProgram(curprogram);
			GL.EnableVertexAttribArray(0);
			// Unbinding the array buffer makes VertexAttribPointer read its last argument as a
			// client memory address rather than a buffer offset.
			GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
			GL.CullFace(CullFaceMode.Front);
			GL.ActiveTexture(TextureUnit.Texture0);
			var texlocation = GL.GetUniformLocation(curprogram, "tex");
			GL.Uniform1(texlocation, 0);

			var positionslocation = GL.GetUniformLocation(curprogram, "positions");
			var uvslocation = GL.GetUniformLocation(curprogram, "uvs");
			var positions = new float[] { 0, 1, 0, 0, 1, 1, 0, 0, 1, 0, 1, 1 };

			unsafe
			{
				// The array stays pinned for the whole loop because GL reads it at each DrawArrays
				// call.
				fixed (float* ppositions = positions)
				{
					GL.VertexAttribPointer(0, 2, VertexAttribPointerType.Float, false, 0, new IntPtr(ppositions));
					for (int i = 0; i < quads.Length; ++i)
					{
						var quad = quads[i];

						var tex = (GLTexture)quad.texture;
						if (tex != null)
						{
							tex.Bind();
							if (pointsampled)
								tex.SetFilteringOnlyOnBound(TextureMinFilter.Nearest);
						}
						GL.Uniform4(positionslocation, new Vector4(quad.x1, quad.y1, quad.x2, quad.y2));
						GL.Uniform4(uvslocation, new Vector4(quad.u1, quad.v1, quad.u2, quad.v2));
						GL.DrawArrays(BeginMode.Triangles, 0, 6);

						if (pointsampled && tex != null)
							tex.SetFilteringOnlyOnBound(TextureMinFilter.Linear);
					}
				}
			}
		}

		public void RenderDepth(TexturedQuad quad)
		{
			RenderNoShader(new TexturedQuad[] { quad }, depthprogram, false);
		}

		public void Render(TexturedQuad[] quads)
		{
			RenderNoShader(quads, program, false);
		}

		/// <summary>
		/// With no ID texture the cube program draws plainly. Otherwise the mask uniforms are set
		/// first, and they persist when RenderNoShader binds the same program again. The ID texture
		/// goes on unit 1 with nearest filtering, and RenderNoShader switches back to unit 0 for
		/// the quad textures.
		/// </summary>
		public void RenderCubes(TexturedQuad[] quads, Common.DependencyServices.Texture IDTexture, RalsaRo.Geometry3D.Float4 matchColor, RalsaRo.Geometry3D.Float4 markColor, bool pointsampled)
		{
			if (IDTexture == null)
				RenderNoShader(quads, cubeprogram, pointsampled);
			else
			{
				var matchcolorlocation = GL.GetUniformLocation(cubemaskprogram, "matchcolor");
				var maskcolorlocation = GL.GetUniformLocation(cubemaskprogram, "maskcolor");
				var idtexlocation = GL.GetUniformLocation(cubemaskprogram, "idtex");

				GL.UseProgram(cubemaskprogram);
				GL.Uniform4(matchcolorlocation, new Vector4(matchColor.X, matchColor.Y, matchColor.Z, 0));
				GL.Uniform4(maskcolorlocation, new Vector4(markColor.X, markColor.Y, markColor.Z, 0));

				GL.ActiveTexture(TextureUnit.Texture1);
				((GLTexture)IDTexture).Bind();
				((GLTexture)IDTexture).SetFilteringOnlyOnBound(TextureMinFilter.Nearest);
				GL.Uniform1(idtexlocation, 1);

				RenderNoShader(quads, cubemaskprogram, pointsampled);

				GL.ActiveTexture(TextureUnit.Texture1);
				((GLTexture)IDTexture).SetFilteringOnlyOnBound(TextureMinFilter.Linear);
				GL.ActiveTexture(TextureUnit.Texture0);
			}
		}
	}

	/// <summary>
	/// Wraps one occlusion query handle. CreateStart begins and ends an any-samples-passed query
	/// with no draw between, then flushes. The result therefore becomes available once the GPU has
	/// reached that point in the command stream.
	/// </summary>
	class Query : IQuery
	{
		int queryHandle;
		
		public static Query CreateStart()
		{
			var result = new Query();
			
			GL.Ext.GenQueries(1, out result.queryHandle);
			GL.Ext.BeginQuery(All.AnySamplesPassedExt, result.queryHandle);
			GL.Ext.EndQuery(All.AnySamplesPassedExt);

			GL.Flush();
			return result;
		}

		/// <summary>
		/// Blocks the calling thread, polling every 2 ms until the result is available. It then
		/// deletes the handle, so each Query is waited on once.
		/// </summary>
		public void Wait()
		{
			int result = 0;
			while (result==0)
			{
				GL.Ext.GetQueryObject(queryHandle, All.QueryResultAvailableExt, out result);
				System.Threading.Tasks.Task.Delay(2).Wait();
			}
			GL.Ext.DeleteQueries(1, ref queryHandle);
		}
	}
}
