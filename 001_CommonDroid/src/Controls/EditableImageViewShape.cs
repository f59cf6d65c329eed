/*
 * Provides a transparent overlay view that draws and edits one annotation shape. It hands drawing,
 * hit-testing and the geometry of each touch to a BaseShapeDrawer picked by edit mode. Touches
 * come in as Xamarin.Forms points through TouchStart, TouchMove and TouchUp. After TouchUp,
 * further starts and moves are ignored unless forceAllow is passed. Changing the mode, or
 * assigning Shape, replaces the drawer with a new one.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Common.Controls;
using Common.Droid.Controls.EditableImageDrawers;
using Common.Models;
using Java.Security;
using Android.Runtime;
using Java.Lang;
using Math = System.Math;

namespace Common.Droid.Controls
{
    public class EditableImageViewShape : View
    {
        public const float TEXT_SIZE = 22;
        public BaseShape Shape
        {
            get
            {
                return shapeDrawer?.Shape;
            }
            set
            {
                // Needs a non-null value, because its ShapeType picks the new drawer before the
                // shape is attached and drawing is enabled.
                SetEditMode(value.ShapeType);
                shapeDrawer.Shape = value;
                ShouldDraw = true;
                Invalidate();
            }
        }
        public TextShape TextShape
        {
            get
            {
                // Null when no shape is set. Throws if the current shape is not a TextShape.
                return (TextShape)Shape;
            }
        }
        private EditMode mode;
        private float fontSize;
        private BaseShapeDrawer shapeDrawer;
        //Relative to PicWebView
        public Func<Xamarin.Forms.Point, Xamarin.Forms.Point> GlobalToLocal;
        //Relative to ContentPage
        public Func<Xamarin.Forms.Point, Xamarin.Forms.Point> LocalToGlobal;

        int touchSlop;
        Xamarin.Forms.Point PreviousPoint;
        /// <summary>
        /// False until a touch starts or Shape is assigned, so OnDraw skips the drawer before it
        /// has anything to draw.
        /// </summary>
        bool ShouldDraw;
        private readonly Android.Graphics.Color strokeColor;
        private readonly float strokeWidth;

        public EditableImageViewShape(Context context, Func<
            Xamarin.Forms.Point, Xamarin.Forms.Point> globalToLocal,
            Func<Xamarin.Forms.Point, Xamarin.Forms.Point> localToGlobal,
            Android.Graphics.Color strokeColor,
            float strokeWidth) : base(context)
        {
            GlobalToLocal = globalToLocal;
            LocalToGlobal = localToGlobal;
            this.strokeColor = strokeColor;
            this.strokeWidth = strokeWidth;

            Init();
        }

        private bool allowDrawing = true;

        private void Init()
        {
            Clickable = true;
            Focusable = true;
            FocusableInTouchMode = true;

            var vc = ViewConfiguration.Get(Context);
            // Twice the platform touch slop, handed to each drawer.
            touchSlop = 2 * vc.ScaledTouchSlop;
            // Converts 22 sp into pixels using the display's scaled density.
            fontSize = TypedValue.ApplyDimension(ComplexUnitType.Sp, TEXT_SIZE, Resources.DisplayMetrics);
            SetEditMode(EditMode.ArrowDraw);
        }

        public void SetEditMode(EditMode mode)
        {
            this.mode = mode;
            // A new drawer replaces the old one, so its shape and touch state are dropped. The
            // current converters are copied onto it.
            shapeDrawer = BaseShapeDrawer.Create(mode, touchSlop, fontSize, strokeColor, strokeWidth);
            shapeDrawer.GlobalToLocal = GlobalToLocal;
            shapeDrawer.LocalToGlobal = LocalToGlobal;
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            canvas.DrawColor(Android.Graphics.Color.Transparent);

            //no temporal data - can't draw
            if (ShouldDraw)
            {
                shapeDrawer.OnDraw(canvas);
            }
        }

        /// <param name="point">Point relative to Device window</param>
        public bool TouchStart(Xamarin.Forms.Point globalPoint, bool forceAllow = false)
        {
            PreviousPoint = globalPoint;
            // PreviousPoint is updated even when drawing is blocked, so a forced move still
            // measures from the latest start.
            if (allowDrawing || forceAllow)
            {
                shapeDrawer.TouchStart(globalPoint);
                ShouldDraw = true;
                Invalidate();
            }

            return true;
        }

        public bool TouchMove(Xamarin.Forms.Point point, bool forceAllow = false)
        {
            if (allowDrawing || forceAllow)
            {
                shapeDrawer.TouchMove(point, PreviousPoint);
                Invalidate();
            }

            PreviousPoint = point;
            return true;
        }

        public bool TouchUp(Xamarin.Forms.Point point)
        {
            // Drawing stays blocked after this. Later touches need forceAllow, or a new Shape
            // assignment, to draw again.
            shapeDrawer.TouchUp();
            // `point` is not used here, we rely on preserved state in BaseShapeDrawer
            allowDrawing = false;
            Invalidate();
            // Always false, unlike TouchStart and TouchMove, which return true.
            return false;
        }

        /// <param name="absolutePoint">Point relative to Device window itself</param>
        public bool ContainsPoint(Xamarin.Forms.Point absolutePoint)
        {
            return shapeDrawer.Contains(absolutePoint);
        }
    }
}
