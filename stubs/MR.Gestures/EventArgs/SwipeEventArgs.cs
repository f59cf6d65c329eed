// Stands in for MR.Gestures' SwipeEventArgs: a fast pan that ended.
using Xamarin.Forms;

namespace MR.Gestures
{
    public class SwipeEventArgs : BaseGestureEventArgs
    {
        public Direction Direction { get; set; }
        public Point Velocity { get; set; }
    }
}
