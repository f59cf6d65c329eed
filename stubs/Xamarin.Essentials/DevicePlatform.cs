// Stands in for Xamarin.Essentials' DevicePlatform: the operating system family the app runs on.
using System;

namespace Xamarin.Essentials
{
    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        private readonly string _devicePlatform;

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");
        public static DevicePlatform UWP { get; } = new DevicePlatform("UWP");
        public static DevicePlatform Unknown { get; } = new DevicePlatform("Unknown");

        /// <summary>
        /// This stub takes a null or empty name without complaint, unlike Xamarin.Essentials, which
        /// throws for either.
        /// </summary>
        private DevicePlatform(string devicePlatform)
        {
            _devicePlatform = devicePlatform;
        }

        public static DevicePlatform Create(string devicePlatform) => new DevicePlatform(devicePlatform);

        public bool Equals(DevicePlatform other) => string.Equals(_devicePlatform, other._devicePlatform, StringComparison.Ordinal);
        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);
        public override int GetHashCode() => _devicePlatform == null ? 0 : _devicePlatform.GetHashCode();
        public override string ToString() => _devicePlatform ?? string.Empty;
        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);
        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }
}
