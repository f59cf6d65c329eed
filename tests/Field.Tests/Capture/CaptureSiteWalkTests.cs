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
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xunit;

namespace Field.Tests.Capture
{
	public class CaptureSiteWalkTests : IDisposable
	{
		const string VideoPath = "/files/100RICOH/R0010077.MP4";

		public CaptureSiteWalkTests()
		{
			CaptureTestApp.Init();
		}

		public void Dispose() => CaptureTestApp.End();

		/// <summary>
		/// A point on a placed level seen as a cut (no drawing), where a site walk may start or end.
		/// </summary>
		static BimSelection OnLevel(double x)
		{
			var level = new ViewLevel { ID = 7, ExternalID = "LVL-7", Name = "Level 7", Type = LevelTypeEnum.Placed };
			var selection = BimSelection.From(3);
			selection.Level = level;
			selection.BimDrawing = new BimDrawing(level);
			selection.LocationType = Common.Models.LocationType.NonWall;
			selection.WorldPosition = new RalsaRo.Geometry3D.Double3(x, 0, 0);
			return selection;
		}

		/// <summary>
		/// The camera after a recording: it names the new video when told to stop and lists it with
		/// its size, frame rate and length.
		/// </summary>
		static TestOscCamera RecordingCamera()
		{
			var camera = new TestOscCamera();
			var url = camera.Address.TrimEnd('/') + VideoPath;
			camera.Files[VideoPath] = new byte[] { 1, 2, 3 };
			camera.Results["camera.stopCapture"] = "{\"fileUrls\":[\"" + url + "\"]}";
			camera.Results["camera.listFiles"] = "{\"entries\":[{\"fileUrl\":\"" + url + "\",\"size\":3000000,\"_frameRate\":30,\"_recordTime\":70}]}";
			camera.Results["camera.getOptions"] = "{\"options\":{\"remainingVideoSeconds\":1200,\"fileFormat\":{\"_frameRate\":30}}}";
			return camera;
		}

		[Fact]
		public async Task RecordedWalkBetweenTwoPointsIsSavedWithWhereItsVideoLies()
		{
			using var camera = RecordingCamera();
			var page = CaptureTestApp.Shown((global::Field.Views.CaptureSiteWalkPage)await RegistrationUtilities.GetNewCapturePage(CaptureTypeEnum.SiteWalk, OnLevel(1)));
			var viewModel = (CaptureSiteWalkViewModel)page.BindingContext;
			var walk = viewModel.Action;
			CaptureSiteWalkAction next = null;
			viewModel.RecordAnotherSiteWalk += (s, action) => next = action;

			// The recording popup hands the camera over when the user finishes recording; popups other tests
			// left open would stay after the page closes it.
			if (PopupNavigation.Instance.PopupStack.Count > 0)
				await PopupNavigation.Instance.PopAllAsync(false);
			await PopupNavigation.Instance.PushAsync(new PopupPage());
			page.GetType().GetMethod("Popup_RecordingFinished", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(page, new object[] { null, new SharedOscClient(Camera360.RicohThetaX) });
			Assert.True(CaptureTestApp.WaitFor(() => viewModel.RecordDetailText != null && PopupNavigation.Instance.PopupStack.Count == 0));
			Assert.True(viewModel.IsRecordingChanged);
			viewModel.EndLocation = OnLevel(20);

			viewModel.PrimaryButtonCommand.Execute(null);

			Assert.True(CaptureTestApp.WaitFor(() => next != null), string.Join("; ", CaptureTestApp.Alerts));
			Assert.NotSame(walk, next);
			Assert.Equal(viewModel.SiteWalkBatchUploadGuid, next.SiteWalkBatchUploadGuid);
			Assert.Equal(1, viewModel.SiteWalksInBatch);
			var saved = Outbox<CaptureSiteWalkAction>.Instance.GetAction(walk.ObjectGuid);
			Assert.Equal(camera.Address.TrimEnd('/') + VideoPath, saved.FilePath);
			Assert.Equal("YR12345678", saved.DeviceName);
			Assert.Equal(3000000, saved.FileSizeInBytes);
			Assert.True(saved.DisableProcessing);
			Assert.Equal(1, saved.Data.StartCommentLocation.WorldX);
			Assert.Equal(20, saved.Data.EndCommentLocation.WorldX);
			var metadata = SiteWalkMetadata.FromJson(saved.Data.MetadataJson);
			Assert.Equal("30", metadata.Fps);
			Assert.Equal("1200", metadata.RemainingVideoSecondsOnCamera);
			Assert.Equal("12345678", metadata.SerialNumber);
		}

		[Fact]
		public async Task RecordingWhoseVideoCannotBeReadShowsTheFailureAndIsNotKept()
		{
			using var camera = RecordingCamera();
			camera.Files.Clear();
			var page = CaptureTestApp.Shown(new global::Field.Views.CaptureSiteWalkPage(OnLevel(1)));
			var viewModel = (CaptureSiteWalkViewModel)page.BindingContext;

			await PopupNavigation.Instance.PushAsync(new PopupPage());
			page.GetType().GetMethod("Popup_RecordingFinished", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(page, new object[] { null, new SharedOscClient(Camera360.RicohThetaX) });

			Assert.True(CaptureTestApp.WaitFor(() => viewModel.HasProcessingFailed && PopupNavigation.Instance.PopupStack.Count == 0));
			Assert.False(viewModel.IsProcessingRecording);
			Assert.Null(viewModel.RecordDetailText);
			Assert.False(viewModel.Action.HasDownloadInformation());
		}

		[Fact]
		public async Task WalkWithoutARecordingOrEndIsNotSaved()
		{
			var page = CaptureTestApp.Shown(new global::Field.Views.CaptureSiteWalkPage(OnLevel(1)));
			var viewModel = (CaptureSiteWalkViewModel)page.BindingContext;

			Assert.False(await viewModel.ValidateAndPrepareAction());

			var alert = Assert.Single(CaptureTestApp.Alerts);
			Assert.Equal("Missing fields", alert.title);
			Assert.Contains("Recording (noun)", alert.message);
			Assert.Contains("End location", alert.message);
			Assert.DoesNotContain("Start location", alert.message);
			Assert.Empty(Outbox<CaptureSiteWalkAction>.Instance.GetActions());
		}
	}
}
