// Stands in for Google.Android.Material.Navigation.NavigationBarView (Xamarin.Google.Android.Material): a bar of menu
// items, shown by a menu view of item views; selecting one tells the listeners.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Google.Android.Material.Navigation
{
	[Register ("com/google/android/material/navigation/NavigationBarView", DoNotGenerateAcw = true)]
	public abstract class NavigationBarView : FrameLayout
	{
		public const int LabelVisibilityAuto = -1;
		public const int LabelVisibilitySelected = 0;
		public const int LabelVisibilityLabeled = 1;
		public const int LabelVisibilityUnlabeled = 2;

		IOnItemSelectedListener selectedListener;
		IOnItemReselectedListener reselectedListener;

		protected NavigationBarView (Context context)
			: base (context)
		{
			AddMenuView ();
		}

		protected NavigationBarView (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
			AddMenuView ();
		}

		// As the Material bar is laid out: its first child is the menu view, which holds one item view (the icon and
		// the label) a menu item, in order.
		void AddMenuView ()
		{
			var menuView = new LinearLayout (Context);
			AddView (menuView);
			((global::Android.Views.Menu) Menu).Changed = () => {
				menuView.RemoveAllViews ();
				for (int i = 0; i < Menu.Size (); i++) {
					var itemView = new FrameLayout (Context);
					itemView.AddView (new ImageView (Context));
					itemView.AddView (new TextView (Context) { Text = Menu.GetItem (i).TitleFormatted });
					menuView.AddView (itemView);
				}
			};
		}

		protected NavigationBarView (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public IMenu Menu { get; } = new Menu ();

		public virtual int LabelVisibilityMode { get; set; } = LabelVisibilityAuto;

		int selectedItemId;

		public virtual int SelectedItemId {
			get => selectedItemId;
			set => SetSelectedItemId (value);
		}

		public virtual global::Android.Content.Res.ColorStateList ItemIconTintList { get; set; }

		public virtual global::Android.Content.Res.ColorStateList ItemTextColor { get; set; }

		public void SetOnItemSelectedListener (IOnItemSelectedListener listener) => selectedListener = listener;

		public void SetOnItemReselectedListener (IOnItemReselectedListener listener) => reselectedListener = listener;

		/// <summary>Selects the item: a reselect tells the reselected listener; else the selected listener may refuse it.</summary>
		public void SetSelectedItemId (int itemId)
		{
			var item = Menu.FindItem (itemId);
			if (item == null)
				return;
			if (itemId == selectedItemId) {
				reselectedListener?.OnNavigationItemReselected (item);
				return;
			}
			if (selectedListener == null || selectedListener.OnNavigationItemSelected (item)) {
				selectedItemId = itemId;
				item.SetChecked (true);
			}
		}

		[Register ("com/google/android/material/navigation/NavigationBarView$OnItemSelectedListener", "", "Google.Android.Material.Navigation.NavigationBarView/IOnItemSelectedListenerInvoker")]
		public interface IOnItemSelectedListener : IJavaObject
		{
			bool OnNavigationItemSelected (IMenuItem item);
		}

		[Register ("com/google/android/material/navigation/NavigationBarView$OnItemReselectedListener", "", "Google.Android.Material.Navigation.NavigationBarView/IOnItemReselectedListenerInvoker")]
		public interface IOnItemReselectedListener : IJavaObject
		{
			void OnNavigationItemReselected (IMenuItem item);
		}
	}
}
