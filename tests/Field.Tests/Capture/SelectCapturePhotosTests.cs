/*
 * Opens a capture album offline and checks that it is built from the project cache. A location
 * point saved to the cache is found by the compact item's ID. Each photo's URL is chosen from the
 * fields its item has.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Field.Caching;
using Field.Service;
using Field.Tests.Server;
using Field.ViewModels;
using Common.Models;
using Xunit;

namespace Field.Tests.Capture
{
	public class SelectCapturePhotosTests
	{
		/// <summary>
		/// An album of School Extension cached on the phone, opened in airplane mode.
		/// </summary>
		[Fact]
		public async Task AlbumShowsItsCachedPhotosByThumbnailOrSignedImage()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(1002);
			// With airplane mode on, the view model can only get the point from the cache saved
			// next.
			Android.Net.ConnectivityManager.AirplaneMode = true;
			await ProjectCache.Instance.GetCaptureLocationPointCache(1002).SaveCaptureLocationPoint(new APP_CaptureLocationPoint
			{
				ID = 31,
				Name = "Facade",
				Items = new List<APP_CaptureItem>
				{
					new APP_CaptureItem { ID = 1, ImageURL = "https://127.0.0.1/capture/1.jpg", ThumbnailURL = "https://127.0.0.1/capture/1_thumb.jpg" },
					new APP_CaptureItem { ID = 2, ImageURL = "https://127.0.0.1/capture/2.jpg" },
				},
			});

			var viewModel = new SelectCapturePhotosViewModel(new APP_CaptureCompactItem { ID = 31, Name = "Facade" });

			await LocalServerApp.Until(() => viewModel.ImageCollectionItems?.Count == 2, "the album's photos");
			// An item with a thumbnail URL shows that URL unchanged.
			Assert.Equal("https://127.0.0.1/capture/1_thumb.jpg", viewModel.ImageCollectionItems[0].Url);
			// Without a thumbnail, the full image URL gets the user's auth value appended as a
			// query parameter. StartsWith allows anything added after it.
			Assert.StartsWith("https://127.0.0.1/capture/2.jpg?auth=" + UserData.Auth, viewModel.ImageCollectionItems[1].Url);
			Assert.Equal(new[] { 1, 2 }, viewModel.ImageCollectionItems.Select(x => ((APP_CaptureItem)x.Data).ID));
			// The footer counts the photos shown.
			Assert.Equal("2 photos", viewModel.PhotosFooterText);
			Assert.False(viewModel.NoData);
		}
	}
}
