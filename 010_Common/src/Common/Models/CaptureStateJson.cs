using Newtonsoft.Json;

namespace Common.Models
{
    /// <summary>
    /// The state a 360 camera reports (/osc/state): battery level (0..1) and whether it is
    /// recording.
    /// </summary>
    public class CaptureStateJson
    {
        /// <summary>
        /// Below this a recording is not started.
        /// </summary>
        public const double MinimumBatteryLevelToStart = 0.15;

        /// <summary>
        /// Below this the user is warned that the battery is running low.
        /// </summary>
        public const double LowBatteryLevel = 0.3;

        /// <summary>
        /// Below this a running recording is stopped.
        /// </summary>
        public const double MinimumBatteryLevel = 0.05;

        [JsonProperty("batteryLevel")]
        public double BatteryLevel { get; set; }

        [JsonProperty("_batteryState")]
        public string BatteryState { get; set; }

        [JsonProperty("_captureStatus")]
        public string CaptureStatus { get; set; }

        [JsonProperty("_recordedTime")]
        public int RecordedTime { get; set; }

        [JsonProperty("_recordableTime")]
        public int RecordableTime { get; set; }

        public bool IsShooting()
        {
            return CaptureStatus == "shooting";
        }

        bool IsCharging => BatteryState == "charging" || BatteryState == "charged";

        public bool IsBatteryLevelLow(Camera360 camera)
        {
            return !IsCharging && BatteryLevel < LowBatteryLevel;
        }

        public bool IsBatteryLevelTooLow(Camera360 camera)
        {
            return !IsCharging && BatteryLevel < MinimumBatteryLevel;
        }

        public bool IsBatteryLevelTooLowToStart(Camera360 camera)
        {
            return !IsCharging && BatteryLevel < MinimumBatteryLevelToStart;
        }
    }
}
