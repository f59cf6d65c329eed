// Stands in for Android.Content.IDialogInterface of Mono.Android.
using Android.Runtime;

namespace Android.Content
{
	[Register ("android/content/DialogInterface", "", "Android.Content.IDialogInterfaceInvoker")]
	public interface IDialogInterface : IJavaObject
	{
		void Cancel ();
		void Dismiss ();
	}
}
