using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Models;
using Field.ViewModels;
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

		static string Entry(string name) =>
			"{\"name\":\"" + name + "\",\"fileUrl\":\"http://127.0.0.1/files/" + name + "\",\"size\":3000000,\"dateTimeZone\":\"2024:03:05 14:30:00+01:00\",\"_recordTime\":70,\"thumbnail\":\"" + Convert.ToBase64String(new byte[] { 1, 2 }) + "\"}";

		[Fact]
		public async Task CameraVideosAreListedAndTheSelectedOnesDeleted()
		{
			using var camera = new TestOscCamera();
			camera.Results["camera.listFiles"] = "{\"entries\":[" + Entry("R001.MP4") + "," + Entry("R002.MP4") + "]}";
			camera.Results["camera.getOptions"] = "{\"options\":{\"remainingVideoSeconds\":1200}}";
			var viewModel = new CaptureRecordingListViewModel(Camera360.RicohThetaX);
			Assert.True(CaptureTestApp.WaitFor(() => viewModel.UngroupedItems?.Count == 2 && !viewModel.IsBusy));
			Assert.False(viewModel.DeleteButtonEnabled);

			viewModel.ToggleSelectedItems();
			Assert.True(viewModel.DeleteButtonEnabled);
			camera.Results["camera.listFiles"] = "{\"entries\":[]}";
			await viewModel.DeleteSelectedItems();

			var delete = camera.Commands.Single(c => c.Contains("camera.delete"));
			Assert.Contains("http://127.0.0.1/files/R001.MP4", delete);
			Assert.Contains("http://127.0.0.1/files/R002.MP4", delete);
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
