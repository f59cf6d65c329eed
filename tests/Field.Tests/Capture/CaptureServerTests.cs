using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using BIMProxy;
using Common.Caching.Synchronization;
using Common.Models;
using Common.Utilities;
using Field.Caching;
using Field.Controls;
using Field.Caching.Synchronization;
using Field.Models;
using Field.Service;
using Field.Tests.Server;
using Field.Tests.Views;
using Field.Utilities;
using Field.ViewModels;
using Field.ViewModels.Popups;
using Field.Views;
using OscCamera;
using Rg.Plugins.Popup.Services;
using Xunit;

namespace Field.Tests.Capture
{
	/// <summary>
	/// Photo albums, 360° photos and site walks from the app's pages to the server replacement (School Extension lets
	/// its members add them, Harbour Offices does not), the 360° camera being the stand-in in stubs/OscCamera.
	/// </summary>
	[Collection("OscCamera")]
	public class CaptureServerTests : IDisposable
	{
		const int Project = 1002;
		readonly string cameraAddress = SharedOscClient.CameraAddress;
		readonly OscCameraServer camera = OscCameraServer.Start(0);

		public CaptureServerTests()
		{
			SharedOscClient.CameraAddress = camera.Address;
		}

		public void Dispose()
		{
			SharedOscClient.CameraAddress = cameraAddress;
			camera.Dispose();
		}

		static BimSelection OnDrawing()
		{
			var selection = BimSelection.From(3);
			selection.LocationType = LocationType.Point;
			selection.WorldPosition = new RalsaRo.Geometry3D.Double3(1, 2, 3);
			return selection;
		}

		static Task Sent<T>() where T : class, ISynchronizable, new() =>
			LocalServerApp.Until(() => Outbox<T>.Instance.GetActions().Count == 0, "the outbox to send the " + typeof(T).Name);

		static async Task<CaptureListCache> CaptureList()
		{
			var list = ProjectCache.Instance.GetCaptureListCache(Project);
			await list.Update(loadFromCache: false, remote: true, overrideCooldown: true);
			return list;
		}

		static byte[] Uploaded(LocalServerApp app, APP_CaptureItem item) => app.Server.Data.UploadSlots[item.ImageURL.Split('/').Last()].Data;

		/// <summary>
		/// A new site walk from the start: A-100 opened on the Locations tab; Home → New registration → SiteWalk → New
		/// SiteWalk; its start in the Classroom, the walk recorded with the camera, its end in the Corridor.
		/// </summary>
		async Task<CaptureSiteWalkPage> RecordedWalk(LocalServerApp app)
		{
			await NewCapture(app, "SiteWalk", "New SiteWalk");
			await LocalServerApp.Until(() => LocalServerApp.Top is CaptureSiteWalkPage, "the site walk page");
			var page = (CaptureSiteWalkPage)LocalServerApp.Top;
			var viewModel = (CaptureSiteWalkViewModel)page.BindingContext;

			await ChooseOnTheDrawing(app, page, "StartLocationFrame", 5, 5);

			LocationTests.Tap(app, (Xamarin.Forms.View)page.FindByName("RecordingFrame"));
			await LocalServerApp.Until(() => LocalServerApp.Dialogs.Any(d => d.Title == "Select camera"), "the cameras");
			app.PressDialog("RICOH THETA X");
			await LocationTests.TapWhenShown(app, "Continue");
			await LocalServerApp.Until(() => LocalServerApp.Top.BindingContext is SitewalkRecordingViewModel, "the recording popup");
			var recording = (SitewalkRecordingViewModel)LocalServerApp.Top.BindingContext;
			await LocalServerApp.Until(() => recording.ButtonLabel == L.T("Start (singular)"), "the camera to be ready");
			app.OnMain(() => recording.ButtonCommand.Execute(null));
			await LocalServerApp.Until(() => camera.IsShooting && recording.IsShooting, "the recording to start");
			// Finish takes 15 s of recording: the recording's clock (started once the camera said so) is set back by
			// 20 s, and the next tick shows them.
			app.OnMain(() => typeof(SitewalkRecordingViewModel).GetField("RecordingStartTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(recording, DateTime.Now.AddSeconds(-20)));
			await LocalServerApp.Until(() => recording.Label?.StartsWith("00:2") == true, "20 s of recording");
			app.OnMain(() => recording.ButtonCommand.Execute(null));
			// The recording is in: the connection guide closed before the recording began, so no popup is left open.
			await LocalServerApp.Until(() => viewModel.RecordDetailText != null && PopupNavigation.Instance.PopupStack.Count == 0 && LocalServerApp.Top == page, "the site walk page with the recording, no popup open");
			await ChooseOnTheDrawing(app, page, "EndLocationFrame", 20, 7);
			return page;
		}

		/// <summary>
		/// A-100 opened on the Locations tab (a capture's location page opens on it); Home → New registration → the
		/// capture kind, then the row of the new capture.
		/// </summary>
		static async Task NewCapture(LocalServerApp app, string kind, string row)
		{
			await LocationTests.OpenGroundFloorPlan(app);
			app.PressTab("Home");
			app.PressToolbar("New registration");
			await LocalServerApp.Until(() => LocalServerApp.Top is SelectRegistrationTypePage, "the type picker");
			await LocationTests.TapWhenShown(app, kind);
			await LocalServerApp.Until(() => LocalServerApp.Rows().OfType<Common.Controls.Tree.TreeNode>().Any(n => n.Title == row), "'" + row + "'");
			app.TapRow(item => ((Common.Controls.Tree.TreeNode)item).Title == row);
		}

		static async Task ChooseOnTheDrawing(LocalServerApp app, CaptureSiteWalkPage page, string frame, double u, double v)
		{
			LocationTests.Tap(app, (Xamarin.Forms.View)page.FindByName(frame));
			await ChooseOnTheShownDrawing(app, u, v);
			await LocalServerApp.Until(() => LocalServerApp.Top == page, "the site walk page again");
		}

		/// <summary>The location page's drawing, once laid out: a tap at (u, v), then Choose.</summary>
		static async Task ChooseOnTheShownDrawing(LocalServerApp app, double u, double v)
		{
			await LocalServerApp.Until(() => LocalServerApp.Top is DrawingPage drawing && FormsTestPlatform.Find<DrawingTileMapView>(drawing)?.Width > 0, "the drawing");
			LocationTests.TapMap(app, (DrawingPage)LocalServerApp.Top, u, v);
			await LocationTests.TapWhenShown(app, "Choose");
		}

		[Theory]
		[InlineData(1002, true)]
		[InlineData(1001, false)]
		public async Task NewRegistrationOffersPhotosAndSiteWalksOnlyWhereTheProjectAllowsThem(int projectID, bool offered)
		{
			using var app = new LocalServerApp();
			await app.OpenProject(projectID);

			var modes = new SelectRegistrationTypeViewModel(null, null, RegistrationType.None, null, false, null, null, null).AllowedRegistrationModes.Select(m => m.Mode).ToList();

			Assert.Equal(offered, modes.Contains(RegistrationMode.CapturePhotos));
			Assert.Equal(offered, modes.Contains(RegistrationMode.CaptureSiteWalk));
			Assert.Contains(RegistrationMode.Task, modes);
			Assert.Equal(offered, await RegistrationUtilities.GetNewCapturePage(CaptureTypeEnum.Image360, null) != null);
		}

		/// <summary>
		/// Two photos picked into a new album go through the capture outbox (each to the binary store first); the
		/// capture list has the album, and opened from it the gallery shows both photos.
		/// </summary>
		[Fact]
		public async Task PhotoAlbumWithTwoPhotosIsSentAndListed()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project);
			var page = (CaptureGalleryPage)await RegistrationUtilities.GetNewCapturePage(CaptureTypeEnum.Photo, null);
			var viewModel = (CaptureGalleryViewModel)page.BindingContext;
			var photos = new[] { OscCameraServer.Photo(1), OscCameraServer.Photo(2) };
			var folder = Directory.CreateTempSubdirectory("album").FullName;
			viewModel.AddCapturePhotoItems(photos.Select((bytes, i) =>
			{
				var path = Path.Combine(folder, "photo" + i + ".jpg");
				File.WriteAllBytes(path, bytes);
				return new PhotoFile { OriginalPath = path, ThumbnailPath = path };
			}).ToList());
			viewModel.LocationChanged = true;
			viewModel.Location = OnDrawing();
			viewModel.LocationPointName = "Stair core";

			viewModel.SaveCommand.Execute(null);
			await Sent<CaptureAction>();

			var stored = Assert.Single(app.Server.Data.FindProject(Project).CapturePoints);
			Assert.Equal(("Stair core", CaptureTypeEnum.Photo), (stored.Name, stored.Type));
			Assert.Equal(photos.Select(Convert.ToBase64String).OrderBy(b => b), stored.Items.Select(item => Convert.ToBase64String(Uploaded(app, item))).OrderBy(b => b));
			var listed = Assert.Single((await CaptureList()).CapturePhotoAlbumItems);
			Assert.Equal(("Stair core", "2"), (listed.Name, listed.CountString));
			var gallery = new CaptureGalleryViewModel(listed, CaptureTypeEnum.Photo);
			gallery.Initialize();
			await LocalServerApp.Until(() => gallery.Items.Count == 2, "the album's photos");
			Assert.Equal(stored.Items.Select(i => i.ImageURL).OrderBy(u => u), gallery.Items.Select(i => i.ImageURL).OrderBy(u => u));
			Directory.Delete(folder, true);
		}

		/// <summary>
		/// Job 13's 360° photo from the start: A-100 opened on the Locations tab; Home → New registration → Photos → New
		/// 360 photo → More → Take 360 photo (the sphere viewer draws the camera's picture on its GL thread), More → Select
		/// location, a tap in the Classroom and Choose, Close → Save changes: the photo is committed at its point and
		/// shows, with no status text, in the gallery opened from its spot on the drawing.
		/// </summary>
		[Fact]
		public async Task Photo360TakenWithTheCameraIsSentAndShownInTheGallery()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project);
			await NewCapture(app, "Photos", "New 360 photo");
			await LocalServerApp.Until(() => LocalServerApp.Top is CaptureGalleryPage, "the 360 photo page");
			var page = (CaptureGalleryPage)LocalServerApp.Top;
			var viewModel = (CaptureGalleryViewModel)page.BindingContext;

			await More(app, "Take 360 photo");
			await LocalServerApp.Until(() => viewModel.HasItems, "the photo from the camera");
			await More(app, "Select location");
			await ChooseOnTheShownDrawing(app, 8, 7);
			await LocalServerApp.Until(() => LocalServerApp.Top == page && viewModel.Location != null, "the photo's location");
			app.PressToolbar("Close");
			await LocalServerApp.Until(() => LocalServerApp.Dialogs.Any(), "the save question");
			app.PressDialog("Save changes");

			var school = app.Server.Data.FindProject(Project);
			await LocalServerApp.Until(() => school.CapturePoints.Count > 0 && Outbox<CaptureAction>.Instance.GetActions().Count == 0, "the 360° photo committed");
			var point = Assert.Single(school.CapturePoints);
			var taken = Assert.Single(camera.Files);
			Assert.Equal((CaptureTypeEnum.Image360, "Classroom 001"), (point.Type, point.Name));
			Assert.Equal((8, 7), ((int)Math.Round(point.Location.MapU), (int)Math.Round(point.Location.MapV)));
			Assert.Equal(taken.Data, Uploaded(app, Assert.Single(point.Items)));

			// Opened from the drawing: Locations, the registration filter on Photos, a tap on its spot and its row in the
			// sheet; the gallery fetches the photo and shows it with no status text.
			await TapOnTheFilteredDrawing(app, "Photos", RegistrationMode.CapturePhotos, 8, 7);
			await LocationTests.TapWhenShown(app, "Classroom 001");
			await LocalServerApp.Until(() => (LocalServerApp.Top as CaptureGalleryPage)?.FindByName("ViewerContainer") is Xamarin.Forms.ContentView { Content: Common.Controls.SphericalView }, "the 360° photo shown");
			var gallery = (CaptureGalleryViewModel)LocalServerApp.Top.BindingContext;
			Assert.Equal((point.Items[0].ID, "Classroom 001"), (gallery.Current360Item.ID, gallery.PageTitle));
			Assert.False(gallery.ShowNoData, gallery.NoDataText);
		}

		/// <summary>A-100 on the Locations tab, its registration filter set to <paramref name="filter"/>, then a tap at (u, v).</summary>
		static async Task<DrawingPage> TapOnTheFilteredDrawing(LocalServerApp app, string filter, RegistrationMode mode, double u, double v)
		{
			app.PressTab("Locations");
			var plan = (DrawingPage)LocalServerApp.Shown;
			await LocationTests.TapWhenShown(app, "DrawingFilterSelectButton");
			await LocalServerApp.Until(() => LocalServerApp.Top is global::Field.Views.Popups.RegistrationFilterMainPage, "the registration filter");
			await LocationTests.TapWhenShown(app, filter);
			app.PressToolbar("OK");
			await LocalServerApp.Until(() => LocalServerApp.Top == plan && ((DrawingViewModel)plan.BindingContext).RegistrationMode == mode, "the drawing's " + filter);
			LocationTests.TapMap(app, plan, u, v);
			return plan;
		}

		/// <summary>The gallery's More button, then the item of the action sheet it opens.</summary>
		static async Task More(LocalServerApp app, string item)
		{
			app.PressToolbar("More");
			await LocalServerApp.Until(() => LocalServerApp.Dialogs.Any(d => d.Items?.Contains(item) == true), "'" + item + "' offered");
			app.PressDialog(item);
		}

		/// <summary>
		/// Job 14 from the start: A-100 opened on the Locations tab; Home → New registration → SiteWalk → New SiteWalk; its
		/// start in the Classroom, the walk recorded with the camera (its video fetched in parts), its end in the Corridor;
		/// "Save and continue SiteWalk" keeps it and starts the next walk where it ended, "Transfer SiteWalks" fetches the
		/// video, and the outbox uploads it part by part and commits it: the server has it, and A-100 with its
		/// registration filter on SiteWalk lists it where it starts.
		/// </summary>
		[Fact]
		public async Task SiteWalkIsRecordedTransferredInPartsAndListed()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project);
			camera.VideoLength = 10484320 + 5000;
			var page = await RecordedWalk(app);
			var viewModel = (CaptureSiteWalkViewModel)page.BindingContext;

			await LocationTests.TapWhenShown(app, "Save and continue SiteWalk");
			await LocalServerApp.Until(() => viewModel.PendingLabel == "1 pending transfer" && viewModel.EndLocation == null, "the walk to be saved and the next to start");
			Assert.Equal((20, 7), ((int)Math.Round(viewModel.StartLocation.MapPosition.Value.X), (int)Math.Round(viewModel.StartLocation.MapPosition.Value.Y)));
			await LocationTests.TapWhenShown(app, "Transfer SiteWalks");
			await LocalServerApp.Until(() => (LocalServerApp.Top.BindingContext as TransferSiteWalkViewModel)?.FinishedDownloadingAllFiles == true, "the video to be fetched");
			await LocationTests.TapWhenShown(app, "Done");
			await LocalServerApp.Until(() => LocalServerApp.MainPage.Navigation.ModalStack.Count == 0, "the site walk to close");
			await Sent<CaptureSiteWalkAction>();

			var video = Assert.Single(camera.Files).Data;
			var project = app.Server.Data.FindProject(Project);
			var walk = Assert.Single(project.SiteWalks);
			Assert.Equal(2, walk.FileNames.Count);
			Assert.Equal(video, walk.FileNames.SelectMany(name => project.SiteWalkParts[walk.Guid][name]).ToArray());
			Assert.Equal(((5, 5), (20, 7)), (((int)Math.Round(walk.Start.MapU), (int)Math.Round(walk.Start.MapV)), ((int)Math.Round(walk.End.MapU), (int)Math.Round(walk.End.MapV))));
			var metadata = MiraTro.Shared.SiteWalkMetadata.FromJson(walk.MetadataJson);
			Assert.Equal(("30", "12345678", ".MP4"), (metadata.Fps, metadata.SerialNumber, metadata.FileExtension));

			// Where the walks are listed: A-100 on the Locations tab, its registration filter set to SiteWalk; a tap on
			// the walk's start lists it in the drawing's sheet.
			var plan = await TapOnTheFilteredDrawing(app, "SiteWalk", RegistrationMode.CaptureSiteWalk, 5, 5);
			await LocalServerApp.Until(() => FormsTestPlatform.Find<BottomSheetDrawing>(plan)?.RegistrationItems?.OfType<CaptureSiteWalkDrawingCalloutItem>().Any(item => item.SiteWalkPathParentID == walk.ID) == true, "the walk in the drawing's sheet");

			// Its row opens the walk's viewer over the drawing on the start's frame; Next moves to the end.
			Common.Controls.DrawingBottomSheetItemGrid row = null;
			await LocalServerApp.Until(() => (row = FormsTestPlatform.Find<Common.Controls.DrawingBottomSheetItemGrid>(FormsTestPlatform.Find<BottomSheetDrawing>(plan))) != null, "the walk's row");
			app.OnMain(() => LocationTests.Tap(row));
			SiteWalkNavigatorView viewer = null;
			await LocalServerApp.Until(() => (viewer = FormsTestPlatform.Find<SiteWalkNavigatorView>(plan)) != null, "the walk's viewer");
			var walkViewer = (SiteWalkNavigatorViewViewModel)viewer.BindingContext;
			await LocalServerApp.Until(() => !walkViewer.NoData && walkViewer.PathPoints != null, "the walk's first frame");
			Assert.Equal(walk.Path.Select(p => (int?)p.ID), walkViewer.PathPoints.Select(p => p.LocationPointID));
			Assert.Equal(walk.Path[0].ID, walkViewer.CurrentLocationPointID);
			var next = LocalServerApp.Descendants(viewer).OfType<SiteWalkNavigationButton>().Single(b => (b.Image as Xamarin.Forms.FileImageSource)?.File == "NavigateNext.png");
			app.OnMain(() => next.OnTapped());
			await LocalServerApp.Until(() => walkViewer.CurrentLocationPointID == walk.Path[1].ID && !walkViewer.NoData, "the walk's next frame");
		}

		/// <summary>
		/// Job 14 offline: saved in airplane mode, the walk's video can't be fetched ("No connection", transfer later), so
		/// the walk waits in the outbox. Back online, its row in More → Outbox opens it; its end is moved and the page's
		/// "Transfer video" fetches the video and sends the walk: the server has it from its start to its new end.
		/// </summary>
		[Fact]
		public async Task SiteWalkWaitingInTheOutboxIsChangedAndSentFromItsRow()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project);
			await RecordedWalk(app);
			Android.Net.ConnectivityManager.AirplaneMode = true;
			await LocationTests.TapWhenShown(app, "Save and continue SiteWalk");
			await LocationTests.TapWhenShown(app, "Transfer SiteWalks");
			await LocalServerApp.Until(() => (LocalServerApp.Top.BindingContext as TransferSiteWalkViewModel)?.Heading == "No connection", "the camera not to be reached");
			app.OnMain(() => app.Activity.OnBackPressed());
			await LocalServerApp.Until(() => LocalServerApp.Dialogs.Any(), "transfer later?");
			app.PressDialog("Transfer later");
			await LocalServerApp.Until(() => LocalServerApp.MainPage.Navigation.ModalStack.Count == 0, "the site walk to close");
			Android.Net.ConnectivityManager.AirplaneMode = false;

			app.PressTab("More");
			app.Tap("Outbox");
			await LocalServerApp.Until(() => LocalServerApp.Top is OutboxPage && LocalServerApp.Rows().Count == 1, "the walk in the outbox");
			app.TapRow(row => row is OutboxViewModel.CaptureSiteWalkOutboxItem);
			await LocalServerApp.Until(() => LocalServerApp.Top is CaptureSiteWalkPage, "the walk from the outbox");
			var reopened = (CaptureSiteWalkPage)LocalServerApp.Top;
			await ChooseOnTheDrawing(app, reopened, "EndLocationFrame", 22, 8);
			await LocationTests.TapWhenShown(app, "Transfer video");
			await LocalServerApp.Until(() => (LocalServerApp.Top.BindingContext as TransferSiteWalkViewModel)?.FinishedDownloadingAllFiles == true, "the video to be fetched");
			await LocationTests.TapWhenShown(app, "Done");
			await Sent<CaptureSiteWalkAction>();

			var walk = Assert.Single(app.Server.Data.FindProject(Project).SiteWalks);
			Assert.Equal(((5, 5), (22, 8)), (((int)Math.Round(walk.Start.MapU), (int)Math.Round(walk.Start.MapV)), ((int)Math.Round(walk.End.MapU), (int)Math.Round(walk.End.MapV))));
		}
	}
}
