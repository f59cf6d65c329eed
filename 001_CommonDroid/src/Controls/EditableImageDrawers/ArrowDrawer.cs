/*
 * Draws an arrow shape as a line with a two-stroke head at its second point. Each stroke is
 * painted first with the wider outline paint and then with the stroke paint on top. Shape
 * coordinates are converted to screen coordinates through the base class delegate, and the head
 * size scales with the drawer's distance threshold.
 */
using System;
using Android.Graphics;
using Common.Models;
using Point = Xamarin.Forms.Point;

namespace Common.Droid.Controls.EditableImageDrawers
{
    public class ArrowDrawer : BaseShapeDrawer
    {
        /// <summary>
        /// Angle in degrees between the reversed shaft and each head stroke, so the two head
        /// strokes are 80 degrees apart.
        /// </summary>
        private const double ANGLE_OF_ARROW_HEAD = 40;
        /// <summary>
        /// Multiplier on DistanceThreshold giving the head stroke length in pixels.
        /// </summary>
        private const double ARROW_HEAD_LENGTH = 1;
        private ArrowShape Arrow = new ArrowShape();

        private Path activePath = new Path();

        public override BaseShape Shape
        {
            get => Arrow;
            set
            {
                if (value is ArrowShape)
                    Arrow = (ArrowShape)value;
                else
                    throw new ArgumentException("Shape of wrong type");
            }
        }


        public ArrowDrawer(int distanceThreshold, Color strokeColor, float strokeWidth)
            : base(distanceThreshold, strokeColor, strokeWidth)
        {
        }

        public override void OnDraw(Canvas canvas)
        {
            if (!Arrow.IsValid)
                return;

            var n1 = LocalToGlobal(Arrow.P1);
            var n2 = LocalToGlobal(Arrow.P2);

            // Outline first, so the narrower coloured stroke drawn after it leaves a border of the
            // outline colour on each side.
            drawLine(canvas, OutlinePaint, n1, n2);
            drawLine(canvas, Paint, n1, n2);

            //Draw arrow head
            var angle = ShapeHelper.AngleOfLine(n1, n2);

            double headAngle = (angle + ANGLE_OF_ARROW_HEAD) + 180;
            // Each head point lies DistanceThreshold away from n2, in the direction of the line
            // reversed (plus 180) and turned 40 degrees either way; Y is subtracted because screen
            // Y grows downward. If the angle is 0 and the threshold 20, arrowPoint1 is n2 +
            // (-15.3, 12.9) and arrowPoint2 is n2 + (-15.3, -12.9).
            var arrowPoint1 = new Point((float)(n2.X + ARROW_HEAD_LENGTH * DistanceThreshold * cosD(angle + ANGLE_OF_ARROW_HEAD + 180)),
                (float)(n2.Y - ARROW_HEAD_LENGTH * DistanceThreshold * sinD(angle + ANGLE_OF_ARROW_HEAD + 180)));
            var arrowPoint2 = new Point((float)(n2.X + ARROW_HEAD_LENGTH * DistanceThreshold * cosD(angle - ANGLE_OF_ARROW_HEAD + 180)),
                (float)(n2.Y - ARROW_HEAD_LENGTH * DistanceThreshold * sinD(angle - ANGLE_OF_ARROW_HEAD + 180)));

            // Both outline strokes go down before either coloured one, so no outline covers the
            // coloured part of the other head stroke.
            drawLine(canvas, OutlinePaint, n2, arrowPoint1);
            drawLine(canvas, OutlinePaint, n2, arrowPoint2);
            drawLine(canvas, Paint, n2, arrowPoint1);
            drawLine(canvas, Paint, n2, arrowPoint2);

            drawLine(canvas, Paint, n1, n2);
            return;

            // Local helpers taking degrees, since every head angle here is computed in degrees.
            double cosD(double angle)
            {
                return Math.Cos(angle * Math.PI / 180);
            }

            double sinD(double angle)
            {
                return Math.Sin(angle * Math.PI / 180);
            }
        }

        private void drawLine(Canvas canvas, Paint paint, Point firstPoint, Point secondPoint)

        {
            // The single path is reused for every segment, so it must be cleared first or earlier
            // segments would be drawn again with this paint.
            activePath.Reset();
            activePath.MoveTo((float) firstPoint.X, (float) firstPoint.Y);
            activePath.LineTo((float) secondPoint.X, (float) secondPoint.Y);
            canvas.DrawPath(activePath, paint);
        }
    }
}
