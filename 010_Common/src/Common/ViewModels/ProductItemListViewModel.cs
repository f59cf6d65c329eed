using System;
using System.Linq;
using System.Windows.Input;
using Common.Caching;
using Common.Controls;
using Common.Models;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.ViewModels
{
	/// <summary>
	/// View model of the product item (project) list: the items of the cache as a searchable list,
	/// the busy and no-data state of the cache, and the add button.
	/// </summary>
	public class ProductItemListViewModel : SelectItemViewModel
	{
		/// <summary>
		/// Raised when the user asks to add a project.
		/// </summary>
		public event EventHandler AddClicked;

		/// <summary>
		/// Raised when the cache has new items.
		/// </summary>
		public event EventHandler ItemsChanged;

		public ProductItemListCache Cache { get; }

		public bool ShowAddButton { get; }

		public ICommand AddCommand { get; }

		readonly string _selectedItemID;
		readonly string _selectedSoldUnitID;

		public ProductItemListViewModel(ProductItemListCache cache, string selectedItemID, string selectedSoldUnitID, bool showAddButton)
		{
			Cache = cache;
			_selectedItemID = selectedItemID;
			_selectedSoldUnitID = selectedSoldUnitID;
			ShowAddButton = showAddButton;
			PageTitle = L.T("Projects");
			OrderBy = SortType.Name;
			IsPullToRefreshEnabled = true;
			ShowRefreshButton = true;
			AddCommand = new Command(() => AddClicked?.Invoke(this, EventArgs.Empty));
			PullToRefreshCommand = new Command(() =>
			{
				IsPullingToRefresh = true;
				Update(false);
			});
			RefreshCommand = new Command(() => Update(false));

			Cache.CacheChanged += Cache_CacheChanged;
			Cache.StatusChanged += Cache_StatusChanged;
			SetItems();
		}

		/// <summary>
		/// Updates the cache: from the device first when <paramref name="loadFromCache"/>, then from
		/// the server.
		/// </summary>
		public void Update(bool loadFromCache)
		{
			_ = Cache.Update(loadFromCache, remote: true, overrideCooldown: !loadFromCache);
			UpdateState();
		}

		/// <summary>
		/// The item given as selected when the list was opened (null when it isn't in the list).
		/// </summary>
		public ProductItem GetPreselectedItem()
		{
			if (string.IsNullOrEmpty(_selectedItemID))
			{
				return null;
			}
			return Cache.ProductItems?.FirstOrDefault(item => item.ItemId == _selectedItemID
				&& (string.IsNullOrEmpty(_selectedSoldUnitID) || item.SoldUnitId == _selectedSoldUnitID));
		}

		void SetItems()
		{
			var selected = GetPreselectedItem();
			SetCollectionFromList((Cache.ProductItems ?? new System.Collections.Generic.List<ProductItem>())
				.Select(item => new ListItem { Name = item.Name, Data = item, Checked = item == selected })
				.ToList());
			UpdateState();
		}

		void Cache_CacheChanged(object sender, EventArgs e)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				SetItems();
				ItemsChanged?.Invoke(this, EventArgs.Empty);
			});
		}

		void Cache_StatusChanged(object sender, bool failed)
		{
			Device.BeginInvokeOnMainThread(UpdateState);
		}

		void UpdateState()
		{
			UpdateNoDataWithDefaultBehaviour(Cache, L.T("No projects"), null);
		}

		protected override void DisposeViewModel()
		{
			Cache.CacheChanged -= Cache_CacheChanged;
			Cache.StatusChanged -= Cache_StatusChanged;
			base.DisposeViewModel();
		}
	}
}
