// Stands in for Android.Views.SurfaceControl of Mono.Android.
using Android.Runtime;

namespace Android.Views
{
	[Register ("android/view/SurfaceControl", DoNotGenerateAcw = true)]
	public sealed class SurfaceControl : Java.Lang.Object
	{
		SurfaceControl ()
		{
		}

		[Register ("android/view/SurfaceControl$Transaction", DoNotGenerateAcw = true)]
		public sealed class Transaction : Java.Lang.Object
		{
			/// <summary>
			/// Does nothing in this stub; Android moves the surface under newParent on Apply.
			/// </summary>
			public Transaction Reparent (SurfaceControl sc, SurfaceControl newParent) => this;

			public void Apply ()
			{
			}
		}
	}
}
