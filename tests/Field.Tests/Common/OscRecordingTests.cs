using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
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
		sealed class RecordingCamera : IDisposable
		{
			readonly HttpListener listener = new HttpListener();
			readonly string stopResults;
			public string Address { get; }

			public RecordingCamera(string stopResults)
			{
				this.stopResults = stopResults;
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				var port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				Address = "http://127.0.0.1:" + port + "/";
				listener.Prefixes.Add(Address);
				listener.Start();
				Task.Run(Serve);
			}

			async Task Serve()
			{
				while (listener.IsListening)
				{
					HttpListenerContext context;
					try { context = await listener.GetContextAsync(); } catch { return; }
					string body;
					using (var reader = new StreamReader(context.Request.InputStream))
						body = reader.ReadToEnd();
					var path = context.Request.Url.AbsolutePath;
					string answer;
					if (path == "/osc/info")
						answer = "{\"model\":\"RICOH THETA X\",\"serialNumber\":\"12345678\"}";
					else if (path == "/osc/state")
						answer = "{\"state\":{\"batteryLevel\":0.8,\"_captureStatus\":\"idle\"}}";
					else if (body.Contains("camera.stopCapture"))
						answer = "{\"state\":\"done\",\"results\":" + stopResults + "}";
					else if (body.Contains("camera.listFiles"))
						answer = "{\"state\":\"done\",\"results\":{\"entries\":["
							+ "{\"fileUrl\":\"http://cam/old.MP4\",\"size\":1,\"_frameRate\":2,\"_recordTime\":3},"
							+ "{\"fileUrl\":\"http://cam/100RICOH/R0010042.MP4\",\"size\":734003200,\"_frameRate\":30,\"_recordTime\":95}]}}";
					else if (body.Contains("camera.getOptions"))
						answer = "{\"state\":\"done\",\"results\":{\"options\":{\"remainingVideoSeconds\":1200,\"fileFormat\":{\"type\":\"mp4\",\"_frameRate\":30}}}}";
					else
						answer = "{\"state\":\"done\"}";
					var bytes = Encoding.UTF8.GetBytes(answer);
					context.Response.ContentType = "application/json";
					await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
					context.Response.Close();
				}
			}

			public void Dispose()
			{
				listener.Stop();
				listener.Close();
			}
		}

		[Fact]
		public async Task StoppingARecordingGathersTheNewVideoAndNoVideoGivesNoResult()
		{
			using (var camera = new RecordingCamera("{\"fileUrls\":[\"http://cam/100RICOH/R0010042.MP4\"]}"))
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

			using (var camera = new RecordingCamera("{\"fileUrls\":[]}"))
			{
				SharedOscClient.CameraAddress = camera.Address;
				using (var client = new SharedOscClient(Camera360.RicohThetaX))
					Assert.Null(await client.StopCaptureWithResults());
			}
		}
	}
}
