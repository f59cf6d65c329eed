// Stands in for Android.Widget.IListAdapter of Mono.Android.
using Android.Runtime;

namespace Android.Widget
{
	/// <summary>
	/// Has only three members; the Mono.Android interface also has GetView, IsEnabled and the other
	/// Adapter members.
	/// </summary>
	[Register ("android/widget/ListAdapter", "", "Android.Widget.IListAdapterInvoker")]
	public interface IListAdapter : IJavaObject
	{
		int Count { get; }
		Java.Lang.Object GetItem (int position);
		long GetItemId (int position);
	}
}
