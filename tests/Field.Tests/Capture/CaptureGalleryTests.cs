using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Caching.Synchronization;
using Field.Caching.Synchronization;
using Field.Models;
using Field.Service;
using Field.Utilities;
using Field.ViewModels;
using Xunit;

namespace Field.Tests.Capture
{
	public class CaptureGalleryTests : IDisposable
	{
		static readonly byte[] s_photo = { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 4, 0xFF, 0xD9 };

		public CaptureGalleryTests()
		{
			CaptureTestApp.Init();
			CaptureDataRecovery.Clear();
		}

		public void Dispose() => CaptureTestApp.End();

		static BimSelection Drawing()
		{
			var selection = BimSelection.From(3);
			selection.LocationType = Common.Models.LocationType.Point;
			selection.WorldPosition = new RalsaRo.Geometry3D.Double3(1, 2, 3);
			return selection;
		}

		/// <summary>
		/// The gallery saves its recovery data in the background: the metadata, then the photos.
		/// </summary>
		static bool RecoveryCopyWritten(CapturePhotoFile photo)
		{
			// The recovery keeps its files in the files folder it found first.
			var files = (Common.DependencyServices.IFileSystem)typeof(DataRecoveryBase<CaptureRecoveryDataContainer>)
				.GetField("FS", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
			return CaptureTestApp.WaitFor(() =>
				CaptureDataRecovery.HasData && Directory.EnumerateFiles(files.RootFolderPath, photo.Guid, SearchOption.AllDirectories).Any());
		}

		[Fact]
		public async Task New360PhotoIsQueuedWithItsFileAndTheRecoveryCopyIsDropped()
		{
			var page = (global::Field.Views.CaptureGalleryPage)await RegistrationUtilities.GetNewCapturePage(CaptureTypeEnum.Image360, Drawing());
			var viewModel = (CaptureGalleryViewModel)page.BindingContext;
			byte[] shown = null;
			viewModel.Item360Changed += (s, e) => shown = e.Item1;
			viewModel.LocationPointName = "Kitchen";

			viewModel.AddCapture360Item(CaptureTestApp.WriteFile("taken.jpg", s_photo), new DateTime(2024, 3, 5, 12, 0, 0, DateTimeKind.Utc));
			Assert.Equal(s_photo, shown);
			Assert.Equal("1 of 1", viewModel.PageIndicator);
			Assert.True(RecoveryCopyWritten(viewModel.Items[0]));

			viewModel.SaveCommand.Execute(null);

			var action = Assert.Single(Outbox<CaptureAction>.Instance.GetActions());
			Assert.Equal(CaptureTypeEnum.Image360, action.CaptureType);
			Assert.Equal("Kitchen", action.Data.Name);
			Assert.Equal(1, action.Data.Location.WorldX);
			var binary = Assert.Single(action.GetBinaryItems<APP_PostCaptureItem>());
			Assert.Equal(s_photo, File.ReadAllBytes(binary.LocalFilePath));
			Assert.Equal(CaptureTypeEnum.Image360, binary.PostObject.Type);
			Assert.False(CaptureDataRecovery.HasData);
		}

		static void TakePhoto(global::Field.Views.CaptureGalleryPage page) =>
			page.GetType().GetMethod("Add360Photo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(page, null);

		[Fact]
		public void NoPhotoIsAddedWhenNoCameraAnswers()
		{
			Common.Models.SharedOscClient.CameraAddress = "http://127.0.0.1:1/";
			var page = CaptureTestApp.Shown(new global::Field.Views.CaptureGalleryPage(Drawing(), CaptureTypeEnum.Image360));
			var viewModel = (CaptureGalleryViewModel)page.BindingContext;

			TakePhoto(page);

			Assert.True(CaptureTestApp.WaitFor(() => CaptureTestApp.Alerts.Any()));
			Assert.Equal("No camera connected", CaptureTestApp.Alerts[0].title);
			Assert.False(viewModel.HasItems);
		}

		/// <summary>
		/// The 360 capture 55 as the capture list and the cache hold it, its photo downloaded; the
		/// list's copy is the given seconds newer than the cached one.
		/// </summary>
		static async Task<APP_CaptureCompactItem> CachedCapture(double listNewerBySeconds)
		{
			var modified = new DateTime(2024, 3, 5, 12, 0, 0, DateTimeKind.Utc);
			const string url = "https://127.0.0.1:1/capture/55.jpg";
			await global::Field.Caching.ProjectCache.Instance.GetCaptureLocationPointCache(CaptureTestApp.ProjectID).SaveCaptureLocationPoint(new APP_CaptureLocationPoint
			{
				ID = 55,
				Name = "Lobby",
				Modified = modified,
				Location2 = new APP_ViewLocation(),
				Items = new System.Collections.Generic.List<APP_CaptureItem> { new APP_CaptureItem { ID = 5, Type = CaptureTypeEnum.Image360, ImageURL = url, CreationDate = global::Field.Utilities.ExtensionMethods.DateExtensions.ToSimpleDateTime(modified) } },
			});
			var listed = new APP_CaptureCompactItem { ID = 55, Name = "Lobby", Modified = modified.AddSeconds(listNewerBySeconds) };
			global::Field.Caching.ProjectCache.Instance.GetCaptureListCache(CaptureTestApp.ProjectID).UpdateItem(listed);
			Directory.CreateDirectory(Path.GetDirectoryName(Common.Caching.DataCache.Instance.GetLocalFilePath(url)));
			Common.Caching.DataCache.Instance.Add(url, s_photo);
			return listed;
		}

		[Fact]
		public async Task Saved360CaptureOpensOfflineFromTheCache()
		{
			var page = CaptureTestApp.Shown(new global::Field.Views.CaptureGalleryPage(await CachedCapture(0.5), CaptureTypeEnum.Image360));
			var viewModel = (CaptureGalleryViewModel)page.BindingContext;

			Assert.True(CaptureTestApp.WaitFor(() => viewModel.Current360Item != null && !viewModel.NoData));
			Assert.Equal(5, viewModel.Current360Item.ID);
			Assert.Equal("Lobby", viewModel.PageTitle);
			Assert.False(viewModel.CanDeleteCurrentItem);
			Assert.Equal("Update", viewModel.StatusIndicatorButtonTitle);
		}

		[Fact]
		public async Task OutdatedCachedCaptureIsDroppedAndOfflineShowsNoConnection()
		{
			var page = CaptureTestApp.Shown(new global::Field.Views.CaptureGalleryPage(await CachedCapture(5), CaptureTypeEnum.Image360));
			var viewModel = (CaptureGalleryViewModel)page.BindingContext;

			Assert.True(CaptureTestApp.WaitFor(() => viewModel.NoDataText == "No connection"));
			Assert.True(viewModel.NoData);
			Assert.False(viewModel.HasItems);
			Assert.Null(await global::Field.Caching.ProjectCache.Instance.GetCaptureLocationPointCache(CaptureTestApp.ProjectID).GetCaptureLocationPoint(55));
		}

		[Fact]
		public void UnsentAlbumIsRecoveredWithItsPhotosAndCanBeSent()
		{
			var viewModel = new CaptureGalleryViewModel(Drawing(), CaptureTypeEnum.Image360, null);
			viewModel.LocationPointName = "Stairs";
			viewModel.AddCapture360Item(CaptureTestApp.WriteFile("unsent.jpg", s_photo), DateTime.UtcNow);
			Assert.True(RecoveryCopyWritten(viewModel.Items[0]));
			var container = CaptureDataRecovery.Get();
			Assert.Equal("Stairs", container.PostLocationPoint.Name);

			// The app restarts: the dashboard offers the data and opens the gallery with it.
			Assert.Equal(CaptureTypeEnum.Image360, container.CaptureType);
			var photo = container.CapturePhotoFiles[0];
			Assert.Equal(s_photo, File.ReadAllBytes(photo.ImageURL));
			var recovered = new CaptureGalleryViewModel(container.PostLocationPoint, container.CaptureType, container.CapturePhotoFiles);
			recovered.Initialize();
			Assert.Equal("Stairs", recovered.PageTitle);
			recovered.Save();

			var action = Assert.Single(Outbox<CaptureAction>.Instance.GetActions());
			Assert.Equal(container.PostLocationPoint.Guid, action.ObjectGuid);
			Assert.Equal(s_photo, File.ReadAllBytes(Assert.Single(action.GetBinaryItems<APP_PostCaptureItem>()).LocalFilePath));
			Assert.False(CaptureDataRecovery.HasData);
		}

		[Fact]
		public void RecoveryKeepsServerPhotosButDropsNewOnesWhoseCopyIsMissing()
		{
			var serverPhoto = new CapturePhotoFile { ID = 12, ImageURL = "https://127.0.0.1/capture/12.jpg", CreationDate = DateTime.UtcNow, Type = CaptureTypeEnum.Photo };
			var lostPhoto = new CapturePhotoFile { ID = 0, ImageURL = Path.Combine(CaptureTestApp.Root, "gone.jpg"), CreationDate = DateTime.UtcNow, Type = CaptureTypeEnum.Photo };
			var point = CaptureUtilities.CreateEmptyPost(Drawing(), CaptureTypeEnum.Photo);

			CaptureDataRecovery.Save(point, new[] { serverPhoto, lostPhoto }.ToList(), false, CaptureTypeEnum.Photo);

			CaptureRecoveryDataContainer container = null;
			Assert.True(CaptureTestApp.WaitFor(() => CaptureDataRecovery.HasData && (container = CaptureDataRecovery.Get()) != null));
			Assert.Equal(point.Guid, container.PostLocationPoint.Guid);
			Assert.Equal(CaptureTypeEnum.Photo, container.CaptureType);
			Assert.Equal(new[] { serverPhoto.Guid }, container.CapturePhotoFiles.Select(x => x.Guid));
		}

		[Fact]
		public void GalleryRefusesToSaveWithoutAName()
		{
			var viewModel = new CaptureGalleryViewModel((BimSelection)null, CaptureTypeEnum.Photo, null);
			viewModel.AddItem(new CapturePhotoFile { ImageURL = CaptureTestApp.WriteFile("album.jpg", s_photo), CreationDate = DateTime.UtcNow, Type = CaptureTypeEnum.Photo });
			viewModel.Location = Drawing();
			viewModel.LocationPointName = " ";

			viewModel.Save();

			Assert.Empty(Outbox<CaptureAction>.Instance.GetActions());
			Assert.Single(CaptureTestApp.Alerts);
		}
	}
}
