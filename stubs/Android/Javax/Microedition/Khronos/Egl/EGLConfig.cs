// Stands in for Javax.Microedition.Khronos.Egl.EGLConfig of Mono.Android.
using Android.Runtime;

namespace Javax.Microedition.Khronos.Egl
{
	[Register ("javax/microedition/khronos/egl/EGLConfig", DoNotGenerateAcw = true)]
	public abstract class EGLConfig : Java.Lang.Object
	{
	}
}
