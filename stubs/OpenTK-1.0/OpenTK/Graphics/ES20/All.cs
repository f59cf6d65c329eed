// Stands in for the enum OpenTK.Graphics.ES20.All of OpenTK-1.0, the OpenTK build Xamarin.Android ships. This machine has no OpenGL ES
// context but the one a GLSurfaceView makes current on its GL thread (GLContext), and nothing is drawn.
using System;

namespace OpenTK.Graphics.ES20
{
	public enum All
	{
		Texture2D = 3553,
		UnsignedInt = 5125,
		DepthComponent = 6402,
		QueryResultAvailableExt = 34919,
		AnySamplesPassedExt = 35887,
	}
}
