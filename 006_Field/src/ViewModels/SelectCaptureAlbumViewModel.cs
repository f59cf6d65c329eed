/*
 * Shows the capture photo albums of the current project from a shared capture list cache. The
 * constructor gets the cache for ProjectID and subscribes to its change and status events. Update
 * either pokes the cache or asks it to reload. Each event then copies the cache's album list into
 * PhotoAlbums and refreshes the empty-state display. DisposeViewModel removes both handlers so the
 * cache stops calling into this view model after it is disposed.
 */
using System;
using System.Linq;
using Field.Service;
using Field.Utilities;
using Common.Caching;
using Common.ViewModels;
using Field.Caching;
using System.Collections.Generic;
using Common.Utilities;
using Xamarin.Forms;

namespace Field.ViewModels
{
	public class SelectCaptureAlbumViewModel : ViewModelBase
	{
		private List<APP_CaptureCompactItem> _PhotoAlbums;
		private readonly CaptureListCache Cache;

		public List<APP_CaptureCompactItem> PhotoAlbums
		{
			get
			{
				return _PhotoAlbums;
			}
			set
			{
				_PhotoAlbums = value;
				OnPropertyChanged(nameof(PhotoAlbums));
			}
		}

		public SelectCaptureAlbumViewModel()
		{
			PageTitle = L.T("Photo albums");

			// ProjectID is read from the base class at construction, so the cache is bound to
			// whichever project is current at that moment.
			Cache = ProjectCache.Instance.GetCaptureListCache(ProjectID);

			RefreshCommand = new ClickCommand(() => Update(false));

			PullToRefreshCommand = new Command(() => PullToRefresh());

			// These handlers are the only place PhotoAlbums is filled, because the constructor
			// starts no load itself.
			Cache.CacheChanged += Cache_CacheChanged;
			Cache.StatusChanged += Cache_StatusChanged;
		}

		/// <summary>
		/// With true the cache is only poked; with the default false it is asked to update with the
		/// flags (false, true, true). UpdateBusy runs right after, so the empty state shows what
		/// the cache holds before any new result arrives.
		/// </summary>
		public void Update(bool loadFromCache = false)
		{
			if (loadFromCache)
			{
				Cache.Poke(true);
			}
			else
			{
				Cache.Update(false, true, true);
			}

			UpdateBusy();
		}

		private void PullToRefresh()
		{
			IsPullingToRefresh = true;
			Update();
		}

		private void Cache_CacheChanged(object sender, EventArgs e)
		{
			PhotoAlbums = Cache.CapturePhotoAlbumItems;
			UpdateBusy();
		}

		private void Cache_StatusChanged(object sender, bool e)
		{
			UpdateBusy();
		}

		private void UpdateBusy()
		{
			var albums = Cache.CapturePhotoAlbumItems;
			// A null list and an empty list both count as no data.
			bool hasValue = albums?.Any() == true;

			NoData = !hasValue;
			UpdateNoData(Cache, true, L.T("No photo albums"), "");
		}

		protected override void DisposeViewModel()
		{
			base.DisposeViewModel();

			Cache.CacheChanged -= Cache_CacheChanged;
			Cache.StatusChanged -= Cache_StatusChanged;
		}
	}
}
