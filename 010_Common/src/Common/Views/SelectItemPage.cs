using System;
using System.Collections.Generic;
using System.Linq;
using Common.Controls;
using Common.DependencyServices;
using Common.Utilities;
using Common.ViewModels;
using Xamarin.Forms;

namespace Common.Views
{
	/// <summary>
	/// A page listing ListItems (plain or in groups) with a search bar, pull to refresh and a status
	/// indicator. Tapping an item raises ItemSelected (through OnItemSelected); in multi-select mode
	/// taps check items and the Done button raises ItemsSelected with the checked ones.
	/// </summary>
	public class SelectItemPage : ExtendedContentPage
	{
		public event EventHandler<ListItem> ItemSelected;

		public event EventHandler<List<ListItem>> ItemsSelected;

		SelectItemViewModel _ViewModel;
		/// <summary>
		/// The list's view model; setting it rebinds the page.
		/// </summary>
		public SelectItemViewModel ViewModel
		{
			get { return _ViewModel; }
			set
			{
				_ViewModel = value;
				BindingContext = value;
			}
		}

		readonly ListView _listView;
		readonly SearchBar _searchBar;
		readonly Label _topStatusBar;

		bool _multiSelectMode;
		/// <summary>
		/// When set, tapping an item checks or unchecks it and the Done button reports the checked
		/// items through ItemsSelected.
		/// </summary>
		public bool MultiSelectMode
		{
			get { return _multiSelectMode; }
			set
			{
				_multiSelectMode = value;
				UpdateButtons();
			}
		}

		/// <summary>
		/// Shown as a modal page (its buttons close it rather than going back).
		/// </summary>
		public bool IsPresentationStyleModal { get; set; }

		bool _topStatusBarEnabled;
		/// <summary>
		/// Shows a bar over the list telling when the device is offline.
		/// </summary>
		public bool TopStatusBarEnabled
		{
			get { return _topStatusBarEnabled; }
			set
			{
				_topStatusBarEnabled = value;
				UpdateTopStatusBar();
			}
		}

		/// <summary>
		/// The item selected in the list; set to null to let the same item be tapped again.
		/// </summary>
		public ListItem SelectedItem
		{
			get { return _listView.SelectedItem as ListItem; }
			set { _listView.SelectedItem = value; }
		}

		public SelectItemPage() : this(new SelectItemViewModel(), null)
		{
		}

		public SelectItemPage(string title) : this(title, new SelectItemViewModel())
		{
		}

		public SelectItemPage(string title, List<ViewModelSearchable<ListItem>.ItemGroup> groups) : this(title)
		{
			ViewModel.SetCollectionFromList(groups);
		}

		public SelectItemPage(string title, List<ListItem> items, DataTemplate itemTemplate = null, SortType orderBy = SortType.Default)
			: this(new SelectItemViewModel { PageTitle = title, OrderBy = orderBy }, itemTemplate)
		{
			ViewModel.SetCollectionFromList(items);
		}

		public SelectItemPage(string title, SelectItemViewModel viewModel) : this(viewModel, null)
		{
			viewModel.PageTitle = title;
		}

		public SelectItemPage(SelectItemViewModel viewModel, DataTemplate itemTemplate = null)
		{
			this.SetBinding(TitleProperty, nameof(SelectItemViewModel.PageTitle));

			_topStatusBar = new Label
			{
				IsVisible = false,
				HorizontalTextAlignment = TextAlignment.Center,
				Padding = new Thickness(8, 4),
				BackgroundColor = Color.FromHex("#FFE9A6"),
				Text = L.T("No internet connection"),
			};

			_searchBar = new SearchBar { Placeholder = L.T("Search") };
			_searchBar.TextChanged += (s, e) => ViewModel?.PerformSearch(e.NewTextValue);

			_listView = new ListView(ListViewCachingStrategy.RecycleElement)
			{
				ItemTemplate = itemTemplate ?? CreateItemTemplate(),
				GroupHeaderTemplate = CreateGroupHeaderTemplate(),
				HasUnevenRows = true,
			};
			_listView.SetBinding(ListView.ItemsSourceProperty, nameof(SelectItemViewModel.SearchedItems));
			_listView.SetBinding(ListView.IsGroupingEnabledProperty, nameof(SelectItemViewModel.GroupItems));
			_listView.SetBinding(ListView.IsPullToRefreshEnabledProperty, nameof(SelectItemViewModel.IsPullToRefreshEnabled));
			_listView.SetBinding(ListView.RefreshCommandProperty, nameof(SelectItemViewModel.PullToRefreshCommand));
			_listView.SetBinding(ListView.IsRefreshingProperty, nameof(SelectItemViewModel.IsPullingToRefresh));
			_listView.ItemTapped += ListView_ItemTapped;

			var footer = new Label { HorizontalTextAlignment = TextAlignment.Center, FontSize = 12, Padding = new Thickness(8) };
			footer.SetBinding(Label.TextProperty, nameof(SelectItemViewModel.TableFooterText));
			_listView.Footer = footer;

			var grid = new Grid
			{
				RowSpacing = 0,
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Star },
				},
			};
			grid.Children.Add(_topStatusBar, 0, 0);
			grid.Children.Add(_searchBar, 0, 1);
			grid.Children.Add(_listView, 0, 2);
			grid.Children.Add(CreateStatusView(), 0, 2);
			Content = grid;

			ViewModel = viewModel;
			UpdateButtons();
		}

		/// <summary>
		/// Called for a tapped item (single-select mode); raises ItemSelected.
		/// </summary>
		protected virtual void OnItemSelected(ListItem selectedItem)
		{
			ItemSelected?.Invoke(this, selectedItem);
		}

		async void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			if (!(e.Item is ListItem item))
			{
				return;
			}
			if (!item.IsEnabled)
			{
				SelectedItem = null;
				await ShowDisabledMessage(this, item);
				return;
			}
			if (MultiSelectMode)
			{
				item.Checked = !item.Checked;
				SelectedItem = null;
				return;
			}
			OnItemSelected(item);
		}

		/// <summary>
		/// Tells why a disabled item can't be chosen (its title and message, when it has them).
		/// </summary>
		internal static System.Threading.Tasks.Task ShowDisabledMessage(Page page, ListItem item)
		{
			string title = null, message = null;
			switch ((object)item.DisabledMessageFunc?.Invoke())
			{
				case ValueTuple<string, string> texts:
					(title, message) = texts;
					break;
				case string text:
					title = text;
					break;
			}
			if (string.IsNullOrEmpty(title) && string.IsNullOrEmpty(message))
			{
				return System.Threading.Tasks.Task.CompletedTask;
			}
			return page.DisplayAlert(title, message, L.T("OK"));
		}

		/// <summary>
		/// Toolbar items of the page (besides the Done button of the multi-select mode).
		/// </summary>
		public virtual List<ExtendedToolbarItem> GetToolbarItems()
		{
			return new List<ExtendedToolbarItem>();
		}

		/// <summary>
		/// Builds the toolbar again from GetToolbarItems and the selection mode.
		/// </summary>
		public void UpdateButtons()
		{
			ToolbarItems.Clear();
			foreach (var item in GetToolbarItems() ?? new List<ExtendedToolbarItem>())
			{
				ToolbarItems.Add(item);
			}
			if (MultiSelectMode)
			{
				ToolbarItems.Add(new ExtendedToolbarItem
				{
					Text = L.T("Done"),
					Priority = 0,
					Order = ToolbarItemOrder.Primary,
					Command = new Command(() => ItemsSelected?.Invoke(this, GetCheckedItems())),
				});
			}
		}

		/// <summary>
		/// The checked items, in list order (groups in their order).
		/// </summary>
		List<ListItem> GetCheckedItems()
		{
			return GetAllItems().Where(item => item.Checked).ToList();
		}

		IEnumerable<ListItem> GetAllItems()
		{
			if (ViewModel == null)
			{
				return Enumerable.Empty<ListItem>();
			}
			return ViewModel.GroupItems
				? ViewModel.GroupedItems?.SelectMany(group => group) ?? Enumerable.Empty<ListItem>()
				: ViewModel.UngroupedItems ?? Enumerable.Empty<ListItem>();
		}

		/// <summary>
		/// The item with the given ID (null when there is none).
		/// </summary>
		public ListItem GetItem(int id)
		{
			return GetAllItems().FirstOrDefault(item => item.ID == id);
		}

		/// <summary>
		/// Shows the error text (or the generic error) instead of the list.
		/// </summary>
		public void ShowErrorStatus(string title = null, string detail = null)
		{
			ViewModel?.ShowErrorStatus(title, detail);
		}

		/// <summary>
		/// Shows the page busy (loading) or done.
		/// </summary>
		public void UpdateStatus(bool loading = false)
		{
			ViewModel?.UpdateStatus(loading);
			if (ViewModel != null && !loading)
			{
				ViewModel.NoData = ViewModel.GetItemCount() == 0;
				ViewModel.ShowNoData = false;
			}
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			UpdateTopStatusBar();
		}

		void UpdateTopStatusBar()
		{
			_topStatusBar.IsVisible = TopStatusBarEnabled && !DependencyServiceFactory.AppUtils.IsInternetAvailable();
		}

		protected override void DisposePage()
		{
			base.DisposePage();
			ViewModel?.Dispose();
		}

		#region Views

		/// <summary>
		/// Row of a ListItem: icon, name, detail beside and under it, a check mark and its more button.
		/// </summary>
		internal static DataTemplate CreateItemTemplate()
		{
			return new DataTemplate(() =>
			{
				var image = new Image { WidthRequest = 24, HeightRequest = 24, VerticalOptions = LayoutOptions.Center };
				image.SetBinding(Image.SourceProperty, nameof(ListItem.Image));
				image.SetBinding(IsVisibleProperty, nameof(ListItem.Image), converter: new NotEmptyConverter());

				var name = new Label { VerticalOptions = LayoutOptions.Center };
				name.SetBinding(Label.TextProperty, nameof(ListItem.Name));
				name.SetBinding(Label.FontAttributesProperty, nameof(ListItem.FontAttribute));

				var verticalDetail = new Label { FontSize = 12, TextColor = Color.Gray };
				verticalDetail.SetBinding(Label.TextProperty, nameof(ListItem.VerticalDetail));
				verticalDetail.SetBinding(IsVisibleProperty, nameof(ListItem.VerticalDetail), converter: new NotEmptyConverter());

				var detail = new Label { TextColor = Color.Gray, VerticalOptions = LayoutOptions.Center };
				detail.SetBinding(Label.TextProperty, nameof(ListItem.Detail));

				var check = new Label { Text = "✓", VerticalOptions = LayoutOptions.Center, TextColor = Color.FromHex("#0A7BC2") };
				check.SetBinding(IsVisibleProperty, nameof(ListItem.Checked));

				var more = new ImageButton { Source = "More.png", WidthRequest = 24, HeightRequest = 24, BackgroundColor = Color.Transparent, VerticalOptions = LayoutOptions.Center };
				more.SetBinding(IsVisibleProperty, nameof(ListItem.ShowMoreButton));
				more.Clicked += (s, e) => (more.BindingContext as ListItem)?.InvokeMoreButtonClicked();

				var texts = new StackLayout { Spacing = 0, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.FillAndExpand, Children = { name, verticalDetail } };
				var row = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Padding = new Thickness(16, 10),
					Children = { image, texts, detail, check, more },
				};
				row.SetBinding(OpacityProperty, nameof(ListItem.IsEnabled), converter: new EnabledOpacityConverter());
				return new ViewCell { View = row };
			});
		}

		internal static DataTemplate CreateGroupHeaderTemplate()
		{
			return new DataTemplate(() =>
			{
				var label = new Label { FontAttributes = FontAttributes.Bold, Padding = new Thickness(16, 8), FontSize = 13 };
				label.SetBinding(Label.TextProperty, nameof(ViewModelSearchable<ListItem>.ItemGroup.Name));
				return new ViewCell { View = label };
			});
		}

		/// <summary>
		/// Spinner while busy, and the no-data title, detail and refresh button.
		/// </summary>
		internal static View CreateStatusView()
		{
			var spinner = new ActivityIndicator { HorizontalOptions = LayoutOptions.Center };
			spinner.SetBinding(ActivityIndicator.IsRunningProperty, nameof(ViewModelBase.ShowActivityIndicator));
			spinner.SetBinding(IsVisibleProperty, nameof(ViewModelBase.ShowActivityIndicator));

			var title = new Label { HorizontalTextAlignment = TextAlignment.Center, FontAttributes = FontAttributes.Bold };
			title.SetBinding(Label.TextProperty, nameof(ViewModelBase.NoDataText));
			var detail = new Label { HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.Gray };
			detail.SetBinding(Label.TextProperty, nameof(ViewModelBase.NoDataDetail));
			var refresh = new Button { Text = L.T("Refresh") };
			refresh.SetBinding(Button.CommandProperty, nameof(ViewModelBase.RefreshCommand));
			refresh.SetBinding(IsVisibleProperty, nameof(ViewModelBase.ShowRefreshButton));

			var noData = new StackLayout { Children = { title, detail, refresh } };
			noData.SetBinding(IsVisibleProperty, nameof(ViewModelBase.ShowNoData));

			var status = new StackLayout
			{
				VerticalOptions = LayoutOptions.Center,
				Padding = new Thickness(24),
				InputTransparent = false,
				Children = { spinner, noData },
			};
			// The status view covers the list only while it shows something.
			status.SetBinding(IsVisibleProperty, new MultiBinding
			{
				Bindings =
				{
					new Binding(nameof(ViewModelBase.ShowActivityIndicator)),
					new Binding(nameof(ViewModelBase.ShowNoData)),
				},
				Converter = new AnyTrueConverter(),
			});
			return status;
		}

		class NotEmptyConverter : IValueConverter
		{
			public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
				=> !string.IsNullOrEmpty(value as string);

			public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
				=> null;
		}

		class EnabledOpacityConverter : IValueConverter
		{
			public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
				=> value is bool enabled && !enabled ? 0.4 : 1.0;

			public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
				=> null;
		}

		class AnyTrueConverter : IMultiValueConverter
		{
			public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
				=> values?.Any(v => v is bool b && b) ?? false;

			public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
				=> null;
		}

		#endregion
	}
}
