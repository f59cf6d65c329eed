// Stands in for the enum OpenTK.Graphics.ES20.TextureUnit of OpenTK-1.0, the OpenTK build Xamarin.Android ships. This machine has no OpenGL ES
// context but the one a GLSurfaceView makes current on its GL thread (GLContext), and nothing is drawn.
using System;

namespace OpenTK.Graphics.ES20
{
	public enum TextureUnit
	{
		Texture0 = 33984,
		Texture1 = 33985,
		Texture2 = 33986,
	}
}
