/*
 * Records a freehand stroke. TouchDown starts a fresh point list and each TouchMove appends to it,
 * so a stroke needs at least one move to hold two points and count as valid.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace Common.Models
{
    /// <summary>
    /// A free-hand line through the touched points.
    /// </summary>
    public class FreeFormShape : BaseShape
    {
        public List<Point> Points = new List<Point>();

        public override EditMode ShapeType => EditMode.Freehand;

        public override bool IsValid => Points != null && Points.Count > 1;

        public override void TouchDown(Point point)
        {
            Points = new List<Point> { point };
        }

        public override void TouchMove(Point point)
        {
            Points.Add(point);
        }
    }
}
