// Stands in for Javax.Microedition.Khronos.Opengles.IGL10 of Mono.Android.
using Android.Runtime;

namespace Javax.Microedition.Khronos.Opengles
{
	[Register ("javax/microedition/khronos/opengles/GL10", "", "Javax.Microedition.Khronos.Opengles.IGL10Invoker")]
	public interface IGL10 : IJavaObject
	{
	}
}
