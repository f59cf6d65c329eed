/*
 * Runs the transfer page over a site walk action queued in the outbox, with a local camera server
 * holding its video. QueueWalk adds the video to the camera and commits an action naming its URL,
 * size and device. Transfer builds the page, which starts fetching on its own, and waits for the
 * bottom button that shows once the run has ended. The tests read the stored action back to see
 * how the video was split into parts, or which error was recorded and whether processing was
 * disabled. Dispose deletes every action folder because the parts are written to disk.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Common.Caching.Synchronization;
using Common.Models;
using Common.Utilities;
using Field.Caching.Synchronization;
using Field.Service;
using Field.Tests.Server;
using Field.ViewModels;
using MiraTro.Shared;
using Newtonsoft.Json.Linq;
using OscCamera;
using Xunit;

namespace Field.Tests.Capture
{
	/// <summary>
	/// A walk's video fetched from the camera into the site walk outbox, in School Extension, the phone in airplane mode
	/// (the outbox keeps what it holds) on the camera's Wi-Fi.
	/// </summary>
	[Collection("OscCamera")]
	public class TransferSiteWalkTests : IDisposable
	{
		/// <summary>
		/// Size of one stored part in bytes. A longer video is cut into parts of this size with the
		/// remainder last: 2 × PartSize + 5000 gives PartSize, PartSize, 5000.
		/// </summary>
		const int PartSize = 10484320;
		const int ProjectID = 1002;
		readonly LocalServerApp app = new LocalServerApp();

		public TransferSiteWalkTests()
		{
			// A constructor cannot await, so the project is opened synchronously.
			app.OpenProject(ProjectID).Wait();
			Android.Net.ConnectivityManager.AirplaneMode = true;
			// For every test the phone reports itself as on a camera's network.
			Android.Net.Wifi.WifiManager.ConnectedSsid = "THETAYL12345678.OSC";
		}

		public void Dispose()
		{
			// The videos' parts are large: they go with the test.
			foreach (var action in Outbox<CaptureSiteWalkAction>.Instance.GetActions())
				action.DeleteActionFolder();
			app.Dispose();
		}

		/// <summary>
		/// A recording as the camera stores it: its motion data (from "RDTA" to "@mod") near the
		/// end, long enough or not.
		/// </summary>
		static byte[] Video(int length, bool withMotionData = true)
		{
			var bytes = new byte[length];
			// The fixed seed gives the same filler bytes on every run.
			new Random(42).NextBytes(bytes);
			// The tail is overwritten with one fixed byte, so only the step below decides whether
			// markers appear near the end.
			for (var i = length - 13000; i < length - 100; i++)
				bytes[i] = (byte)'m';
			if (withMotionData)
			{
				// RDTA goes 12500 bytes and @mod 200 bytes before the end, both inside the filled
				// tail.
				Encoding.ASCII.GetBytes("RDTA").CopyTo(bytes, length - 12500);
				Encoding.ASCII.GetBytes("@mod").CopyTo(bytes, length - 200);
			}
			return bytes;
		}

		/// <summary>
		/// A site walk saved after its recording, waiting for its video, in batch "batch".
		/// </summary>
		static CaptureSiteWalkAction QueueWalk(OscCameraServer camera, byte[] video, string deviceModel = "RICOH THETA X")
		{
			SharedOscClient.CameraAddress = camera.Address;
			// The returned URL is what the action later fetches from.
			var fileUrl = camera.AddFile("R0010042.MP4", video, 70, 30);
			var action = new CaptureSiteWalkAction(ProjectID, Guid.NewGuid().ToString(), "batch");
			// FileSizeInBytes is the size expected on the camera. The shorter-video test makes it
			// larger than what the camera serves.
			action.StoreCaptureInfo(new RecordingResult
			{
				FileUrl = fileUrl,
				FileExtension = ".MP4",
				FileSizeInBytes = video.Length,
				DeviceInfo = new JObject { ["model"] = deviceModel, ["serialNumber"] = "12345678" },
			});
			// The action is created in batch "batch", which is the batch the transfer page is
			// opened on.
			action.SetPostSiteWalkItem(new APP_PostCaptureSiteWalk
			{
				Guid = action.ObjectGuid,
				ProjectID = ProjectID,
				MetadataJson = new SiteWalkMetadata { Fps = "30", FileExtension = ".MP4" }.SerializeToJson(),
			});
			action.AuxiliaryData = new CaptureSiteWalkAuxiliaryData { RecordingDuration = "01:10" };
			// Committed, because the page reads its actions from the outbox.
			Outbox<CaptureSiteWalkAction>.Instance.CommitAction(action);
			return action;
		}

		static TransferSiteWalkViewModel Transfer()
		{
			var page = new global::Field.Views.TransferSiteWalkPage("batch", false);
			var viewModel = (TransferSiteWalkViewModel)page.BindingContext;
			// Blocks until the button shows, which happens whether the transfer succeeded or
			// failed.
			LocalServerApp.Until(() => viewModel.ShowBottomButton, "the transfer to end").Wait();
			return viewModel;
		}

		/// <summary>
		/// Reads the action back from the outbox, so assertions see what was saved and not the
		/// local object.
		/// </summary>
		static CaptureSiteWalkAction Stored(CaptureSiteWalkAction action) => Outbox<CaptureSiteWalkAction>.Instance.GetAction(action.ObjectGuid);

		[Theory]
		[InlineData(2 * PartSize + 5000, new[] { PartSize, PartSize, 5000 })]
		[InlineData(2 * PartSize, new[] { PartSize, PartSize })]
		public void RecordedVideoIsFetchedFromTheCameraAndQueuedInParts(int length, int[] partLengths)
		{
			using var camera = OscCameraServer.Start(0);
			var video = Video(length);
			var action = QueueWalk(camera, video);

			var viewModel = Transfer();

			Assert.True(viewModel.FinishedDownloadingAllFiles);
			Assert.Equal("Transfer complete", viewModel.Heading);
			var stored = Stored(action);
			Assert.False(stored.DisableProcessing);
			Assert.Null(stored.ErrorType);
			var names = stored.Data.FileParts.Select(part => part.FileName).ToList();
			Assert.Equal(partLengths.Length, names.Count);
			// Each part name begins with the action's GUID and an underscore.
			Assert.All(names, name => Assert.StartsWith(action.ObjectGuid + "_", name));
			// The metadata lists the same names, joined by commas, in the order of FileParts.
			Assert.Equal(string.Join(",", names), SiteWalkMetadata.FromJson(stored.Data.MetadataJson).FilesForProcessing);
			// Each part the upload will send is there, and together they are the video.
			var parts = stored.GetBinaryItems<APP_CaptureSiteWalkFilePart>()
				.OrderBy(item => names.IndexOf(item.PostObject.FileName)).ToList();
			Assert.Equal(names, parts.Select(item => item.PostObject.FileName));
			Assert.Equal(partLengths, parts.Select(item => (int)new FileInfo(item.LocalFilePath).Length));
			// Joined in name order, the parts give back the video byte for byte.
			Assert.Equal(video, parts.SelectMany(item => File.ReadAllBytes(item.LocalFilePath)).ToArray());
			// The camera stays awake while the video is fetched, and may sleep again after.
			var power = camera.Commands.Where(c => c.Contains("offDelay")).ToList();
			Assert.Equal(2, power.Count);
			Assert.Contains("65535", power[0]);
			Assert.Contains("600", power[1]);
		}

		[Fact]
		public void VideoWithoutMotionDataIsMarkedForRecording()
		{
			using var camera = OscCameraServer.Start(0);
			// 300000 bytes with neither marker.
			var action = QueueWalk(camera, Video(300000, withMotionData: false));

			var viewModel = Transfer();

			Assert.Equal("Invalid videos", viewModel.Heading);
			Assert.True(viewModel.ShowFailedRegistrations);
			Assert.Equal(action.ObjectGuid, Assert.Single(viewModel.FailedActions).Action.ObjectGuid);
			var stored = Stored(action);
			Assert.Equal(CaptureSiteWalkError.IMU, stored.ErrorType);
			// The invalid video is also kept from processing.
			Assert.True(stored.DisableProcessing);
		}

		[Fact]
		public void VideoShorterOnTheCameraThanRecordedEndsTheTransfer()
		{
			using var camera = OscCameraServer.Start(0);
			var action = QueueWalk(camera, Video(300000));
			// The action expects 400000 bytes while the camera serves 300000. It is committed
			// again so the outbox saves the new size.
			action.FileSizeInBytes = 400000;
			Outbox<CaptureSiteWalkAction>.Instance.CommitAction(action);

			var viewModel = Transfer();

			Assert.False(viewModel.FinishedDownloadingAllFiles);
			// Nothing from the short download is kept as a part.
			Assert.False(Stored(action).HasBinaryitems());
		}

		[Theory]
		[InlineData("RICOH THETA Z1", CaptureSiteWalkError.WrongCamera, "Switch camera")]
		[InlineData(null, CaptureSiteWalkError.Connection, "No connection")]
		public void VideoStaysQueuedWhenItsCameraIsNotTheOneConnected(string connectedModel, CaptureSiteWalkError error, string heading)
		{
			using var camera = OscCameraServer.Start(0);
			var action = QueueWalk(camera, Video(300000));
			// Null means no camera answers at the address. Otherwise the camera answers as a model
			// other than the one that recorded.
			if (connectedModel == null)
				SharedOscClient.CameraAddress = "http://127.0.0.1:1/";
			else
				camera.Model = connectedModel;

			var viewModel = Transfer();

			Assert.Equal(heading, viewModel.Heading);
			Assert.False(viewModel.FinishedDownloadingAllFiles);
			var stored = Stored(action);
			Assert.Equal(error, stored.ErrorType);
			Assert.True(stored.DisableProcessing);
			// No part was fetched, so the video is still queued.
			Assert.False(stored.HasBinaryitems());
		}
	}
}
