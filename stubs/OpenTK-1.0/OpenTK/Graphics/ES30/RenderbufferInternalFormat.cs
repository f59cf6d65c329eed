// Stands in for the enum OpenTK.Graphics.ES30.RenderbufferInternalFormat of OpenTK-1.0, the OpenTK build Xamarin.Android ships. This machine has no OpenGL ES
// context but the one a GLSurfaceView makes current on its GL thread (GLContext), and nothing is drawn.
using System;

namespace OpenTK.Graphics.ES30
{
	public enum RenderbufferInternalFormat
	{
		Rgba8 = 32856,
		DepthComponent16 = 33189,
		Depth24Stencil8 = 35056,
	}
}
