/*
 * A drawn rectangle whose edges are derived from its two corners, so a drag in any direction
 * works. For example, P1 (10,40) and P2 (30,5) give Left 10, Top 5, Right 30 and Bottom 40.
 */
using System;
using Xamarin.Forms;

namespace Common.Models
{
    /// <summary>
    /// A rectangle between two opposite corners P1 and P2.
    /// </summary>
    public class BoxShape : BaseShape
    {
        public Point P1;
        public Point P2;

        public double Left => Math.Min(P1.X, P2.X);
        public double Top => Math.Min(P1.Y, P2.Y);
        public double Right => Math.Max(P1.X, P2.X);
        public double Bottom => Math.Max(P1.Y, P2.Y);

        public override EditMode ShapeType => EditMode.Box;

        /// <summary>
        /// Both width and height must be non-zero, so a straight horizontal or vertical drag stays
        /// invalid.
        /// </summary>
        public override bool IsValid => P1.X != P2.X && P1.Y != P2.Y;

        public override void TouchDown(Point point)
        {
            P1 = point;
            P2 = point;
        }

        public override void TouchMove(Point point)
        {
            P2 = point;
        }
    }
}
