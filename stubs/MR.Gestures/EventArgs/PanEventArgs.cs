// Stands in for MR.Gestures' PanEventArgs: the touches moved.
using Xamarin.Forms;

namespace MR.Gestures
{
    public class PanEventArgs : BaseGestureEventArgs
    {
        public Point DeltaDistance { get; set; }
        public Point TotalDistance { get; set; }
        /// <summary>Points per second.</summary>
        public Point Velocity { get; set; }
    }
}
