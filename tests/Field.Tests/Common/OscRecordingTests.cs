/*
 * Runs a SharedOscClient against a local OscCameraServer that holds one queued video.
 * StopCaptureWithResults must return that file's URL, extension and size, the 30 fps frame rate,
 * the record time, and the camera's option and device JSON. The camera address is set statically
 * on SharedOscClient before the client is built.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Models;
using Newtonsoft.Json.Linq;
using OscCamera;
using Xunit;

namespace Field.Tests.CommonLibrary
{
	/// <summary>
	/// Stopping a site walk recording: what the camera says about the new video is what the
	/// recording action is sent with.
	/// </summary>
	[Collection("OscCamera")]
	public class OscRecordingTests
	{
		[Fact]
		public async Task StoppingARecordingGathersTheNewVideoAndStoppingWhenNoneRunsFails()
		{
			using var camera = OscCameraServer.Start(0);
			camera.AddFile("R0010001.MP4", new byte[] { 1, 2, 3 }, 3, 2);
			SharedOscClient.CameraAddress = camera.Address;
			using var client = new SharedOscClient(Camera360.RicohThetaX);
			// Options are set and capture is started before stopping, because a stop without a
			// running capture throws (see the final assertion).
			await client.SetOptionsForRecording();
			await client.StartCapture();

			var result = await client.StopCaptureWithResults();

			var video = camera.Files.Last();
			Assert.Same(client, result.Client);
			// The expected size is the server's VideoLength, not the length of the three-byte file
			// added above.
			Assert.Equal((camera.Url(video), ".MP4", (long)camera.VideoLength), (result.FileUrl, result.FileExtension, result.FileSizeInBytes));
			Assert.Equal((30, (double)video.RecordTime), (result.VideoFps, result.RecordingDurationInSeconds));
			Assert.True(result.RemainingVideoSeconds > 0);
			Assert.Equal(30, ((JToken)result.AllOptions["options"]["fileFormat"]["_frameRate"]).Value<int>());
			Assert.Equal("12345678", ((JObject)result.DeviceInfo).Value<string>("serialNumber"));

			// The first stop ended the capture, so a second stop throws InvalidOperationException.
			await Assert.ThrowsAsync<InvalidOperationException>(() => client.StopCaptureWithResults());
		}
	}
}
