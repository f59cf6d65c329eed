// Part of the Mono.Android stand-in: the window manager service, with the one display of this stand-in.
using Android.Runtime;

namespace Android.Views
{
	sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager
	{
		public Display DefaultDisplay { get; } = new Display ();
	}
}
