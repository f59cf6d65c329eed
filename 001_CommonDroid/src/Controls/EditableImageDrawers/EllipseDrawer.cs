/*
 * Draws an ellipse shape inscribed in its bounding box: the box's top-left and bottom-right
 * corners are converted to screen coordinates, the wider outline is painted first and the coloured
 * stroke over it.
 */
using System;
using Android.Graphics;
using Common.Models;
using Point = Xamarin.Forms.Point;

namespace Common.Droid.Controls.EditableImageDrawers
{
    public class EllipseDrawer : BaseShapeDrawer
    {
        private EllipseShape Ellipse = new EllipseShape();

        public override BaseShape Shape
        {
            get => Ellipse;
            set
            {
                if (value is EllipseShape)
                    Ellipse = (EllipseShape)value;
                else
                    throw new ArgumentException("Shape of wrong type");
            }
        }

        public EllipseDrawer(int distanceThreshold, Color strokeColor, float strokeWidth)
            : base(distanceThreshold, strokeColor, strokeWidth)
        {
        }

        public override void OnDraw(Canvas canvas)
        {
            // Invalid shapes are skipped without drawing.
            if (!Shape.IsValid)
                return;

            var p1 = LocalToGlobal(new Point(Ellipse.Left, Ellipse.Top));
            var p2 = LocalToGlobal(new Point(Ellipse.Right, Ellipse.Bottom));

            // The oval fills the box spanned by the two converted corners.
            canvas.DrawOval((float)p1.X, (float)p1.Y, (float)p2.X, (float)p2.Y, OutlinePaint);
            canvas.DrawOval((float)p1.X, (float)p1.Y, (float)p2.X, (float)p2.Y, Paint);
        }
    }
}
