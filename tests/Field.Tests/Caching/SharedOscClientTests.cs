using System.Threading;
using System.Threading.Tasks;
using Common.Models;
using Field.Tests.CommonLibrary;
using Xunit;

namespace Field.Tests.Caching
{
    [Collection("OscCamera")]
    public class SharedOscClientTests
    {
        [Fact]
        public async Task CameraIsNamedLikeTheRecordingItMadeAndItsStateIsRead()
        {
            var statusPolls = 0;
            using var camera = new FakeOscCamera((path, body) =>
            {
                if (path == "/osc/state")
                    return "{\"state\":{\"batteryLevel\":0.1,\"_batteryState\":\"disconnect\",\"_captureStatus\":\"shooting\"}}";
                if (path == "/osc/commands/execute" && body.Contains("camera.stopCapture"))
                    return "{\"name\":\"camera.stopCapture\",\"state\":\"inProgress\",\"id\":\"7\"}";
                if (path == "/osc/commands/status")
                    return Interlocked.Increment(ref statusPolls) < 2
                        ? "{\"state\":\"inProgress\",\"id\":\"7\"}"
                        : "{\"state\":\"done\",\"results\":{\"fileUrls\":[\"http://cam/video.mp4\"]}}";
                return null;
            });
            SharedOscClient.CameraAddress = camera.Address;
            using var client = new SharedOscClient(Camera360.RicohThetaX);

            Assert.True(await client.Init(CaptureType.Video));
            Assert.Equal("YR12345678", await client.GetConnectedCameraName());
            var state = await client.GetState();
            Assert.True(state.IsShooting());
            Assert.True(state.IsBatteryLevelTooLowToStart(Camera360.RicohThetaX));

            await client.StopCapture();
            Assert.Equal(2, statusPolls);
        }
    }
}
