// Stands in for Android.Views.IMenuItem of Mono.Android.
using Android.Graphics.Drawables;
using Android.Runtime;

namespace Android.Views
{
	[Register ("android/view/MenuItem", "", "Android.Views.IMenuItemInvoker")]
	public interface IMenuItem : IJavaObject
	{
		int ItemId { get; }
		int Order { get; }
		/// <summary>
		/// A string here, where Mono.Android gives an ICharSequence.
		/// </summary>
		string TitleFormatted { get; }
		Drawable Icon { get; }
		bool IsChecked { get; }
		bool IsEnabled { get; }
		bool IsVisible { get; }
		IMenuItem SetTitle (string title);
		IMenuItem SetIcon (Drawable icon);
		IMenuItem SetIcon (int iconRes);
		IMenuItem SetChecked (bool @checked);
		IMenuItem SetEnabled (bool enabled);
		IMenuItem SetVisible (bool visible);
	}
}
