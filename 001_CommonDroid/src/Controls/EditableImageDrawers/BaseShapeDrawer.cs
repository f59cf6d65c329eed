/*
 * Base for the drawers that render editable shapes on an Android canvas. A drawer owns one shape
 * model, feeds it touch positions converted from screen to shape coordinates, and converts them
 * back when drawing. Both conversions are delegates the owning view must set before any touch or
 * draw call. The constructor prepares a stroke paint and a wider outline paint that subclasses
 * draw underneath it.
 */
using System;
using Android.Graphics;
using Common.Controls;
using Common.Droid.Utilities;
using Common.Models;
using Common.Utilities;
using Xamarin.Forms.Platform.Android;

namespace Common.Droid.Controls.EditableImageDrawers
{
    public abstract class BaseShapeDrawer
    {
        /// <summary>
        /// Extra width in pixels added to the outline stroke, 2.5 pixels on each side of the
        /// coloured line.
        /// </summary>
        protected const float OutlineWidth = 5;
        protected Paint OutlinePaint;

        /// <summary>
        /// Passed in as the touch slop; subclasses use it to size arrow heads and pad the text hit
        /// box.
        /// </summary>
        public int DistanceThreshold;

        public Func<Xamarin.Forms.Point, Xamarin.Forms.Point> GlobalToLocal;

        public Func<Xamarin.Forms.Point, Xamarin.Forms.Point> LocalToGlobal;

        public Paint Paint;

        public abstract BaseShape Shape { get; set; }

        public abstract void OnDraw(Canvas canvas);

        /// <summary>
        /// Any mode without its own case falls back to the freehand drawer; fontSize is used only
        /// by the text drawer.
        /// </summary>
        public static BaseShapeDrawer Create(EditMode mode, int touchSlop, float fontSize,
            Color strokeColor, float strokeWidth)
        {
            switch (mode)
            {
                case EditMode.Freehand:
                    return new FreeFormDrawer(touchSlop, strokeColor, strokeWidth);
                case EditMode.Arrow:
                    return new ArrowDrawer(touchSlop, strokeColor, strokeWidth);
                case EditMode.Box:
                    return new BoxDrawer(touchSlop, strokeColor, strokeWidth);
                case EditMode.Ellipse:
                    return new EllipseDrawer(touchSlop, strokeColor, strokeWidth);
                case EditMode.Text:
                    return new TextDrawer(touchSlop, fontSize, strokeColor, strokeWidth);
                default:
                    return new FreeFormDrawer(touchSlop, strokeColor, strokeWidth);
            }
        }

        private Color COLOR_DEFAULT = CalbedexColors.RedPure.ToAndroid();
        /// <summary>
        /// Field initializers run before the constructor body, so this colour is already set when
        /// the outline paint is built.
        /// </summary>
        protected Color OutlineColor = CalbedexColors.White.ToAndroid();

        public BaseShapeDrawer(int distanceThreshold, Color strokeColor, float strokeWidth)
        {
            DistanceThreshold = distanceThreshold;
            Paint = new Paint();

            Paint.AntiAlias = true;
            Paint.Dither = true;
            Paint.SetStyle(Paint.Style.Stroke);
            Paint.StrokeJoin = Paint.Join.Round;
            Paint.StrokeCap = Paint.Cap.Round;
            // The stroke width arrives in dp and is converted to pixels.
            Paint.StrokeWidth = Utils.PixelsFromDp(strokeWidth);
            Paint.Color = strokeColor;

            

            // Copies every setting of Paint, then changes the colour and widens the stroke; 3 dp
            // at density 2 gives 6 px for Paint and 11 px for the outline.
            OutlinePaint = new Paint(Paint);
            OutlinePaint.Color = OutlineColor;
            OutlinePaint.StrokeWidth += OutlineWidth;
        }

        /// <summary>
        /// Touch positions arrive in screen coordinates and are converted to shape coordinates
        /// before reaching the shape.
        /// </summary>
        public void TouchStart(Xamarin.Forms.Point globalPoint)
        {
            Shape.TouchDown(GlobalToLocal(globalPoint));
        }

        public void TouchMove(Xamarin.Forms.Point globalPoint, Xamarin.Forms.Point previousPoint)
        {
            Shape.TouchMove(GlobalToLocal(globalPoint));
        }

        public void TouchUp()
        {
            Shape.TouchUp();
        }

        /// <summary>
        /// Hit test for the drawn shape in screen coordinates; the base answer is always false.
        /// </summary>
        public virtual bool Contains(Xamarin.Forms.Point absolutePoint)
        {
            return false;
        }
    }
}
