// Not a type of OpenTK-1.0: the OpenGL ES context that the GL stand-ins (OpenTK.Graphics.ES20.GL, ES30.GL) answer from.
// On a phone EGL makes a context current on a thread (a GLSurfaceView's GL thread has one); here the GLSurfaceView
// stand-in (stubs/Android) makes one of these current on its GL thread. It names the objects created in it and finds
// uniform locations; it holds no pixels, so nothing is drawn. Where none is current, GL answers as no context.
using System;
using System.Collections.Generic;

namespace OpenTK.Graphics
{
	public sealed class GLContext
	{
		[ThreadStatic]
		static GLContext s_current;

		/// <summary>The kinds of GL objects; shaders and programs share their names, as in GL.</summary>
		internal enum Kind
		{
			Buffer,
			Framebuffer,
			Renderbuffer,
			Texture,
			ShaderOrProgram,
			Query,
		}

		readonly int[] lastNames = new int[Enum.GetValues(typeof(Kind)).Length];
		readonly HashSet<int> textures = new HashSet<int>();
		readonly Dictionary<int, List<string>> uniforms = new Dictionary<int, List<string>>();

		/// <summary>The context current on this thread, or null.</summary>
		public static GLContext Current => s_current;

		/// <summary>Makes this context the current one of the calling thread.</summary>
		public void MakeCurrent()
		{
			s_current = this;
		}

		/// <summary>A new name of the kind: nonzero and not given before in this context.</summary>
		internal int NewName(Kind kind)
		{
			int name = ++lastNames[(int)kind];
			if (kind == Kind.Texture)
				textures.Add(name);
			return name;
		}

		internal void NewNames(Kind kind, int count, int[] names)
		{
			for (int i = 0; i < count; i++)
				names[i] = NewName(kind);
		}

		internal void DeleteTexture(int name) => textures.Remove(name);

		internal bool IsTexture(int name) => textures.Contains(name);

		/// <summary>A program's uniform location: each name asked of the program gets the next one, from 0.</summary>
		internal int UniformLocation(int program, string name)
		{
			if (!uniforms.TryGetValue(program, out var names))
				uniforms[program] = names = new List<string>();
			int location = names.IndexOf(name);
			if (location < 0)
			{
				location = names.Count;
				names.Add(name);
			}
			return location;
		}
	}
}
