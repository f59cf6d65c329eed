/*
 * Registers a 360° camera by serial number: joins its Wi-Fi network, saves it to the registered
 * camera list, edits and deletes it, checks serial formats and may switch the camera's Wi-Fi band.
 * The network name is built from the serial, as in the reachable network names set up in the
 * constructor. The reachable networks table decides which name and password pairs a join accepts.
 * The static registered list is cleared before and after each test, so each test starts from the
 * settings store.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Field.Models;
using Field.ViewModels.Popups;
using Field.Tests.Server;
using Android.Net.Wifi;
using OscCamera;
using Xunit;

namespace Field.Tests.Capture
{
	/// <summary>
	/// The camera's network joined through the phone's Wi-Fi (the Android stand-in's networks in reach).
	/// </summary>
	[Collection("OscCamera")]
	public class RegisterCameraTests : IDisposable
	{
		readonly LocalServerApp app = new LocalServerApp();

		public RegisterCameraTests()
		{
			// Clearing the cached static list makes the next read go to the settings store and not
			// to a list left by another test.
			RegisteredCameraData.RegisteredCamera360Devices = null;
			// Both serials used below can be joined with this password. A test that gives another
			// password is refused.
			WifiManager.ReachableNetworks["THETAYR12345678.OSC"] = "12345678";
			WifiManager.ReachableNetworks["THETAYN12345678.OSC"] = "12345678";
		}

		public void Dispose()
		{
			app.Dispose();
			RegisteredCameraData.RegisteredCamera360Devices = null;
		}

		[Fact]
		public async Task CameraRegisteredWithTheDefaultPasswordIsJoinedSavedAndListed()
		{
			// No password is typed. The join succeeds only because the default password is
			// accepted by the network set up in the constructor.
			var register = new RegisterCameraViewModel { SerialNo = "YR12345678", UseDefaultPassword = true };
			Assert.True(register.IsSerialNumberValid(register.SerialNo));

			Assert.True(await register.RegisterDevice());

			Assert.Equal("THETAYR12345678.OSC", WifiManager.ConnectedSsid);
			// What was saved is read back from the settings store, as on the next start.
			RegisteredCameraData.RegisteredCamera360Devices = null;
			var list = new SelectRegisteredCameraViewModel();
			var camera = Assert.Single(list.RegisteredCameraItems);
			Assert.False(list.NoRegisteredCamera);
			Assert.Equal("THETAYR12345678.OSC", camera.Ssid);
			Assert.Equal("YR12345678", camera.SerialNumber);
			Assert.True(camera.HasUsedDefaultPassword);
			Assert.True(await list.CanConnectToCamera(camera));

			await list.DeleteCamera(camera);
			Assert.True(list.NoRegisteredCamera);
			// A new list view model reads the store again, so this shows the deletion was saved
			// and not just removed from the list on screen.
			Assert.Empty(new SelectRegisteredCameraViewModel().RegisteredCameraItems);
		}

		[Fact]
		public async Task CameraWhoseNetworkRefusesThePasswordIsNotSaved()
		{
			// This network expects a different password, so the join fails and nothing is stored.
			var register = new RegisterCameraViewModel { SerialNo = "YN12345678", Password = "secret" };

			Assert.False(await register.RegisterDevice());

			Assert.Empty(RegisteredCameraData.Instance.GetRegisteredCameras());
			Assert.False(await new SelectRegisteredCameraViewModel().CanConnectToCamera(new RegisteredCamera("THETAYN12345678.OSC", "secret", "YN12345678")));
		}

		[Fact]
		public async Task EditingACameraReplacesItUnderItsNewSerialAndKeepsTheOthers()
		{
			RegisteredCameraData.Instance.AddCamera(new RegisteredCamera("THETAYR11111111.OSC", "11111111", "YR11111111"));
			RegisteredCameraData.Instance.AddCamera(new RegisteredCamera("THETAYN22222222.OSC", "22222222", "YN22222222"));
			// The first camera is the one edited, so its own serial must not count as a duplicate.
			var edited = RegisteredCameraData.Instance.GetRegisteredCameras()[0];

			var register = new RegisterCameraViewModel(edited) { SerialNo = "YR11111111" };
			Assert.False(register.DeviceAlreadyExists());
			register.SerialNo = "YN22222222";
			// A serial counts as existing only when another registered camera already has it.
			Assert.True(register.DeviceAlreadyExists());
			register.SerialNo = "YR33333333";
			register.Password = "chosen";
			// The new network must accept the chosen password, or the edited registration would
			// fail.
			WifiManager.ReachableNetworks["THETAYR33333333.OSC"] = "chosen";
			Assert.True(await register.RegisterDevice());

			var cameras = RegisteredCameraData.Instance.GetRegisteredCameras();
			// The edited camera is removed and its replacement appended after the camera that was
			// kept, which gives the order YN then YR.
			Assert.Equal(new[] { "YN22222222", "YR33333333" }, cameras.Select(c => c.SerialNumber));
			Assert.False(cameras[1].HasUsedDefaultPassword);
			Assert.Equal("THETAYR33333333.OSC", cameras[1].Ssid);
		}

		/// <summary>
		/// YR and YN followed by exactly eight digits pass. Lowercase, another prefix, nine or
		/// eleven characters, and an empty string are refused.
		/// </summary>
		[Theory]
		[InlineData("YR12345678", true)]
		[InlineData("YN87654321", true)]
		[InlineData("yr12345678", false)]
		[InlineData("AB12345678", false)]
		[InlineData("YR1234567", false)]
		[InlineData("YR12345678X", false)]
		[InlineData("", false)]
		public void OnlyThetaSerialNumbersAreAccepted(string serial, bool valid)
		{
			Assert.Equal(valid, new RegisterCameraViewModel().IsSerialNumberValid(serial));
		}

		[Theory]
		[InlineData(true, true)]
		[InlineData(false, false)]
		public async Task RegisteringFor5GHzSwitchesTheCameraOnlyWhenThePhoneHasIt(bool phoneHas5GHz, bool switched)
		{
			// Switching the band is an OSC command to the camera, so a server is needed even
			// though the join itself goes through the Wi-Fi table.
			using var camera = OscCameraServer.Start(0);
			Common.Models.SharedOscClient.CameraAddress = camera.Address;
			WifiManager.Supports5GHz = phoneHas5GHz;
			var register = new RegisterCameraViewModel { SerialNo = "YN12345678", UseDefaultPassword = true, Use5GConnectivity = true };

			Assert.True(await register.RegisterDevice());

			// The camera's band option shows whether registration switched it. Without 5 GHz
			// support on the phone it stays at 2.4.
			Assert.Equal(switched ? 5.0 : 2.4, (double)camera.Option("_wlanFrequency"));
			Assert.Single(RegisteredCameraData.Instance.GetRegisteredCameras());
		}
	}
}
