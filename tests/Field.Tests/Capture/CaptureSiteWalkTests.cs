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
using Xunit;

namespace Field.Tests.Capture
{
	public class CaptureSiteWalkTests : IDisposable
	{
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

		[Fact]
		public async Task RecordingWhoseVideoCannotBeReadShowsTheFailureAndIsNotKept()
		{
			using var camera = OscCameraServer.Start(0);
			SharedOscClient.CameraAddress = camera.Address;
			camera.FilesUnreadable = true;
			var client = new SharedOscClient(Camera360.RicohThetaX);
			await client.SetOptionsForRecording();
			await client.StartCapture();
			var page = CaptureTestApp.Shown(new global::Field.Views.CaptureSiteWalkPage(OnLevel(1)));
			var viewModel = (CaptureSiteWalkViewModel)page.BindingContext;

			await PopupNavigation.Instance.PushAsync(new PopupPage());
			page.GetType().GetMethod("Popup_RecordingFinished", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(page, new object[] { null, client });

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
