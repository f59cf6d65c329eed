// Stands in for MR.Gestures' Settings. The licence key is kept but never accepted: the stand-in reports
// itself unlicensed wherever asked (GUIDE §4).
namespace MR.Gestures
{
    public static class Settings
    {
        /// <summary>A tap is reported as Tapped when no second tap follows within this time.</summary>
        public static int MsUntilTapped { get; set; } = 250;

        /// <summary>A touch held this long without moving is a long press.</summary>
        public static int MsUntilLongPress { get; set; } = 500;

        /// <summary>Movement below this many points still counts as a tap.</summary>
        public static double MinimumPanDistance { get; set; } = 10;

        /// <summary>A pan that ends faster than this (points per second) is also a swipe.</summary>
        public static double MinimumSwipeVelocity { get; set; } = 500;

        public static string LicenseKey { get; set; }

        /// <summary>No key is accepted.</summary>
        public static bool IsLicensed => false;
    }
}
