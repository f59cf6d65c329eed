using System.Threading.Tasks;
using Common.Models;
using Newtonsoft.Json.Linq;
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
		/// <summary>A camera whose stopCapture gives stopResults, and whose list holds an older video and the new one.</summary>
		static FakeOscCamera RecordingCamera(string stopResults) => new FakeOscCamera((path, body) =>
		{
			if (path == "/osc/state")
				return "{\"state\":{\"batteryLevel\":0.8,\"_captureStatus\":\"idle\"}}";
			if (body.Contains("camera.stopCapture"))
				return "{\"state\":\"done\",\"results\":" + stopResults + "}";
			if (body.Contains("camera.listFiles"))
				return "{\"state\":\"done\",\"results\":{\"entries\":["
					+ "{\"fileUrl\":\"http://cam/old.MP4\",\"size\":1,\"_frameRate\":2,\"_recordTime\":3},"
					+ "{\"fileUrl\":\"http://cam/100RICOH/R0010042.MP4\",\"size\":734003200,\"_frameRate\":30,\"_recordTime\":95}]}}";
			if (body.Contains("camera.getOptions"))
				return "{\"state\":\"done\",\"results\":{\"options\":{\"remainingVideoSeconds\":1200,\"fileFormat\":{\"type\":\"mp4\",\"_frameRate\":30}}}}";
			return null;
		});

		[Fact]
		public async Task StoppingARecordingGathersTheNewVideoAndNoVideoGivesNoResult()
		{
			using (var camera = RecordingCamera("{\"fileUrls\":[\"http://cam/100RICOH/R0010042.MP4\"]}"))
			{
				SharedOscClient.CameraAddress = camera.Address;
				using (var client = new SharedOscClient(Camera360.RicohThetaX))
				{
					var result = await client.StopCaptureWithResults();

					Assert.Same(client, result.Client);
					Assert.Equal(("http://cam/100RICOH/R0010042.MP4", ".MP4", 734003200L), (result.FileUrl, result.FileExtension, result.FileSizeInBytes));
					Assert.Equal((30, 95.0, 1200), (result.VideoFps, result.RecordingDurationInSeconds, result.RemainingVideoSeconds));
					Assert.Equal(30, ((JToken)result.AllOptions["options"]["fileFormat"]["_frameRate"]).Value<int>());
					Assert.Equal("12345678", ((JObject)result.DeviceInfo).Value<string>("serialNumber"));
				}
			}

			using (var camera = RecordingCamera("{\"fileUrls\":[]}"))
			{
				SharedOscClient.CameraAddress = camera.Address;
				using (var client = new SharedOscClient(Camera360.RicohThetaX))
					Assert.Null(await client.StopCaptureWithResults());
			}
		}
	}
}
