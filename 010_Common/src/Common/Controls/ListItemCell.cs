/*
 * Copies a ListItem, bound as the cell's binding context, into the cell's own bindable properties.
 * When the binding context changes, the cell unhooks the old item's PropertyChanged, hooks the new
 * item and copies every field at once. After that, any change the item raises recopies everything,
 * whatever property it names. The accessory is not stored on the item; it is derived from the
 * item's Checked and Navigate flags. A tap on the more button goes the other way, from the cell
 * back to the item.
 */
using System.ComponentModel;
using Common.Extensions;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// The row of a <see cref="ListItem"/>: icon, label, details beside and under it, an accessory
	/// (a checkmark while checked, an arrow while it navigates, or the item's own) and a more button.
	/// It follows the item's changes.
	/// </summary>
	public class ListItemCell : Cell
	{
		/// <summary>
		/// These properties have no change callbacks and are set only from UpdateFromItem. A value
		/// set on them directly lasts only until the item next raises PropertyChanged or the
		/// binding context changes.
		/// </summary>
		public static readonly BindableProperty LabelProperty = BindableProperty.Create(nameof(Label), typeof(string), typeof(ListItemCell), null);
		public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(string), typeof(ListItemCell), null);
		public static readonly BindableProperty IconTintProperty = BindableProperty.Create(nameof(IconTint), typeof(Color), typeof(ListItemCell), Color.Default);
		public static readonly BindableProperty IsLargeIconProperty = BindableProperty.Create(nameof(IsLargeIcon), typeof(bool), typeof(ListItemCell), false);
		public static readonly BindableProperty HorizontalDetailProperty = BindableProperty.Create(nameof(HorizontalDetail), typeof(string), typeof(ListItemCell), null);
		public static readonly BindableProperty VerticalDetailProperty = BindableProperty.Create(nameof(VerticalDetail), typeof(string), typeof(ListItemCell), null);
		public static readonly BindableProperty AccessoryProperty = BindableProperty.Create(nameof(Accessory), typeof(AccessoryType), typeof(ListItemCell), AccessoryType.None);
		public static readonly BindableProperty ShowMoreButtonProperty = BindableProperty.Create(nameof(ShowMoreButton), typeof(bool), typeof(ListItemCell), false);
		public static readonly BindableProperty FontAttributeProperty = BindableProperty.Create(nameof(FontAttribute), typeof(FontAttributes), typeof(ListItemCell), FontAttributes.None);

		public string Label { get { return (string)GetValue(LabelProperty); } set { SetValue(LabelProperty, value); } }
		public string Icon { get { return (string)GetValue(IconProperty); } set { SetValue(IconProperty, value); } }
		public Color IconTint { get { return (Color)GetValue(IconTintProperty); } set { SetValue(IconTintProperty, value); } }
		public bool IsLargeIcon { get { return (bool)GetValue(IsLargeIconProperty); } set { SetValue(IsLargeIconProperty, value); } }
		public string HorizontalDetail { get { return (string)GetValue(HorizontalDetailProperty); } set { SetValue(HorizontalDetailProperty, value); } }
		public string VerticalDetail { get { return (string)GetValue(VerticalDetailProperty); } set { SetValue(VerticalDetailProperty, value); } }
		public AccessoryType Accessory { get { return (AccessoryType)GetValue(AccessoryProperty); } set { SetValue(AccessoryProperty, value); } }
		public bool ShowMoreButton { get { return (bool)GetValue(ShowMoreButtonProperty); } set { SetValue(ShowMoreButtonProperty, value); } }
		public FontAttributes FontAttribute { get { return (FontAttributes)GetValue(FontAttributeProperty); } set { SetValue(FontAttributeProperty, value); } }

		/// <summary>
		/// The item this cell currently listens to. It is kept so its handler can be removed later;
		/// without that, an old item would go on updating this cell and keep it referenced through
		/// the event.
		/// </summary>
		ListItem Item;

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			// The handler is removed before Item is replaced, so a reused cell stops reacting to
			// the item it showed before.
			if (Item != null)
				Item.PropertyChanged -= Item_PropertyChanged;
			// A context that is null or not a ListItem leaves Item null, and UpdateFromItem then
			// keeps the values the cell already has.
			Item = BindingContext as ListItem;
			if (Item != null)
				Item.PropertyChanged += Item_PropertyChanged;
			UpdateFromItem();
		}

		void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// The property name is ignored, so any change copies all fields again.
			UpdateFromItem();
		}

		void UpdateFromItem()
		{
			if (Item == null)
				return;

			Label = Item.Name;
			Icon = Item.Image;
			IconTint = Item.ImageTintColor;
			HorizontalDetail = Item.Detail;
			VerticalDetail = Item.VerticalDetail;
			ShowMoreButton = Item.ShowMoreButton;
			FontAttribute = Item.FontAttribute;
			IsEnabled = Item.IsEnabled;
			// The accessory is recomputed on each update, so toggling Checked or Navigate on the
			// item switches it at once.
			Accessory = GetAccessory(Item);
		}

		/// <summary>
		/// A checked item shows a checkmark; an item that opens something an arrow; otherwise none.
		/// </summary>
		public static AccessoryType GetAccessory(ListItem item)
		{
			// Checked is tested before Navigate, so an item with both flags shows a checkmark, not
			// an arrow. The item must not be null.
			if (item.Checked)
				return AccessoryType.Checkmark;
			if (item.Navigate)
				return AccessoryType.DisclosureIndicator;
			return AccessoryType.None;
		}

		public void InvokeMoreButtonClicked()
		{
			// Does nothing while no ListItem is bound.
			Item?.InvokeMoreButtonClicked();
		}
	}
}
