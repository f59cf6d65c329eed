// Stands in for the enum OpenTK.Graphics.ES30.TextureMinFilter of OpenTK-1.0, the OpenTK build Xamarin.Android ships. This machine has no OpenGL ES
// context but the one a GLSurfaceView makes current on its GL thread (GLContext), and nothing is drawn.
using System;

namespace OpenTK.Graphics.ES30
{
	public enum TextureMinFilter
	{
		Nearest = 9728,
		Linear = 9729,
	}
}
