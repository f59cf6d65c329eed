using Syncfusion.Licensing;
using Xunit;

namespace Field.Tests.Stubs
{
	/// <summary>
	/// The licence checks stay in force: the stand-ins take the key the app passes and still report
	/// themselves unlicensed.
	/// </summary>
	public class LicenceTests
	{
		[Fact]
		public void RegisteredKeysAreNotAccepted()
		{
			SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");
			MR.Gestures.Android.Settings.LicenseKey = "mr-gestures-key";

			Assert.False(SyncfusionLicenseProvider.ValidateLicense(Platform.Xamarin));
			Assert.False(MR.Gestures.Settings.IsLicensed);
		}
	}
}
