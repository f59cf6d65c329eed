// Stands in for MR.Gestures' DownUpEventArgs: a finger came down or went up.
namespace MR.Gestures
{
    public class DownUpEventArgs : BaseGestureEventArgs
    {
        /// <summary>The ids of the fingers that came down or went up with this event.</summary>
        public int[] TriggeringTouches { get; set; } = new int[0];
    }
}
