// Part of the Mono.Android stand-in: a menu and its items, in order.
using System.Collections.Generic;
using Android.Graphics.Drawables;

namespace Android.Views
{
	sealed class Menu : Java.Lang.Object, IMenu
	{
		readonly List<Item> items = new List<Item> ();

		// Told when items are added or cleared, for a view that shows the menu.
		internal System.Action Changed;

		public int Size () => items.Count;

		/// <summary>
		/// groupId is dropped in this stub, unlike Android, which keeps it on the item as its group
		/// id.
		/// </summary>
		public IMenuItem Add (int groupId, int itemId, int order, string title)
		{
			var item = new Item (itemId, order, title);
			var at = items.FindIndex (i => i.Order > order);
			items.Insert (at < 0 ? items.Count : at, item);
			Changed?.Invoke ();
			return item;
		}

		public IMenuItem GetItem (int index) => items [index];

		public IMenuItem FindItem (int id) => items.Find (i => i.ItemId == id);

		public void Clear ()
		{
			items.Clear ();
			Changed?.Invoke ();
		}

		sealed class Item : Java.Lang.Object, IMenuItem
		{
			public Item (int itemId, int order, string title)
			{
				ItemId = itemId;
				Order = order;
				TitleFormatted = title;
			}

			public int ItemId { get; }
			public int Order { get; }
			public string TitleFormatted { get; private set; }
			public Drawable Icon { get; private set; }
			public bool IsChecked { get; private set; }
			public bool IsEnabled { get; private set; } = true;
			public bool IsVisible { get; private set; } = true;

			public IMenuItem SetTitle (string title) { TitleFormatted = title; return this; }
			public IMenuItem SetIcon (Drawable icon) { Icon = icon; return this; }
			public IMenuItem SetIcon (int iconRes) { Icon = iconRes == 0 ? null : Android.Content.Res.Resources.System.GetDrawable (iconRes, null); return this; }
			public IMenuItem SetChecked (bool @checked) { IsChecked = @checked; return this; }
			public IMenuItem SetEnabled (bool enabled) { IsEnabled = enabled; return this; }
			public IMenuItem SetVisible (bool visible) { IsVisible = visible; return this; }
		}
	}
}
