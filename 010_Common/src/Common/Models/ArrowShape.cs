/*
 * A drawn arrow: touch down fixes the tail and the head follows each move. An arrow of zero length
 * counts as invalid.
 */
using Xamarin.Forms;

namespace Common.Models
{
    /// <summary>
    /// An arrow from P1 to its head at P2.
    /// </summary>
    public class ArrowShape : BaseShape
    {
        public Point P1;
        public Point P2;
        bool hasStart;

        public override EditMode ShapeType => EditMode.Arrow;

        public override bool IsValid => P1 != P2;

        public override void TouchDown(Point point)
        {
            P1 = point;
            P2 = point;
            hasStart = true;
        }

        public override void TouchMove(Point point)
        {
            // A move with no touch down before it starts the arrow at that point, so the arrow
            // stays invalid until a later move.
            if (!hasStart)
                TouchDown(point);
            P2 = point;
        }
    }
}
