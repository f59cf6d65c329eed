/*
 * Compiles GLSL shaders and links them into OpenGL programs, loads shader text and other data from
 * resources embedded in an assembly, and checks for OpenGL errors. CreateProgram calls
 * CreateShader once per stage and then attaches, binds attribute locations and links, in that
 * order. CreateShader can take either shader text or a resource name, which it resolves through
 * GetEmbeddedResourceString. The static EnableGLErrorChecks switch is shared by every GLErrorCheck
 * call.
 */
using Android.Graphics;
using Android.Opengl;
using OpenTK.Graphics.ES30;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Common.Droid.GLRenderer
{
    public class GLHelper
    {
        /// <summary>
        /// Read only by GLErrorCheck; when false, that method still runs its action but returns
        /// before it reads the GL error state.
        /// </summary>
        [DisplayName("Enable OpenGL Error Checks")]
        [Category("Debug")]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Description("Whether to enable debug checks for OpenGL errors. (May slow down rendering if enabled)")]
        public static bool EnableGLErrorChecks { get; set; } = true;

        /// <summary>
        /// Cast to ShaderType below so the optional geometry stage can go through the same
        /// CreateShader path as the vertex and fragment stages.
        /// </summary>
        private const int GEOMETRY_SHADER_EXT = 0x8DD9; // GL_GEOMETRY_SHADER_EXT

        /// <summary>
        /// Deletion happens only when Renderer reports a current GL context and the device runs API
        /// level 21 or later; otherwise the call does nothing with the handle.
        /// </summary>
        public static void DeleteProgram(int program)
        {
            if (Renderer.InGLContext && (int)Android.OS.Build.VERSION.SdkInt >= 21)
            {
                GL.DeleteProgram(program);
            }
        }

        /// <summary>
        /// Two-stage form: passes no geometry source and no pre-link callback to the full overload.
        /// </summary>
        public static int CreateProgram(string vertexsrc, string pixelsrc, bool isfilenames = false, string[] attribs = null, string prefixshader = "")
        {
            return CreateProgram(vertexsrc, null, pixelsrc, isfilenames, attribs, prefixshader, null);
        }

        /// <summary>
        /// Shader objects are created first, then the program; each stage is attached, attribute
        /// locations are bound, the optional callback runs, and the program is linked and its
        /// status checked.
        /// </summary>
        public static int CreateProgram(string vertexsrc, string geosrc, string pixelsrc, bool isfilenames = false, string[] attribs = null, string prefixshader = "", Action<int> beforelink = null)
        {
            if (prefixshader == null)
                prefixshader = "";

            int vertexShader = CreateShader(ShaderType.VertexShader, vertexsrc, isfilenames, prefixshader);
            // The geometry and fragment stages are optional; 0 stands for an absent stage, and the
            // attach steps below test for a value above 0.
            int geometryShader = (geosrc != null) ? CreateShader((ShaderType)GEOMETRY_SHADER_EXT, geosrc, isfilenames, prefixshader) : 0;
            int fragmentShader = (pixelsrc != null) ? CreateShader(ShaderType.FragmentShader, pixelsrc, isfilenames, prefixshader) : 0;

            int program = GL.CreateProgram();
            if (program == 0)
            {
                throw new InvalidOperationException("Unable to create program");
            }

            GL.AttachShader(program, vertexShader);
            if (geometryShader > 0)
                GL.AttachShader(program, geometryShader);
            if (fragmentShader > 0)
                GL.AttachShader(program, fragmentShader);

            // Locations must be bound before LinkProgram because GL applies them at link time. The
            // array index becomes the location, so {"a", "b"} gives a = 0 and b = 1. With no
            // array, the two default names are bound to 0 and 1.
            if (attribs != null)
            {
                for (int i = 0; i < attribs.Length; i++)
                {
                    GL.BindAttribLocation(program, i, attribs[i]);
                }
            }
            else
            {
                GL.BindAttribLocation(program, 0, "vPosition");
                GL.BindAttribLocation(program, 1, "vTexCoords");
            }

            // Gets the program after attachment and attribute binding but before linking, so it
            // can make settings that only take effect at link time.
            if (beforelink != null)
                beforelink(program);

            GL.LinkProgram(program);

            int linkStatus = 0;
            GL.GetProgram(program, ProgramParameter.LinkStatus, out linkStatus);

            if (linkStatus == 0)
            {
                int logLength = 0;
                GL.GetProgram(program, ProgramParameter.InfoLogLength, out logLength);
                if (logLength > 0)
                {
                    StringBuilder log = new StringBuilder(logLength);
                    GL.GetProgramInfoLog(program, logLength, out logLength, log);
                }
                // The failed program is deleted before the throw, so callers never receive a
                // handle that did not link.
                GL.DeleteProgram(program);

                throw new InvalidOperationException("Unable to link program");
            }

            return program;
        }


        /// <summary>
        /// The action always runs; the flag only decides whether the error state is read
        /// afterwards. Each GL.GetErrorCode call returns one pending error, and its enum name
        /// becomes the exception message.
        /// </summary>
        public static void GLErrorCheck(Action action = null)
        {
            if (action != null)
                action();

            if (!EnableGLErrorChecks)
                return;

            ErrorCode gle = GL.GetErrorCode();
            if (gle != ErrorCode.NoError)
            {
                throw new OpenGLExeption(gle.ToString());
            }
        }

        /// <summary>
        /// Private, so callers outside GLHelper can only catch it as a plain Exception.
        /// </summary>
        private class OpenGLExeption : Exception
        {
            public OpenGLExeption(string error) : base(error)
            {

            }
        }

        /// <summary>
        /// Matches by suffix with a leading dot and ignores case, so "basic.vert" finds
        /// "App.Shaders.Basic.vert" but not "App.Shaders.mybasic.vert". Throws if no name matches,
        /// and also if more than one does.
        /// </summary>
        public static Stream GetEmbeddedResourceStream(Assembly assembly, string resourceFileName)
        {
            var resources = (from x in assembly.GetManifestResourceNames()
                             where x.EndsWith("." + resourceFileName,StringComparison.OrdinalIgnoreCase)
                             select x).ToArray();

            if (!resources.Any())
                throw new Exception(string.Format("Resource ending with {0} not found.", resourceFileName));
            if (resources.Count() > 1)
                throw new Exception(string.Format("Multiple resources ending with {0} found: {1}{2}",
                    resourceFileName, Environment.NewLine, string.Join(Environment.NewLine, resources)));

            return assembly.GetManifestResourceStream(resources.Single());
        }

        public static byte[] GetEmbeddedResourceBytes(Assembly assembly, string resourceFileName)
        {
            // The whole resource is copied into memory and returned as a single array.
            var stream = GetEmbeddedResourceStream(assembly, resourceFileName);

            using (MemoryStream ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                return ms.ToArray();
            }
        }

        public static string GetEmbeddedResourceString(Assembly assembly, string resourceFileName)
        {
            // Disposing the reader also closes the resource stream.
            using (var stream = GetEmbeddedResourceStream(assembly, resourceFileName))
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }


        /// <summary>
        /// Creates the shader object, loads the text, compiles it, and returns the handle only when
        /// the compile status is nonzero.
        /// </summary>
        public static int CreateShader(ShaderType type, string source, bool isfilename = false, string prefixshader = "")
        {
            int shader = GL.CreateShader(type);
            if (shader == 0)
            {
                throw new InvalidOperationException("Unable to create shader");
            }

            // The resource is looked up in the assembly that holds GLHelper, not in the caller's
            // assembly.
            if (isfilename)
            {
                var filename = source;
                source = GetEmbeddedResourceString(typeof(GLHelper).Assembly, filename);
            }

            int compiled = 0;
            // Two strings with null lengths are read to their ends and joined by GL in order, so
            // prefixshader is compiled ahead of the shader body.
            GL.ShaderSource(shader, 2, new string[] { prefixshader, source }, (int[])null);
            GL.CompileShader(shader);
            GL.GetShader(shader, ShaderParameter.CompileStatus, out compiled);
            // The compiled variable is reused to hold the info-log length; the log text goes into
            // the exception message after the shader is deleted.
            if (compiled == 0)
            {
                compiled = 0;
                GL.GetShader(shader, ShaderParameter.InfoLogLength, out compiled);
                StringBuilder log = new StringBuilder(compiled);
                if (compiled > 0)
                {
                    GL.GetShaderInfoLog(shader, compiled, out compiled, log);
                }
                GL.DeleteShader(shader);

                throw new InvalidOperationException("Unable to compile " + type + ":\n" + log);
            }

            return shader;
        }
    }
}
