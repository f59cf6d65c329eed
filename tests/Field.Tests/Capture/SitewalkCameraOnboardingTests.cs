/*
 * Checks the onboarding guide for each video camera offered. The full guide has four steps and
 * shows the switch, a connected camera gets only the last step, and a failed connection still
 * shows steps but no switch.
 */
using System;
using System.Linq;
using Common.Models;
using Field.ViewModels;
using Xunit;

namespace Field.Tests.Capture
{
	public class SitewalkCameraOnboardingTests
	{
		/// <summary>
		/// The site walk page shows the guide for the camera picked from the video cameras' sheet.
		/// </summary>
		[Theory]
		[InlineData("RICOH THETA X")]
		[InlineData("RICOH THETA Z1")]
		public void GuideOfThePickedCameraLeadsFromPowerOnToMounting(string pickedName)
		{
			// Sets up the forms test platform before any view model is built.
			Views.FormsTestPlatform.Init();
			// Single fails if the display name is missing from the list or appears more than once.
			var camera = SupportedCamera360.GetSupportedCamerasForVideo().Single(c => c.DisplayName == pickedName).Camera;

			var guide = new SitewalkCameraOnboardingViewModel(camera);
			var connected = new SitewalkCameraOnboardingViewModel(camera, cameraIsConnected: true);
			var failed = new SitewalkCameraOnboardingViewModel(camera, connectionFailed: true);

			Assert.Equal(4, guide.Count);
			Assert.True(guide.ShowOnboardingSwitch);
			Assert.Equal(guide.OnboardingItems.Last().Title, Assert.Single(connected.OnboardingItems).Title);
			Assert.True(failed.Count > 0);
			Assert.False(failed.ShowOnboardingSwitch);
		}
	}
}
