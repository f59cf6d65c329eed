using System;
using System.Collections.Generic;
using Common.Caching;
using Common.Controls;
using Common.Models;
using Common.Utilities;
using Common.ViewModels;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace Common.Views.Popups
{
	/// <summary>
	/// The list of the user's product items (projects) to open one from. Tapping an item raises
	/// ProductItemSelected; with autoSelectItem the item given as selected is raised by itself once
	/// the list has it. PageClosed is raised when the popup goes away.
	/// </summary>
	public class ProductItemListPopupPage : ExtendedPopupPage
	{
		public event EventHandler<ProductItem> ProductItemSelected;

		public event EventHandler PageClosed;

		public ProductItemListViewModel ViewModel { get; }

		readonly ListView _listView;
		bool _autoSelectItem;

		public ProductItemListPopupPage(ProductItemListCache cache, string selectedItemID, bool autoSelectItem, bool loadFromCache, bool showAddButton, string selectedSoldUnitID)
		{
			ViewModel = new ProductItemListViewModel(cache, selectedItemID, selectedSoldUnitID, showAddButton);
			BindingContext = ViewModel;
			_autoSelectItem = autoSelectItem;

			var title = new Label { FontAttributes = FontAttributes.Bold, FontSize = 17, Padding = new Thickness(16, 16, 16, 8) };
			title.SetBinding(Label.TextProperty, nameof(ProductItemListViewModel.PageTitle));

			var searchBar = new SearchBar { Placeholder = L.T("Search") };
			searchBar.TextChanged += (s, e) => ViewModel.PerformSearch(e.NewTextValue);

			_listView = new ListView(ListViewCachingStrategy.RecycleElement)
			{
				ItemTemplate = SelectItemPage.CreateItemTemplate(),
				HasUnevenRows = true,
			};
			_listView.SetBinding(ListView.ItemsSourceProperty, nameof(ProductItemListViewModel.SearchedItems));
			_listView.SetBinding(ListView.IsPullToRefreshEnabledProperty, nameof(ProductItemListViewModel.IsPullToRefreshEnabled));
			_listView.SetBinding(ListView.RefreshCommandProperty, nameof(ProductItemListViewModel.PullToRefreshCommand));
			_listView.SetBinding(ListView.IsRefreshingProperty, nameof(ProductItemListViewModel.IsPullingToRefresh));
			_listView.ItemTapped += ListView_ItemTapped;

			var close = new Button { Text = L.T("Close") };
			close.Clicked += async (s, e) => await Navigation.PopPopupAsync();
			var add = new Button { Text = L.T("Add project"), IsVisible = showAddButton, Command = ViewModel.AddCommand };

			var listArea = new Grid();
			listArea.Children.Add(_listView);
			listArea.Children.Add(SelectItemPage.CreateStatusView());

			var grid = new Grid
			{
				RowSpacing = 0,
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Star },
					new RowDefinition { Height = GridLength.Auto },
				},
			};
			grid.Children.Add(title, 0, 0);
			grid.Children.Add(searchBar, 0, 1);
			grid.Children.Add(listArea, 0, 2);
			grid.Children.Add(new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.End,
				Padding = new Thickness(8),
				Children = { add, close },
			}, 0, 3);

			Content = new Frame
			{
				Padding = 0,
				CornerRadius = 8,
				HasShadow = true,
				Margin = new Thickness(24, 48),
				BackgroundColor = Color.White,
				Content = grid,
			};

			ViewModel.ItemsChanged += ViewModel_ItemsChanged;
			ViewModel.Update(loadFromCache);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Not in the constructor: the subclass subscribes to ProductItemSelected after it.
			TryAutoSelect();
		}

		void ViewModel_ItemsChanged(object sender, EventArgs e)
		{
			TryAutoSelect();
		}

		/// <summary>
		/// Raises the item given as selected, once, as soon as the list has it.
		/// </summary>
		void TryAutoSelect()
		{
			if (!_autoSelectItem)
			{
				return;
			}
			var item = ViewModel.GetPreselectedItem();
			if (item != null)
			{
				_autoSelectItem = false;
				ProductItemSelected?.Invoke(this, item);
			}
		}

		void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			if (e.Item is ListItem listItem && listItem.Data is ProductItem item)
			{
				ProductItemSelected?.Invoke(this, item);
			}
		}

		/// <summary>
		/// Clears the selection, so the same item can be chosen again.
		/// </summary>
		protected void ResetSelectedItem()
		{
			_listView.SelectedItem = null;
		}

		protected override void DisposePage()
		{
			ViewModel.ItemsChanged -= ViewModel_ItemsChanged;
			PageClosed?.Invoke(this, EventArgs.Empty);
			base.DisposePage();
		}
	}
}
