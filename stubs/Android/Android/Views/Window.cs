// Stands in for Android.Views.Window of Mono.Android: an activity's window, its decor view and flags.
using Android.Content;
using Android.Runtime;

namespace Android.Views
{
	[Register ("android/view/Window", DoNotGenerateAcw = true)]
	public class Window : Java.Lang.Object
	{
		readonly Context context;
		View decorView;

		internal Window (Context context)
		{
			this.context = context;
		}

		public Context Context => context;

		/// <summary>
		/// Made on first use as a bare FrameLayout, without the content frame that Android's decor
		/// view holds.
		/// </summary>
		public View DecorView => decorView ?? (decorView = new Android.Widget.FrameLayout (context));

		public WindowManagerFlags Flags { get; private set; }

		public SoftInput SoftInputMode { get; private set; }

		public void AddFlags (WindowManagerFlags flags) => Flags |= flags;

		public void ClearFlags (WindowManagerFlags flags) => Flags &= ~flags;

		public void SetFlags (WindowManagerFlags flags, WindowManagerFlags mask) => Flags = (Flags & ~mask) | (flags & mask);

		public void SetSoftInputMode (SoftInput mode) => SoftInputMode = mode;

		public void SetStatusBarColor (Android.Graphics.Color color) => StatusBarColor = color;

		public Android.Graphics.Color StatusBarColor { get; private set; }
	}
}
