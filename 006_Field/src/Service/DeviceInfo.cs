/*
 * Describes a client device by ID, operating system, platform, app version and build, plus local
 * and UTC times that nothing here keeps consistent.
 */
using System;

namespace Field.Service
{
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class DeviceInfo
    {
        public string DeviceID { get; set; }

        public string DeviceOS { get; set; }

        public string DevicePlatform { get; set; }

        public DateTime LocalTime { get; set; }

        public DateTime UtcTime { get; set; }

        public string AppVersion { get; set; }

        public string Build { get; set; }
    }
}
