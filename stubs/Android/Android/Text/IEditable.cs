// Stands in for Android.Text.IEditable of Mono.Android: text that can be changed.
using Android.Runtime;
using Java.Lang;

namespace Android.Text
{
	[Register ("android/text/Editable", "", "Android.Text.IEditableInvoker")]
	public interface IEditable : ISpanned
	{
		void Clear ();
	}
}
