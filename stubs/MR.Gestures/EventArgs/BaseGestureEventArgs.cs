// Stands in for MR.Gestures' BaseGestureEventArgs: where the touches of a gesture are, in the view's coordinates.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace MR.Gestures
{
    public class BaseGestureEventArgs : EventArgs
    {
        public bool Handled { get; set; }
        public bool Cancelled { get; set; }
        public Point[] Touches { get; set; } = new Point[0];
        public IReadOnlyList<Point> Points => Touches;
        public int NumberOfTouches => Touches?.Length ?? 0;
        public Rectangle ViewPosition { get; set; }
        public IGestureAwareControl Sender { get; set; }

        public Point Center
        {
            get
            {
                if (Touches == null || Touches.Length == 0)
                    return Point.Zero;
                return new Point(Touches.Average(t => t.X), Touches.Average(t => t.Y));
            }
        }
    }
}
