// Stands in for MR.Gestures' LongPressEventArgs: a touch held in place.
namespace MR.Gestures
{
    public class LongPressEventArgs : TapEventArgs
    {
        /// <summary>How long the finger was held, in milliseconds.</summary>
        public long Duration { get; set; }
    }
}
