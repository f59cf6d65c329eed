// Stands in for Xamarin.Essentials' DeviceDisplay. This machine has no screen: the host shows the app on a
// portrait phone screen of 1080 x 1920 pixels at density 2.625 (411 x 731 device-independent units).
namespace Xamarin.Essentials
{
    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo { get; } = new DisplayInfo(1080, 1920, 2.625, DisplayOrientation.Portrait, DisplayRotation.Rotation0, 60);
    }
}
