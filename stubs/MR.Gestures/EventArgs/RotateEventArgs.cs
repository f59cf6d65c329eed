// Stands in for MR.Gestures' RotateEventArgs: two fingers turned around their center.
namespace MR.Gestures
{
    public class RotateEventArgs : BaseGestureEventArgs
    {
        /// <summary>Degrees.</summary>
        public double Angle { get; set; }
        public double DeltaAngle { get; set; }
        public double TotalAngle { get; set; }
    }
}
