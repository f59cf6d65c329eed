// Stands in for the enum OpenTK.Graphics.ES30.ShaderType of OpenTK-1.0, the OpenTK build Xamarin.Android ships. This machine has no OpenGL ES
// context but the one a GLSurfaceView makes current on its GL thread (GLContext), and nothing is drawn.
using System;

namespace OpenTK.Graphics.ES30
{
	public enum ShaderType
	{
		FragmentShader = 35632,
		VertexShader = 35633,
	}
}
