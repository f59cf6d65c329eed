// Stands in for AndroidX.Fragment.App.FragmentActivity (Xamarin.AndroidX.Fragment).
using System;
using Android.Runtime;

namespace AndroidX.Fragment.App
{
	[Register ("androidx/fragment/app/FragmentActivity", DoNotGenerateAcw = true)]
	public partial class FragmentActivity : Android.App.Activity
	{
		public FragmentActivity ()
		{
		}

		protected FragmentActivity (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}
	}
}
