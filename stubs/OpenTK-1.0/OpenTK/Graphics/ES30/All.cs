// Stands in for the enum OpenTK.Graphics.ES30.All of OpenTK-1.0, the OpenTK build Xamarin.Android ships. This machine has no OpenGL ES
// context but the one a GLSurfaceView makes current on its GL thread (GLContext), and nothing is drawn.
using System;

namespace OpenTK.Graphics.ES30
{
	public enum All
	{
		UnsignedByte = 5121,
		UnsignedShort = 5123,
		UnsignedInt = 5125,
		Float = 5126,
		Rgba = 6408,
		DepthComponent24 = 33190,
		Rg = 33319,
		RgInteger = 33320,
		Rg32f = 33328,
		R16ui = 33332,
		Rg32ui = 33340,
		RedInteger = 36244,
	}
}
