using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Common.Models;
using Xunit;

namespace Field.Tests.Caching
{
    [Collection("OscCamera")]
    public class SharedOscClientTests
    {
        /// <summary>
        /// A camera on this machine answering the OSC calls the client makes.
        /// </summary>
        sealed class FakeCamera : IDisposable
        {
            readonly HttpListener listener = new HttpListener();
            public string Address { get; }
            public int StatusPolls;

            public FakeCamera()
            {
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
                        answer = "{\"state\":{\"batteryLevel\":0.1,\"_batteryState\":\"disconnect\",\"_captureStatus\":\"shooting\"}}";
                    else if (path == "/osc/commands/execute" && body.Contains("camera.stopCapture"))
                        answer = "{\"name\":\"camera.stopCapture\",\"state\":\"inProgress\",\"id\":\"7\"}";
                    else if (path == "/osc/commands/status")
                        answer = Interlocked.Increment(ref StatusPolls) < 2
                            ? "{\"state\":\"inProgress\",\"id\":\"7\"}"
                            : "{\"state\":\"done\",\"results\":{\"fileUrls\":[\"http://cam/video.mp4\"]}}";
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
        public async Task CameraIsNamedLikeTheRecordingItMadeAndItsStateIsRead()
        {
            using var camera = new FakeCamera();
            SharedOscClient.CameraAddress = camera.Address;
            using var client = new SharedOscClient(Camera360.RicohThetaX);

            Assert.True(await client.Init(CaptureType.Video));
            Assert.Equal("YR12345678", await client.GetConnectedCameraName());
            var state = await client.GetState();
            Assert.True(state.IsShooting());
            Assert.True(state.IsBatteryLevelTooLowToStart(Camera360.RicohThetaX));

            await client.StopCapture();
            Assert.Equal(2, camera.StatusPolls);
        }
    }
}
