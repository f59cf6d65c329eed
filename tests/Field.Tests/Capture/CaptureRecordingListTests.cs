using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Models;
using Field.ViewModels;
using OscCamera;
using Xunit;

namespace Field.Tests.Capture
{
	public class CaptureRecordingListTests : IDisposable
	{
		public CaptureRecordingListTests()
		{
			CaptureTestApp.Init();
		}

		public void Dispose() => CaptureTestApp.End();

		[Fact]
		public async Task CameraVideosAreListedAndTheSelectedOnesDeleted()
		{
			using var camera = OscCameraServer.Start(0);
			SharedOscClient.CameraAddress = camera.Address;
			camera.AddFile("R001.MP4", new byte[] { 1, 2, 3 }, 70, 30);
			camera.AddFile("R002.MP4", new byte[] { 4, 5, 6 }, 80, 30);
			var viewModel = new CaptureRecordingListViewModel(Camera360.RicohThetaX);
			Assert.True(CaptureTestApp.WaitFor(() => viewModel.UngroupedItems?.Count == 2 && !viewModel.IsBusy));
			Assert.False(viewModel.DeleteButtonEnabled);

			viewModel.ToggleSelectedItems();
			Assert.True(viewModel.DeleteButtonEnabled);
			await viewModel.DeleteSelectedItems();

			Assert.Empty(camera.Files);
			Assert.Empty(viewModel.UngroupedItems);
			Assert.Equal("No videos", viewModel.NoDataText);
		}

		[Fact]
		public void CameraThatDoesNotAnswerIsReported()
		{
			SharedOscClient.CameraAddress = "http://127.0.0.1:1/";
			var viewModel = new CaptureRecordingListViewModel(Camera360.RicohThetaX);

			Assert.True(CaptureTestApp.WaitFor(() => viewModel.NoDataText == "Camera not found"));
			Assert.Null(viewModel.UngroupedItems);
			Assert.False(viewModel.SelectAllButtonEnabled);
		}
	}
}
