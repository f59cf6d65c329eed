// Stands in for MR.Gestures' TapEventArgs: a short touch without movement.
namespace MR.Gestures
{
    public class TapEventArgs : BaseGestureEventArgs
    {
        public int NumberOfTaps { get; set; } = 1;
    }
}
