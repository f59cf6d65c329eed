// Stands in for Android.Views.InputMethods.InputMethodManager of Mono.Android: the soft keyboard, which on this
// machine is only shown or hidden in name.
using Android.OS;
using Android.Runtime;

namespace Android.Views.InputMethods
{
	[Register ("android/view/inputmethod/InputMethodManager", DoNotGenerateAcw = true)]
	public sealed class InputMethodManager : Java.Lang.Object
	{
		internal InputMethodManager ()
		{
		}

		public bool IsAcceptingText { get; private set; }

		public bool ShowSoftInput (View view, ShowFlags flags)
		{
			IsAcceptingText = view != null;
			return IsAcceptingText;
		}

		public bool HideSoftInputFromWindow (IBinder windowToken, HideSoftInputFlags flags)
		{
			var wasShown = IsAcceptingText;
			IsAcceptingText = false;
			return wasShown;
		}

		public void ToggleSoftInput (ShowFlags showFlags, HideSoftInputFlags hideFlags) => IsAcceptingText = !IsAcceptingText;
	}
}
