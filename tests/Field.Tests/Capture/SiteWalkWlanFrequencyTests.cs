using System;
using System.Linq;
using Common.Models;
using Field.ViewModels;
using OscCamera;
using Xunit;

namespace Field.Tests.Capture
{
	public class SiteWalkWlanFrequencyTests : IDisposable
	{
		public SiteWalkWlanFrequencyTests()
		{
			CaptureTestApp.Init();
			CaptureTestApp.WiFi.Has5GHz = true;
		}

		public void Dispose() => CaptureTestApp.End();

		[Theory]
		[InlineData(2.4, "Enable fast download?", "5.0")]
		[InlineData(5.0, "Disable fast download?", "2.4")]
		public void FastDownloadSwitchesTheCameraToTheOtherBand(double band, string question, string switchedTo)
		{
			using var camera = OscCameraServer.Start(0);
			SharedOscClient.CameraAddress = camera.Address;
			camera.SetOption("_wlanFrequency", band);
			var viewModel = new SiteWalkWlanFrequencySetupViewModel(Camera360.RicohThetaX);
			Assert.True(CaptureTestApp.WaitFor(() => viewModel.HeaderLabel == question));

			viewModel.ButtonCommand.Execute(null);

			Assert.True(CaptureTestApp.WaitFor(() => viewModel.HeaderLabel == "Restart the camera"));
			Assert.Equal(switchedTo, camera.Option("_wlanFrequency").ToString(Newtonsoft.Json.Formatting.None));
		}
	}
}
