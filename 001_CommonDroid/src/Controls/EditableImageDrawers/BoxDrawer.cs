/*
 * Draws a rectangle shape by converting its top-left and bottom-right corners to screen
 * coordinates, then painting the outline stroke and the coloured stroke between them.
 */
using System;
using Android.Graphics;
using Common.Models;
using Point = Xamarin.Forms.Point;

namespace Common.Droid.Controls.EditableImageDrawers
{
    public class BoxDrawer : BaseShapeDrawer
    {
        private BoxShape Box = new BoxShape();

        public override BaseShape Shape
        {
            get => Box;
            set
            {
                if (value is BoxShape)
                    Box = (BoxShape)value;
                else
                    throw new ArgumentException("Shape of wrong type");
            }
        }

        public BoxDrawer(int distanceThreshold, Color strokeColor, float strokeWidth)
            : base(distanceThreshold, strokeColor, strokeWidth)
        {
        }

        public override void OnDraw(Canvas canvas)
        {
            // Nothing is drawn for a shape that is not valid.
            if (!Shape.IsValid)
                return;

            var p1 = LocalToGlobal(new Point(Box.Left, Box.Top));
            var p2 = LocalToGlobal(new Point(Box.Right, Box.Bottom));

            // Outline first, so the coloured border lies on top of it.
            canvas.DrawRect((float)p1.X, (float)p1.Y, (float)p2.X, (float)p2.Y, OutlinePaint);
            canvas.DrawRect((float)p1.X, (float)p1.Y, (float)p2.X, (float)p2.Y, Paint);
        }
    }
}
