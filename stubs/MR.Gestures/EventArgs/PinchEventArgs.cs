// Stands in for MR.Gestures' PinchEventArgs: two fingers moved apart or together.
namespace MR.Gestures
{
    public class PinchEventArgs : BaseGestureEventArgs
    {
        public double Distance { get; set; }
        public double DeltaScale { get; set; } = 1;
        public double TotalScale { get; set; } = 1;
    }
}
