// Stands in for Android.Views.IMenu of Mono.Android.
using Android.Runtime;

namespace Android.Views
{
	[Register ("android/view/Menu", "", "Android.Views.IMenuInvoker")]
	public interface IMenu : IJavaObject
	{
		int Size ();
		IMenuItem Add (int groupId, int itemId, int order, string title);
		IMenuItem GetItem (int index);
		IMenuItem FindItem (int id);
		void Clear ();
	}
}
