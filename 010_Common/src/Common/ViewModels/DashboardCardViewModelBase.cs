using System;
using System.Collections.Generic;
using System.Linq;
using Common.Caching;

namespace Common.ViewModels
{
	/// <summary>
	/// View model of a dashboard card showing the items of one cache: the card shows the items
	/// (built by UpdateItems whenever the cache changes), a badge, a loading state while the cache
	/// updates and NoItemsText when there are none.
	/// </summary>
	public abstract class DashboardCardViewModelBase<T> : ViewModelBase
	{
		/// <summary>
		/// The cache the card shows (set with SetCache).
		/// </summary>
		protected AsyncProgramCacheBase Cache { get; private set; }

		IEnumerable<T> _Items;
		public IEnumerable<T> Items
		{
			get { return _Items; }
			set
			{
				_Items = value;
				OnPropertyChanged();
				UpdateNoData();
			}
		}

		int _BadgeValue;
		public int BadgeValue
		{
			get { return _BadgeValue; }
			set
			{
				_BadgeValue = value;
				OnPropertyChanged();
			}
		}

		bool _Loading;
		/// <summary>
		/// True while the cache updates and there is nothing to show yet.
		/// </summary>
		public bool Loading
		{
			get { return _Loading; }
			private set
			{
				_Loading = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Whether the card is shown at all.
		/// </summary>
		public virtual bool ShowCard => true;

		public virtual DateTime? LastUpdated => Cache?.LastUpdated;

		/// <summary>
		/// Text the card shows when it has no items.
		/// </summary>
		protected virtual string NoItemsText => null;

		/// <summary>
		/// Builds Items (and the badge) from the cache.
		/// </summary>
		protected abstract void UpdateItems();

		/// <summary>
		/// Sets the cache the card shows, builds the items from what it holds and follows its changes.
		/// </summary>
		protected void SetCache(AsyncProgramCacheBase cache)
		{
			if (Cache != null)
			{
				Cache.CacheChanged -= Cache_CacheChanged;
				Cache.StatusChanged -= Cache_StatusChanged;
			}
			Cache = cache;
			if (Cache != null)
			{
				Cache.CacheChanged += Cache_CacheChanged;
				Cache.StatusChanged += Cache_StatusChanged;
			}
			UpdateItems();
			UpdateBusy();
		}

		/// <summary>
		/// Updates the cache (from the server unless <paramref name="loadFromCache"/>).
		/// </summary>
		public void Update(bool loadFromCache = false)
		{
			if (Cache == null)
			{
				return;
			}
			_ = Cache.Update(loadFromCache, remote: true, overrideCooldown: !loadFromCache);
			UpdateBusy();
		}

		void Cache_CacheChanged(object sender, EventArgs e)
		{
			UpdateItems();
			UpdateBusy();
			OnPropertyChanged(nameof(LastUpdated));
		}

		void Cache_StatusChanged(object sender, bool failed)
		{
			UpdateBusy();
			OnPropertyChanged(nameof(LastUpdated));
		}

		void UpdateBusy()
		{
			IsBusy = Cache?.Updating ?? false;
			Loading = IsBusy && !(Items?.Any() ?? false);
			UpdateNoData();
		}

		void UpdateNoData()
		{
			NoData = !(Items?.Any() ?? false);
			NoDataText = NoItemsText;
			ShowNoData = NoData && !Loading;
		}

		protected override void DisposeViewModel()
		{
			if (Cache != null)
			{
				Cache.CacheChanged -= Cache_CacheChanged;
				Cache.StatusChanged -= Cache_StatusChanged;
			}
			base.DisposeViewModel();
		}
	}
}
