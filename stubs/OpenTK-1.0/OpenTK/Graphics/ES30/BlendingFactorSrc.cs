// Stands in for the enum OpenTK.Graphics.ES30.BlendingFactorSrc of OpenTK-1.0, the OpenTK build Xamarin.Android ships. This machine has no OpenGL ES
// context: the GL entry points draw nothing and answer as a context that cannot be made current would.
using System;

namespace OpenTK.Graphics.ES30
{
	public enum BlendingFactorSrc
	{
		One = 1,
		SrcAlpha = 770,
	}
}
