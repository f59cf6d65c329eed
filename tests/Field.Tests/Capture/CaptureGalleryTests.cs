/*
 * Drives the capture gallery page and view model against a LocalServerApp with project 1002 open
 * and airplane mode on, so every step must work from local stores. Each test writes photo files
 * into its own temporary folder from one tiny generated JPEG and starts with empty recovery data.
 * The tests cover saving a new 360 photo to the CaptureAction outbox, the alert when no camera
 * answers, and opening or dropping a cached capture depending on its age. They also cover
 * restoring and sending an unsent album, the order of background recovery saves, dropping lost
 * local photos and refusing an unnamed save.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Caching.Synchronization;
using Field.Caching.Synchronization;
using Field.Models;
using Field.Service;
using Field.Tests.Server;
using Field.Utilities;
using Field.ViewModels;
using Xunit;

namespace Field.Tests.Capture
{
	/// <summary>
	/// The gallery of School Extension, the phone in airplane mode.
	/// </summary>
	[Collection("OscCamera")]
	public class CaptureGalleryTests : IDisposable
	{
		const int ProjectID = 1002;
		/// <summary>
		/// The image is made once, and every byte comparison in the tests is made against this same
		/// array.
		/// </summary>
		static readonly byte[] s_photo = Jpeg();

		/// <summary>A small grey JPEG, as a camera's 360° picture (the viewer decodes it).</summary>
		static byte[] Jpeg()
		{
			using var stream = new MemoryStream();
			// The image is 8 by 4 pixels with three bytes per pixel, so 96 bytes all set to 128,
			// encoded at quality 90.
			new StbImageWriteSharp.ImageWriter().WriteJpg(Enumerable.Repeat((byte)128, 8 * 4 * 3).ToArray(), 8, 4, StbImageWriteSharp.ColorComponents.RedGreenBlue, stream, 90);
			return stream.ToArray();
		}
		readonly LocalServerApp app = new LocalServerApp();
		/// <summary>
		/// CreateTempSubdirectory gives each test instance its own new folder whose name starts
		/// with "gallery".
		/// </summary>
		readonly string folder = Directory.CreateTempSubdirectory("gallery").FullName;

		public CaptureGalleryTests()
		{
			// A constructor cannot await, so it blocks. The project is opened before airplane mode
			// is switched on.
			app.OpenProject(ProjectID).Wait();
			Android.Net.ConnectivityManager.AirplaneMode = true;
			// Clearing first keeps a recovery copy from an earlier test out of the HasData checks.
			CaptureDataRecovery.Clear();
		}

		public void Dispose()
		{
			app.Dispose();
			Directory.Delete(folder, true);
		}

		string WriteFile(string name)
		{
			var path = Path.Combine(folder, name);
			File.WriteAllBytes(path, s_photo);
			return path;
		}

		/// <summary>
		/// These are the titles of every dialog shown so far, in order.
		/// </summary>
		static string[] Alerts => LocalServerApp.Dialogs.Select(d => d.Title).ToArray();

		/// <summary>
		/// The location is drawing 3 with a point at (1, 2, 3). The first test expects the posted
		/// location's WorldX to be 1, from this X.
		/// </summary>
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
		static Task RecoveryCopyWritten(CapturePhotoFile photo)
		{
			// The recovery keeps its files in the files folder it found first.
			var files = (Common.DependencyServices.IFileSystem)typeof(DataRecoveryBase<CaptureRecoveryDataContainer>)
				.GetField("FS", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
			// The helper waits until recovery data exists and a file named with the photo's Guid
			// lies under the recovery's files folder. The folder is read from the non-public
			// static field FS by reflection.
			return LocalServerApp.Until(() =>
				CaptureDataRecovery.HasData && Directory.EnumerateFiles(files.RootFolderPath, photo.Guid, SearchOption.AllDirectories).Any(), "the recovery copy");
		}

		[Fact]
		public async Task New360PhotoIsQueuedWithItsFileAndTheRecoveryCopyIsDropped()
		{
			var page = (global::Field.Views.CaptureGalleryPage)await RegistrationUtilities.GetNewCapturePage(CaptureTypeEnum.Image360, Drawing());
			var viewModel = (CaptureGalleryViewModel)page.BindingContext;
			byte[] shown = null;
			// Item1 carries the bytes the viewer is given, so the check proves it received the
			// file's contents.
			viewModel.Item360Changed += (s, e) => shown = e.Item1;
			viewModel.LocationPointName = "Kitchen";

			viewModel.AddCapture360Item(WriteFile("taken.jpg"), new DateTime(2024, 3, 5, 12, 0, 0, DateTimeKind.Utc));
			Assert.Equal(s_photo, shown);
			Assert.Equal("1 of 1", viewModel.PageIndicator);
			// The wait lets the background recovery write land first. Save is then expected to
			// remove a copy that already exists, and a late write cannot bring HasData back
			// afterwards.
			await RecoveryCopyWritten(viewModel.Items[0]);

			viewModel.SaveCommand.Execute(null);

			var action = Assert.Single(Outbox<CaptureAction>.Instance.GetActions());
			Assert.Equal(CaptureTypeEnum.Image360, action.CaptureType);
			Assert.Equal("Kitchen", action.Data.Name);
			// WorldX comes from the X of the location set in Drawing.
			Assert.Equal(1, action.Data.Location.WorldX);
			var binary = Assert.Single(action.GetBinaryItems<APP_PostCaptureItem>());
			// The queued binary item must point to a local file that still holds the photo's
			// bytes.
			Assert.Equal(s_photo, File.ReadAllBytes(binary.LocalFilePath));
			Assert.Equal(CaptureTypeEnum.Image360, binary.PostObject.Type);
			Assert.False(CaptureDataRecovery.HasData);
		}

		/// <summary>
		/// This calls the page's non-public instance method Add360Photo with no arguments. If that
		/// method is missing, GetMethod returns null and the Invoke call throws.
		/// </summary>
		static void TakePhoto(global::Field.Views.CaptureGalleryPage page) =>
			page.GetType().GetMethod("Add360Photo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(page, null);

		[Fact]
		public async Task NoPhotoIsAddedWhenNoCameraAnswers()
		{
			// No camera answers at port 1 on the loopback address, so the capture attempt is
			// expected to fail.
			Common.Models.SharedOscClient.CameraAddress = "http://127.0.0.1:1/";
			var page = (global::Field.Views.CaptureGalleryPage)await RegistrationUtilities.GetNewCapturePage(CaptureTypeEnum.Image360, Drawing());
			var viewModel = (CaptureGalleryViewModel)page.BindingContext;

			// The page is pushed on the main thread before the photo is taken, so the alert raised
			// by TakePhoto has a shown page.
			app.OnMain(() => LocalServerApp.Shown.Navigation.PushAsync(page, false));
			app.OnMain(() => TakePhoto(page));

			await LocalServerApp.Until(() => Alerts.Any(), "an alert");
			Assert.Equal("No camera connected", Alerts[0]);
			Assert.False(viewModel.HasItems);
		}

		/// <summary>
		/// The 360 capture 55 as the capture list and the cache hold it, its photo downloaded; the
		/// list's copy is the given seconds newer than the cached one.
		/// </summary>
		static async Task<APP_CaptureCompactItem> CachedCapture(double listNewerBySeconds)
		{
			var modified = new DateTime(2024, 3, 5, 12, 0, 0, DateTimeKind.Utc);
			// Nothing is downloaded from this URL. The bytes are added straight to DataCache under
			// it.
			const string url = "https://127.0.0.1:1/capture/55.jpg";
			await global::Field.Caching.ProjectCache.Instance.GetCaptureLocationPointCache(ProjectID).SaveCaptureLocationPoint(new APP_CaptureLocationPoint
			{
				ID = 55,
				Name = "Lobby",
				Modified = modified,
				Location2 = new APP_ViewLocation(),
				Items = new System.Collections.Generic.List<APP_CaptureItem> { new APP_CaptureItem { ID = 5, Type = CaptureTypeEnum.Image360, ImageURL = url, CreationDate = global::Field.Utilities.ExtensionMethods.DateExtensions.ToSimpleDateTime(modified) } },
			});
			var listed = new APP_CaptureCompactItem { ID = 55, Name = "Lobby", Modified = modified.AddSeconds(listNewerBySeconds) };
			global::Field.Caching.ProjectCache.Instance.GetCaptureListCache(ProjectID).UpdateItem(listed);
			// The folder of the file's local path is created before Add.
			Directory.CreateDirectory(Path.GetDirectoryName(Common.Caching.DataCache.Instance.GetLocalFilePath(url)));
			Common.Caching.DataCache.Instance.Add(url, s_photo);
			return listed;
		}

		[Fact]
		public async Task Saved360CaptureOpensOfflineFromTheCache()
		{
			var viewModel = new CaptureGalleryViewModel(await CachedCapture(0.5), CaptureTypeEnum.Image360);
			viewModel.Initialize();

			await LocalServerApp.Until(() => viewModel.Current360Item != null && !viewModel.NoData, "the cached capture");
			Assert.Equal(5, viewModel.Current360Item.ID);
			Assert.Equal("Lobby", viewModel.PageTitle);
			Assert.False(viewModel.CanDeleteCurrentItem);
			// The capture came from the server, so it is expected not to be deletable, and the
			// status button is expected to read "Update".
			Assert.Equal("Update", viewModel.StatusIndicatorButtonTitle);
		}

		[Fact]
		public async Task OutdatedCachedCaptureIsDroppedAndOfflineShowsNoConnection()
		{
			var viewModel = new CaptureGalleryViewModel(await CachedCapture(5), CaptureTypeEnum.Image360);
			viewModel.Initialize();

			await LocalServerApp.Until(() => viewModel.NoDataText == "No connection", "No connection");
			Assert.True(viewModel.NoData);
			Assert.False(viewModel.HasItems);
			// The outdated copy is expected to be gone from the location-point cache. With
			// airplane mode on nothing can replace it, hence "No connection".
			Assert.Null(await global::Field.Caching.ProjectCache.Instance.GetCaptureLocationPointCache(ProjectID).GetCaptureLocationPoint(55));
		}

		[Fact]
		public async Task UnsentAlbumIsRecoveredWithItsPhotosAndCanBeSent()
		{
			// This is a new album for the drawing location with no earlier photos.
			var viewModel = new CaptureGalleryViewModel(Drawing(), CaptureTypeEnum.Image360, null);
			viewModel.LocationPointName = "Stairs";
			viewModel.AddCapture360Item(WriteFile("unsent.jpg"), DateTime.UtcNow);
			await RecoveryCopyWritten(viewModel.Items[0]);
			var container = CaptureDataRecovery.Get();
			// The name set before the photo was added is expected in the recovery copy.
			Assert.Equal("Stairs", container.PostLocationPoint.Name);

			// The app restarts: the dashboard offers the data and opens the gallery with it.
			Assert.Equal(CaptureTypeEnum.Image360, container.CaptureType);
			var photo = container.CapturePhotoFiles[0];
			Assert.Equal(s_photo, File.ReadAllBytes(photo.ImageURL));
			// The view model is built only from the container, so the photo path it uses is the
			// recovery's copy and not the original file.
			var recovered = new CaptureGalleryViewModel(container.PostLocationPoint, container.CaptureType, container.CapturePhotoFiles);
			recovered.Initialize();
			Assert.Equal("Stairs", recovered.PageTitle);
			recovered.Save();

			var action = Assert.Single(Outbox<CaptureAction>.Instance.GetActions());
			// The queued action is expected to carry the Guid of the recovered point, and saving
			// is expected to clear the recovery data.
			Assert.Equal(container.PostLocationPoint.Guid, action.ObjectGuid);
			Assert.Equal(s_photo, File.ReadAllBytes(Assert.Single(action.GetBinaryItems<APP_PostCaptureItem>()).LocalFilePath));
			Assert.False(CaptureDataRecovery.HasData);
		}

		[Fact]
		public async Task PhotoSavedJustBeforeTheNameStaysInTheRecoveryCopy()
		{
			var photo = new CapturePhotoFile { ImageURL = WriteFile("landing.jpg"), CreationDate = DateTime.UtcNow, Type = CaptureTypeEnum.Photo };
			var point = CaptureUtilities.CreateEmptyPost(Drawing(), CaptureTypeEnum.Photo);

			// As the gallery saves when a photo is added (with the photos), then when the point is named.
			CaptureDataRecovery.Save(point, new[] { photo }.ToList(), true, CaptureTypeEnum.Photo);
			point.Name = "Landing";
			CaptureDataRecovery.Save(point, new[] { photo }.ToList(), false, CaptureTypeEnum.Photo);

			await RecoveryCopyWritten(photo);
			CaptureRecoveryDataContainer container = null;
			// The condition assigns container, so after the wait it holds the copy that met it.
			await LocalServerApp.Until(() => (container = CaptureDataRecovery.Get())?.PostLocationPoint.Name == "Landing", "the named recovery copy");
			Assert.Equal(photo.Guid, Assert.Single(container.CapturePhotoFiles).Guid);
		}

		[Fact]
		public async Task RecoveryKeepsServerPhotosButDropsNewOnesWhoseCopyIsMissing()
		{
			// An ID of 12 with a remote URL marks a photo already on the server. The other photo
			// has ID 0 and a path that was never written, so it is expected to be dropped.
			var serverPhoto = new CapturePhotoFile { ID = 12, ImageURL = "https://127.0.0.1/capture/12.jpg", CreationDate = DateTime.UtcNow, Type = CaptureTypeEnum.Photo };
			var lostPhoto = new CapturePhotoFile { ID = 0, ImageURL = Path.Combine(folder, "gone.jpg"), CreationDate = DateTime.UtcNow, Type = CaptureTypeEnum.Photo };
			var point = CaptureUtilities.CreateEmptyPost(Drawing(), CaptureTypeEnum.Photo);

			CaptureDataRecovery.Save(point, new[] { serverPhoto, lostPhoto }.ToList(), false, CaptureTypeEnum.Photo);

			CaptureRecoveryDataContainer container = null;
			await LocalServerApp.Until(() => CaptureDataRecovery.HasData && (container = CaptureDataRecovery.Get()) != null, "the recovery copy");
			Assert.Equal(point.Guid, container.PostLocationPoint.Guid);
			Assert.Equal(CaptureTypeEnum.Photo, container.CaptureType);
			Assert.Equal(new[] { serverPhoto.Guid }, container.CapturePhotoFiles.Select(x => x.Guid));
		}

		[Fact]
		public async Task GalleryRefusesToSaveWithoutAName()
		{
			// The null is cast to BimSelection to choose this constructor overload. The location
			// is set afterwards.
			var viewModel = new CaptureGalleryViewModel((BimSelection)null, CaptureTypeEnum.Photo, null);
			viewModel.AddItem(new CapturePhotoFile { ImageURL = WriteFile("album.jpg"), CreationDate = DateTime.UtcNow, Type = CaptureTypeEnum.Photo });
			viewModel.Location = Drawing();
			// A name of only whitespace is expected to count as missing, so nothing is queued and
			// one alert appears.
			viewModel.LocationPointName = " ";

			viewModel.Save();

			Assert.Empty(Outbox<CaptureAction>.Instance.GetActions());
			await LocalServerApp.Until(() => Alerts.Length == 1, "an alert");
		}
	}
}
