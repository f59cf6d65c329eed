/*
 * Drives the site walk page and its view model. One test hands the page's recording-finished
 * handler a client whose camera cannot serve its files. The other validates a walk that has only a
 * start location. Shown lets a page run without being displayed, and OnLevel builds a start
 * location. The camera address is swapped per test and restored on dispose.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using BIMProxy;
using Common.Caching.Synchronization;
using Common.Models;
using Field.Caching.Synchronization;
using Field.Models;
using Field.Service;
using Field.Utilities;
using Field.ViewModels;
using MiraTro.Shared;
using OscCamera;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Field.Tests.Server;
using Xunit;

namespace Field.Tests.Capture
{
	/// <summary>
	/// The site walk page of School Extension, the 360° camera being the stand-in in stubs/OscCamera.
	/// </summary>
	[Collection("OscCamera")]
	public class CaptureSiteWalkTests : IAsyncLifetime
	{
		readonly LocalServerApp app = new LocalServerApp();
		readonly string cameraAddress = SharedOscClient.CameraAddress;

		public Task InitializeAsync() => app.OpenProject(1002);

		public Task DisposeAsync()
		{
			SharedOscClient.CameraAddress = cameraAddress;
			app.Dispose();
			return Task.CompletedTask;
		}

		static T Shown<T>(T page) where T : Xamarin.Forms.Page
		{
			// Set through reflection so that the page acts as if a platform were displaying it.
			typeof(Xamarin.Forms.VisualElement).GetProperty(nameof(Xamarin.Forms.VisualElement.IsPlatformEnabled)).SetValue(page, true);
			return page;
		}

		/// <summary>
		/// A point on a placed level seen as a cut (no drawing), where a site walk may start or end.
		/// </summary>
		static BimSelection OnLevel(double x)
		{
			var level = new ViewLevel { ID = 7, ExternalID = "LVL-7", Name = "Level 7", Type = LevelTypeEnum.Placed };
			var selection = BimSelection.From(3);
			selection.Level = level;
			// The drawing is built from the level alone, so the location is a cut with no image.
			selection.BimDrawing = new BimDrawing(level);
			selection.LocationType = Common.Models.LocationType.NonWall;
			selection.WorldPosition = new RalsaRo.Geometry3D.Double3(x, 0, 0);
			return selection;
		}

		[Fact]
		public async Task RecordingWhoseVideoCannotBeReadShowsTheFailureAndIsNotKept()
		{
			using var camera = OscCameraServer.Start(0);
			SharedOscClient.CameraAddress = camera.Address;
			// From here on every file read from the camera fails, so the recording started below
			// cannot be fetched.
			camera.FilesUnreadable = true;
			var client = new SharedOscClient(Camera360.RicohThetaX);
			// Options are set before capture starts, so a recording is running on the camera when
			// the page receives the client.
			await client.SetOptionsForRecording();
			await client.StartCapture();
			var page = Shown(new global::Field.Views.CaptureSiteWalkPage(OnLevel(1)));
			var viewModel = (CaptureSiteWalkViewModel)page.BindingContext;

			// A popup is pushed first, and the wait below expects the popup stack to be empty
			// again once the failure is handled.
			await PopupNavigation.Instance.PushAsync(new PopupPage());
			// The handler is private, so it is invoked through reflection with a null sender and
			// the client, as the recording popup would raise it.
			page.GetType().GetMethod("Popup_RecordingFinished", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(page, new object[] { null, client });

			await LocalServerApp.Until(() => viewModel.HasProcessingFailed && PopupNavigation.Instance.PopupStack.Count == 0, "the failure");
			Assert.False(viewModel.IsProcessingRecording);
			Assert.Null(viewModel.RecordDetailText);
			// The action is left without download information, so it does not point at the
			// unreadable video.
			Assert.False(viewModel.Action.HasDownloadInformation());
		}

		[Fact]
		public async Task WalkWithoutARecordingOrEndIsNotSaved()
		{
			var page = Shown(new global::Field.Views.CaptureSiteWalkPage(OnLevel(1)));
			var viewModel = (CaptureSiteWalkViewModel)page.BindingContext;

			// Validation shows an alert and finishes only after the alert is dismissed, so its
			// task is kept here and awaited after the button is pressed.
			var valid = viewModel.ValidateAndPrepareAction();

			await LocalServerApp.Until(() => LocalServerApp.Dialogs.Any(), "the alert");
			var alert = Assert.Single(LocalServerApp.Dialogs);
			Assert.Equal("Missing fields", alert.Title);
			Assert.Contains(Common.Utilities.L.T("Recording (noun)"), alert.Message);
			Assert.Contains("End location", alert.Message);
			// The start location came in through the page's constructor, so only the recording and
			// the end location are reported as missing.
			Assert.DoesNotContain("Start location", alert.Message);
			app.PressDialog(alert.ButtonTexts.Values.First());
			Assert.False(await valid);
			// A walk that fails validation is never committed to the outbox.
			Assert.Empty(Outbox<CaptureSiteWalkAction>.Instance.GetActions());
		}
	}
}
