/*
 * Shows a list of GroupButtonItem values as FrameButtons in a horizontally scrolling row and
 * tracks which one is selected. Setting Buttons rebuilds every view and the item-to-view map.
 * Setting SelectedButtonID, TintColor or BorderColor only recolors the existing views through
 * UpdateButtons. A tap goes through OnButtonTapped, which updates the selection before raising the
 * events. Items are used as dictionary keys, so later lookups need the same items that were given
 * in Buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Models;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// A horizontally scrolling row of buttons made from <see cref="Buttons"/>. Tapping one raises
	/// <see cref="ButtonClicked"/>; a button with an ID also becomes the selected one
	/// (<see cref="SelectedButtonID"/>, drawn filled) and <see cref="ValueChanged"/> is raised.
	/// </summary>
	public class ScrollableButtonGroup : ContentView
	{
		public static readonly BindableProperty TintColorProperty =
			BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(ScrollableButtonGroup), CalbedexColors.CalbedexGreen, propertyChanged: (b, o, n) => ((ScrollableButtonGroup)b).UpdateButtons());

		/// <summary>
		/// Padding is applied straight to the row. The constructor reads the default once, and
		/// later changes arrive through this callback.
		/// </summary>
		public static readonly BindableProperty InnerPaddingProperty =
			BindableProperty.Create(nameof(InnerPadding), typeof(Thickness), typeof(ScrollableButtonGroup), new Thickness(10, 0), propertyChanged: (b, o, n) => ((ScrollableButtonGroup)b).Row.Padding = (Thickness)n);

		public static readonly BindableProperty BorderColorProperty =
			BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(ScrollableButtonGroup), Color.Default, propertyChanged: (b, o, n) => ((ScrollableButtonGroup)b).UpdateButtons());

		public event EventHandler<GroupButtonItem> ButtonClicked;
		public event EventHandler<GroupButtonItem> ValueChanged;

		readonly StackLayout Row;
		/// <summary>
		/// Maps each item to its view. When one item appears twice, the map keeps only its last
		/// view, while both views stay in the row.
		/// </summary>
		readonly Dictionary<GroupButtonItem, FrameButton> Views = new Dictionary<GroupButtonItem, FrameButton>();
		List<GroupButtonItem> _Buttons = new List<GroupButtonItem>();
		string _SelectedButtonID;

		public Color TintColor { get { return (Color)GetValue(TintColorProperty); } set { SetValue(TintColorProperty, value); } }
		public Thickness InnerPadding { get { return (Thickness)GetValue(InnerPaddingProperty); } set { SetValue(InnerPaddingProperty, value); } }
		public Color BorderColor { get { return (Color)GetValue(BorderColorProperty); } set { SetValue(BorderColorProperty, value); } }

		public List<GroupButtonItem> Buttons
		{
			get { return _Buttons; }
			set
			{
				// Null becomes an empty list, which clears the row. The list is kept by reference,
				// so items added to it later appear only after Buttons is set again.
				_Buttons = value ?? new List<GroupButtonItem>();
				BuildButtons();
			}
		}

		/// <summary>
		/// The ID of the selected button; null for none.
		/// </summary>
		public string SelectedButtonID
		{
			get { return _SelectedButtonID; }
			set
			{
				// The ID is not checked against the buttons; an unknown ID simply leaves every
				// button unselected.
				_SelectedButtonID = value;
				UpdateButtons();
			}
		}

		public ScrollableButtonGroup()
		{
			Row = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 8, Padding = InnerPadding };
			Content = new ScrollView { Orientation = ScrollOrientation.Horizontal, HorizontalScrollBarVisibility = ScrollBarVisibility.Never, Content = Row };
		}

		void BuildButtons()
		{
			Row.Children.Clear();
			Views.Clear();
			foreach (var item in _Buttons)
			{
				var button = new FrameButton
				{
					Title = item.Text,
					Image = string.IsNullOrEmpty(item.Image) ? null : item.Image,
					Badge = item.Badge,
					Orientation = StackOrientation.Horizontal,
					CornerRadius = 15,
					InnerPadding = new Thickness(12, 6),
					HasShadow = false
				};
				var clicked = item;
				button.ButtonClicked += (s, e) => OnButtonTapped(clicked);
				Views[item] = button;
				Row.Children.Add(button);
			}
			// The new views get their colors only in this pass, from the current selection, tint
			// and border color.
			UpdateButtons();
		}

		/// <summary>
		/// What a tap on a button does.
		/// </summary>
		public void OnButtonTapped(GroupButtonItem item)
		{
			// Only a button with an ID that is not already selected changes the selection and
			// raises ValueChanged. Tapping the selected button again, or a button without an ID,
			// raises only ButtonClicked, which is raised in every case.
			if (item?.ID != null && item.ID != SelectedButtonID)
			{
				SelectedButtonID = item.ID;
				ValueChanged?.Invoke(this, item);
			}
			ButtonClicked?.Invoke(this, item);
		}

		public FrameButton GetViewButtonFromItem(GroupButtonItem item)
		{
			// Returns null for a null item or for an item that is not in the current Buttons.
			return item != null && Views.TryGetValue(item, out var button) ? button : null;
		}

		public void ToggleButtonVisibility(GroupButtonItem item, bool visible)
		{
			var button = GetViewButtonFromItem(item);
			if (button != null)
				button.IsVisible = visible;
		}

		public void SetBadgeValue(GroupButtonItem item, string badge)
		{
			if (item == null)
				return;
			// The badge is stored on the item as well, so rebuilding from the same items keeps it.
			item.Badge = badge;
			var button = GetViewButtonFromItem(item);
			if (button != null)
				button.Badge = badge;
		}

		void UpdateButtons()
		{
			foreach (var pair in Views)
			{
				var selected = pair.Key.ID != null && pair.Key.ID == SelectedButtonID;
				pair.Value.BackgroundColor = selected ? TintColor : Color.Transparent;
				// A default BorderColor means the border follows TintColor.
				pair.Value.BorderColor = BorderColor == Color.Default ? TintColor : BorderColor;
				// A selected button is filled with the tint and has white text and icon; the
				// others are transparent with tinted text and icon.
				pair.Value.TitleColor = selected ? CalbedexColors.White : TintColor;
				pair.Value.TintColor = selected ? CalbedexColors.White : TintColor;
			}
		}
	}
}
