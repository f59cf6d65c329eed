using System;
using System.Linq;
using Common.Models;
using Field.ViewModels;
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
			using var camera = new TestOscCamera();
			camera.Results["camera.getOptions"] = "{\"options\":{\"_wlanFrequency\":" + band.ToString(System.Globalization.CultureInfo.InvariantCulture) + "}}";
			var viewModel = new SiteWalkWlanFrequencySetupViewModel(Camera360.RicohThetaX);
			Assert.True(CaptureTestApp.WaitFor(() => viewModel.HeaderLabel == question));

			viewModel.ButtonCommand.Execute(null);

			Assert.True(CaptureTestApp.WaitFor(() => viewModel.HeaderLabel == "Restart the camera"));
			var set = camera.Commands.Single(c => c.Contains("camera.setOptions") && c.Contains("_wlanFrequency"));
			Assert.Contains("\"_wlanFrequency\":" + switchedTo, set);
		}
	}
}
