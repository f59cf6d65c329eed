/*
 * Checks the fast download setup in both directions. The camera's current band decides which
 * question the view model asks. The button moves the camera to the other band, and then the view
 * model asks for a restart. Both rows run on a phone that supports 5 GHz.
 */
using System;
using System.Linq;
using Common.Models;
using Field.Tests.Server;
using Field.ViewModels;
using OscCamera;
using Xunit;

namespace Field.Tests.Capture
{
	[Collection("OscCamera")]
	public class SiteWalkWlanFrequencyTests
	{
		[Theory]
		[InlineData(2.4, "Enable fast download?", "5.0")]
		[InlineData(5.0, "Disable fast download?", "2.4")]
		public async System.Threading.Tasks.Task FastDownloadSwitchesTheCameraToTheOtherBand(double band, string question, string switchedTo)
		{
			using var app = new LocalServerApp();
			Android.Net.Wifi.WifiManager.Supports5GHz = true;
			using var camera = OscCameraServer.Start(0);
			SharedOscClient.CameraAddress = camera.Address;
			// Set before the view model is created, since the view model reads it to choose its
			// question.
			camera.SetOption("_wlanFrequency", band);
			var viewModel = new SiteWalkWlanFrequencySetupViewModel(Camera360.RicohThetaX);
			await LocalServerApp.Until(() => viewModel.HeaderLabel == question, question);

			viewModel.ButtonCommand.Execute(null);

			await LocalServerApp.Until(() => viewModel.HeaderLabel == "Restart the camera", "the camera to switch");
			// Compared as compact JSON text, which is how 5.0 and 2.4 appear.
			Assert.Equal(switchedTo, camera.Option("_wlanFrequency").ToString(Newtonsoft.Json.Formatting.None));
		}
	}
}
