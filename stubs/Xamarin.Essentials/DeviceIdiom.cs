// Stands in for Xamarin.Essentials' DeviceIdiom: phone, tablet, desktop, ...
using System;

namespace Xamarin.Essentials
{
    public readonly struct DeviceIdiom : IEquatable<DeviceIdiom>
    {
        private readonly string _deviceIdiom;

        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");
        public static DeviceIdiom Tablet { get; } = new DeviceIdiom("Tablet");
        public static DeviceIdiom Desktop { get; } = new DeviceIdiom("Desktop");
        public static DeviceIdiom TV { get; } = new DeviceIdiom("TV");
        public static DeviceIdiom Watch { get; } = new DeviceIdiom("Watch");
        public static DeviceIdiom Unknown { get; } = new DeviceIdiom("Unknown");

        /// <summary>
        /// This constructor accepts a null or empty name, which Xamarin.Essentials rejects with an
        /// exception; such a value prints as empty.
        /// </summary>
        private DeviceIdiom(string deviceIdiom)
        {
            _deviceIdiom = deviceIdiom;
        }

        public static DeviceIdiom Create(string deviceIdiom) => new DeviceIdiom(deviceIdiom);

        public bool Equals(DeviceIdiom other) => Equals(other._deviceIdiom);
        internal bool Equals(string other) => string.Equals(_deviceIdiom, other, StringComparison.Ordinal);
        public override bool Equals(object obj) => obj is DeviceIdiom other && Equals(other);
        public override int GetHashCode() => _deviceIdiom == null ? 0 : _deviceIdiom.GetHashCode();
        public override string ToString() => _deviceIdiom ?? string.Empty;
        public static bool operator ==(DeviceIdiom left, DeviceIdiom right) => left.Equals(right);
        public static bool operator !=(DeviceIdiom left, DeviceIdiom right) => !left.Equals(right);
    }
}
