using System;
using System.Collections.Generic;
using System.Linq;
using Common.Controls;
using Common.Utilities;
using Common.ViewModels;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace Common.Views.Popups
{
	/// <summary>
	/// A popup listing ListItems (plain or in groups) to pick from. In single-select mode a tap
	/// raises ItemSelected and ItemsSelected (with that one item); in multi-select mode taps check
	/// items and Done raises ItemsSelected with the checked ones, in list order. Clear raises
	/// ItemsSelected with no items. The caller closes the popup after a selection; Cancel closes it
	/// and raises Cancelled.
	/// </summary>
	public class SelectItemPopupPage : ExtendedPopupPage
	{
		/// <summary>
		/// How the popup lists and selects.
		/// </summary>
		public class Configuration
		{
			/// <summary>Order of the items (alphabetical by default).</summary>
			public SortType OrderBy { get; set; } = SortType.Default;

			/// <summary>Start in multi-select mode.</summary>
			public bool MultiSelect { get; set; }

			/// <summary>Show a Clear button that selects nothing.</summary>
			public bool ShowClearButton { get; set; }

			/// <summary>Let the user switch between single and multi-select.</summary>
			public bool AllowToggleBetweenMultiSingleSelection { get; set; }

			public bool IsPullToRefreshEnabled { get; set; }

			public bool ShowSearchBar { get; set; } = true;
		}

		public event EventHandler<ListItem> ItemSelected;

		public event EventHandler<List<ListItem>> ItemsSelected;

		public event EventHandler Cancelled;

		/// <summary>
		/// Raised when the user pulls the list to refresh.
		/// </summary>
		public event EventHandler PulledToRefresh;

		public SelectItemViewModel ViewModel { get; }

		readonly Configuration _config;
		readonly ListView _listView;
		readonly Button _doneButton;
		readonly Button _toggleButton;
		bool _multiSelect;

		/// <summary>
		/// Whether the list shows the pull-to-refresh spinner.
		/// </summary>
		public bool IsPullToRefreshing
		{
			get { return ViewModel.IsPullingToRefresh; }
			set { ViewModel.IsPullingToRefresh = value; }
		}

		public SelectItemPopupPage(string title, List<ListItem> items, Configuration config = null) : this(title, config)
		{
			SetItemList(items);
		}

		public SelectItemPopupPage(string title, List<ViewModelSearchable<ListItem>.ItemGroup> items, Configuration config = null) : this(title, config)
		{
			ViewModel.SetCollectionFromList(items ?? new List<ViewModelSearchable<ListItem>.ItemGroup>());
			InitSelectionMode();
		}

		public SelectItemPopupPage(string title = null, Configuration config = null)
		{
			_config = config ?? new Configuration();
			ViewModel = new SelectItemViewModel
			{
				PageTitle = title,
				OrderBy = _config.OrderBy,
				IsPullToRefreshEnabled = _config.IsPullToRefreshEnabled,
			};
			ViewModel.PullToRefreshCommand = new Command(() =>
			{
				ViewModel.IsPullingToRefresh = true;
				PulledToRefresh?.Invoke(this, EventArgs.Empty);
			});
			BindingContext = ViewModel;

			var titleLabel = new Label { FontAttributes = FontAttributes.Bold, FontSize = 17, Padding = new Thickness(16, 16, 16, 8) };
			titleLabel.SetBinding(Label.TextProperty, nameof(SelectItemViewModel.PageTitle));

			var searchBar = new SearchBar { Placeholder = L.T("Search"), IsVisible = _config.ShowSearchBar };
			searchBar.TextChanged += (s, e) => ViewModel.PerformSearch(e.NewTextValue);

			_listView = new ListView(ListViewCachingStrategy.RecycleElement)
			{
				ItemTemplate = SelectItemPage.CreateItemTemplate(),
				GroupHeaderTemplate = SelectItemPage.CreateGroupHeaderTemplate(),
				HasUnevenRows = true,
			};
			_listView.SetBinding(ListView.ItemsSourceProperty, nameof(SelectItemViewModel.SearchedItems));
			_listView.SetBinding(ListView.IsGroupingEnabledProperty, nameof(SelectItemViewModel.GroupItems));
			_listView.SetBinding(ListView.IsPullToRefreshEnabledProperty, nameof(SelectItemViewModel.IsPullToRefreshEnabled));
			_listView.SetBinding(ListView.RefreshCommandProperty, nameof(SelectItemViewModel.PullToRefreshCommand));
			_listView.SetBinding(ListView.IsRefreshingProperty, nameof(SelectItemViewModel.IsPullingToRefresh));
			_listView.ItemTapped += ListView_ItemTapped;

			var cancelButton = new Button { Text = L.T("Cancel") };
			cancelButton.Clicked += (s, e) => Cancel();
			var clearButton = new Button { Text = L.T("Clear"), IsVisible = _config.ShowClearButton };
			clearButton.Clicked += (s, e) => Clear();
			_toggleButton = new Button { IsVisible = _config.AllowToggleBetweenMultiSingleSelection };
			_toggleButton.Clicked += (s, e) => SetMultiSelect(!_multiSelect);
			_doneButton = new Button { Text = L.T("Done"), FontAttributes = FontAttributes.Bold };
			_doneButton.Clicked += (s, e) => Done();

			var buttons = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.End,
				Padding = new Thickness(8),
				Children = { _toggleButton, clearButton, cancelButton, _doneButton },
			};

			var listArea = new Grid();
			listArea.Children.Add(_listView);
			listArea.Children.Add(SelectItemPage.CreateStatusView());

			var frame = new Frame
			{
				Padding = 0,
				CornerRadius = 8,
				HasShadow = true,
				Margin = new Thickness(24, 48),
				BackgroundColor = Color.White,
				Content = new Grid
				{
					RowSpacing = 0,
					RowDefinitions =
					{
						new RowDefinition { Height = GridLength.Auto },
						new RowDefinition { Height = GridLength.Auto },
						new RowDefinition { Height = GridLength.Star },
						new RowDefinition { Height = GridLength.Auto },
					},
				},
			};
			var grid = (Grid)frame.Content;
			grid.Children.Add(titleLabel, 0, 0);
			grid.Children.Add(searchBar, 0, 1);
			grid.Children.Add(listArea, 0, 2);
			grid.Children.Add(buttons, 0, 3);
			Content = frame;

			SetMultiSelect(_config.MultiSelect);
		}

		/// <summary>
		/// Shows these items (replacing the list).
		/// </summary>
		public void SetItemList(List<ListItem> items)
		{
			ViewModel.SetCollectionFromList(items ?? new List<ListItem>());
			InitSelectionMode();
		}

		/// <summary>
		/// When the user may switch modes, a list that already has several checked items opens in
		/// multi-select mode.
		/// </summary>
		void InitSelectionMode()
		{
			if (_config.AllowToggleBetweenMultiSingleSelection && !_multiSelect && GetAllItems().Count(item => item.Checked) > 1)
			{
				SetMultiSelect(true);
			}
		}

		void SetMultiSelect(bool multiSelect)
		{
			_multiSelect = multiSelect;
			_doneButton.IsVisible = multiSelect;
			_toggleButton.Text = multiSelect ? L.T("Select one") : L.T("Select multiple");
		}

		/// <summary>
		/// Whether the popup is in multi-select mode now.
		/// </summary>
		public bool MultiSelect => _multiSelect;

		async void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			_listView.SelectedItem = null;
			if (!(e.Item is ListItem item))
			{
				return;
			}
			if (!item.IsEnabled)
			{
				await SelectItemPage.ShowDisabledMessage(this, item);
				return;
			}
			if (_multiSelect)
			{
				item.Checked = !item.Checked;
				return;
			}

			foreach (var other in GetAllItems())
			{
				other.Checked = other == item;
			}
			ItemSelected?.Invoke(this, item);
			ItemsSelected?.Invoke(this, new List<ListItem> { item });
		}

		void Done()
		{
			ItemsSelected?.Invoke(this, GetAllItems().Where(item => item.Checked).ToList());
		}

		void Clear()
		{
			foreach (var item in GetAllItems())
			{
				item.Checked = false;
			}
			ItemsSelected?.Invoke(this, new List<ListItem>());
		}

		async void Cancel()
		{
			Cancelled?.Invoke(this, EventArgs.Empty);
			await Navigation.PopPopupAsync();
		}

		protected override bool OnBackButtonPressed()
		{
			Cancel();
			return true;
		}

		IEnumerable<ListItem> GetAllItems()
		{
			return ViewModel.GroupItems
				? ViewModel.GroupedItems?.SelectMany(group => group) ?? Enumerable.Empty<ListItem>()
				: ViewModel.UngroupedItems ?? Enumerable.Empty<ListItem>();
		}

		/// <summary>
		/// Shows the error text (or the generic error) instead of the list.
		/// </summary>
		public void ShowErrorStatus(string title = null, string detail = null)
		{
			ViewModel.ShowErrorStatus(title, detail);
		}

		/// <summary>
		/// Shows the list busy (loading) or done.
		/// </summary>
		public void UpdateStatus(bool loading = false)
		{
			ViewModel.UpdateStatus(loading);
			if (!loading)
			{
				ViewModel.NoData = ViewModel.GetItemCount() == 0;
				ViewModel.ShowNoData = false;
			}
		}
	}
}
