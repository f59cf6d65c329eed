// Stands in for Android.Views.ViewTreeObserver of Mono.Android: the tree-wide listeners; GlobalLayout is raised
// when a layout pass of the tree is dispatched.
using System;
using Android.Runtime;

namespace Android.Views
{
	[Register ("android/view/ViewTreeObserver", DoNotGenerateAcw = true)]
	public sealed class ViewTreeObserver : Java.Lang.Object
	{
		internal ViewTreeObserver ()
		{
		}

		public bool IsAlive => true;

		public event EventHandler GlobalLayout;

		public event EventHandler<PreDrawEventArgs> PreDraw;

		public void DispatchOnGlobalLayout () => GlobalLayout?.Invoke (this, EventArgs.Empty);

		public class PreDrawEventArgs : EventArgs
		{
			public bool Handled { get; set; } = true;
		}
	}
}
