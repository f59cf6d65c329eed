using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Field.Caching;
using Field.Service;
using Field.ViewModels;
using Xunit;

namespace Field.Tests.Capture
{
	public class SelectCapturePhotosTests : IDisposable
	{
		public SelectCapturePhotosTests()
		{
			CaptureTestApp.Init();
		}

		public void Dispose() => CaptureTestApp.End();

		[Fact]
		public async Task AlbumShowsItsCachedPhotosByThumbnailOrSignedImage()
		{
			await ProjectCache.Instance.GetCaptureLocationPointCache(CaptureTestApp.ProjectID).SaveCaptureLocationPoint(new APP_CaptureLocationPoint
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

			Assert.True(CaptureTestApp.WaitFor(() => viewModel.ImageCollectionItems?.Count == 2));
			Assert.Equal("https://127.0.0.1/capture/1_thumb.jpg", viewModel.ImageCollectionItems[0].Url);
			Assert.StartsWith("https://127.0.0.1/capture/2.jpg?auth=auth", viewModel.ImageCollectionItems[1].Url);
			Assert.Equal(new[] { 1, 2 }, viewModel.ImageCollectionItems.Select(x => ((APP_CaptureItem)x.Data).ID));
			Assert.Equal("2 photos", viewModel.PhotosFooterText);
			Assert.False(viewModel.NoData);
		}
	}
}
