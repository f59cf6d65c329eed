/*
 * Loads a 360° camera's videos into the recording list view model, deletes the selected ones and
 * reports a camera that cannot be reached, each test against its own local OSC camera server. Each
 * test points the shared client's static camera address at its server. DisposeAsync puts back the
 * address read when the fixture was built. The collection attribute keeps these tests from running
 * in parallel with the others that change that static address.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Models;
using Field.Tests.Server;
using Field.ViewModels;
using OscCamera;
using Xunit;

namespace Field.Tests.Capture
{
	/// <summary>
	/// The videos on the 360° camera (the stand-in in stubs/OscCamera) as the app on School Extension lists them.
	/// </summary>
	[Collection("OscCamera")]
	public class CaptureRecordingListTests : IAsyncLifetime
	{
		readonly LocalServerApp app = new LocalServerApp();
		/// <summary>
		/// Read when the fixture is built, before any test changes it, so DisposeAsync can restore
		/// it.
		/// </summary>
		readonly string cameraAddress = SharedOscClient.CameraAddress;

		public Task InitializeAsync() => app.OpenProject(1002);

		public Task DisposeAsync()
		{
			SharedOscClient.CameraAddress = cameraAddress;
			app.Dispose();
			return Task.CompletedTask;
		}

		[Fact]
		public async Task CameraVideosAreListedAndTheSelectedOnesDeleted()
		{
			using var camera = OscCameraServer.Start(0);
			SharedOscClient.CameraAddress = camera.Address;
			camera.AddFile("R001.MP4", new byte[] { 1, 2, 3 }, 70, 30);
			camera.AddFile("R002.MP4", new byte[] { 4, 5, 6 }, 80, 30);
			var viewModel = new CaptureRecordingListViewModel(Camera360.RicohThetaX);
			// The list loads in the background, so the test waits for both the count and IsBusy to
			// settle before acting on it.
			await LocalServerApp.Until(() => viewModel.UngroupedItems?.Count == 2 && !viewModel.IsBusy, "the camera's videos");
			Assert.False(viewModel.DeleteButtonEnabled);

			// Nothing is selected yet, so toggling selects every item, and that is what enables
			// delete.
			viewModel.ToggleSelectedItems();
			Assert.True(viewModel.DeleteButtonEnabled);
			await viewModel.DeleteSelectedItems();

			Assert.Empty(camera.Files);
			Assert.Empty(viewModel.UngroupedItems);
			Assert.Equal("No videos", viewModel.NoDataText);
		}

		[Fact]
		public async Task MoreVideosThanOneDeleteRequestTakesAreAllDeleted()
		{
			using var camera = OscCameraServer.Start(0);
			SharedOscClient.CameraAddress = camera.Address;
			// 130 files, more than one delete request takes, so deleting must be split over
			// several requests.
			for (var i = 1; i <= 130; i++)
				camera.AddFile($"R{i:000}.MP4", new byte[] { 1 }, 10, 30);
			var viewModel = new CaptureRecordingListViewModel(Camera360.RicohThetaX);
			await LocalServerApp.Until(() => viewModel.UngroupedItems?.Count == 130 && !viewModel.IsBusy, "the camera's videos");

			viewModel.ToggleSelectedItems();
			await viewModel.DeleteSelectedItems();

			Assert.Empty(camera.Files);
		}

		[Fact]
		public async Task CameraThatDoesNotAnswerIsReported()
		{
			// No camera server is started at this address, so every request to it fails.
			SharedOscClient.CameraAddress = "http://127.0.0.1:1/";
			var viewModel = new CaptureRecordingListViewModel(Camera360.RicohThetaX);

			await LocalServerApp.Until(() => viewModel.NoDataText == "Camera not found", "the missing camera");
			// The list stays null rather than empty when the camera was never reached, which keeps
			// this case apart from "No videos".
			Assert.Null(viewModel.UngroupedItems);
			Assert.False(viewModel.SelectAllButtonEnabled);
		}
	}
}
