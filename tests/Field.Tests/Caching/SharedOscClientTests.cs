/*
 * Runs the shared OSC client against a local fake camera server: it connects, reads the camera's
 * name and state around a video capture, then takes a photo. The "OscCamera" collection makes
 * xUnit run this test serially with the other tests that change the static CameraAddress.
 */
using System.Linq;
using System.Threading.Tasks;
using Common.Models;
using OscCamera;
using Xunit;

namespace Field.Tests.Caching
{
    [Collection("OscCamera")]
    public class SharedOscClientTests
    {
        [Fact]
        public async Task CameraIsNamedItsStateReadAndAPictureFollowedUntilItIsTaken()
        {
            using var camera = OscCameraServer.Start(0);
            // A level of 0.1 is expected to count as too low to start a capture on a Ricoh Theta
            // X.
            camera.BatteryLevel = 0.1;
            SharedOscClient.CameraAddress = camera.Address;
            using var client = new SharedOscClient(Camera360.RicohThetaX);

            Assert.True(await client.Init(CaptureType.Video));
            Assert.Equal("YR12345678", await client.GetConnectedCameraName());
            await client.StartCapture();
            var state = await client.GetState();
            Assert.True(state.IsShooting());
            Assert.True(state.IsBatteryLevelTooLowToStart(Camera360.RicohThetaX));
            await client.StopCapture();

            // The camera answers a picture "inProgress"; the client follows it to the new file.
            Assert.True(await client.Init(CaptureType.Photo));
            var fileUrl = await client.TakePicture();
            // The expected URL is the one the fake camera gives for its newest file.
            Assert.Equal(camera.Url(camera.Files.Last()), fileUrl);
        }
    }
}
