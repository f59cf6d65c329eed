/*
 * Draws a freehand stroke as a smoothed path through the shape's points, converted to screen
 * coordinates, with the outline painted under the coloured stroke.
 */
using System;
using Android.Graphics;
using Common.Models;

namespace Common.Droid.Controls.EditableImageDrawers
{
    public class FreeFormDrawer : BaseShapeDrawer
    {
        private Path activePath = new Path();
        private FreeFormShape FreeForm = new FreeFormShape();

        public override BaseShape Shape
        {
            get => FreeForm;
            set
            {
                if (value is FreeFormShape)
                    FreeForm = (FreeFormShape)value;
                else
                    throw new ArgumentException("Shape of wrong type");
            }
        }

        public FreeFormDrawer(int distanceThreshold, Color strokeColor, float strokeWidth)
            : base(distanceThreshold, strokeColor, strokeWidth)
        {
        }

        public override void OnDraw(Canvas canvas)
        {
            if (!Shape.IsValid)
                return;

            // load first point from cache
            activePath.Reset();
            // Read only after the validity check, so an empty point list must fail that check or
            // this index throws.
            var firstPoint = LocalToGlobal(FreeForm.Points[0]);
            float x = (float)firstPoint.X;
            float y = (float)firstPoint.Y;

            activePath.MoveTo(x, y);

            foreach (var item in FreeForm.Points)
            {
                var globalPoint = LocalToGlobal(item);

                float x1 = (float)globalPoint.X;
                float y1 = (float)globalPoint.Y;

                // Each point becomes the control point and the midpoint to the next point becomes
                // the end point, which rounds off corners. For points (0,0), (10,0), (10,10) the
                // curves end at (0,0), (5,0) and (10,5), so the path stops at the last midpoint,
                // not the last point.
                activePath.QuadTo(x, y, (x1 + x) / 2, (y1 + y) / 2);
                x = x1;
                y = y1;
            }

            canvas.DrawPath(activePath, OutlinePaint);
            canvas.DrawPath(activePath, Paint);
        }
    }
}
