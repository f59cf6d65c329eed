// Stands in for AndroidX.AppCompat.Widget.Toolbar (Xamarin.AndroidX.AppCompat): the action bar with its title.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.AppCompat.Widget
{
	[Register ("androidx/appcompat/widget/Toolbar", DoNotGenerateAcw = true)]
	public class Toolbar : ViewGroup
	{
		public Toolbar (Context context)
			: base (context)
		{
		}

		public Toolbar (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}

		protected Toolbar (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public virtual string Title { get; set; }
		public virtual string Subtitle { get; set; }
		public virtual Android.Graphics.Drawables.Drawable NavigationIcon { get; set; }
		public IMenu Menu { get; } = new Menu ();

		public event EventHandler<NavigationClickEventArgs> NavigationClick;

		/// <summary>
		/// Kept apart from NavigationClick, and both are called; in the binding the event uses this
		/// same single listener, so setting either one replaces the other.
		/// </summary>
		IOnClickListener navigationListener;

		public void SetNavigationOnClickListener (IOnClickListener listener) => navigationListener = listener;

		public void SetTitleTextColor (Android.Graphics.Color color) => TitleTextColor = color;

		public Android.Graphics.Color TitleTextColor { get; private set; }

		public void PerformNavigationClick ()
		{
			navigationListener?.OnClick (this);
			NavigationClick?.Invoke (this, new NavigationClickEventArgs ());
		}

		public class NavigationClickEventArgs : EventArgs
		{
		}
	}
}
