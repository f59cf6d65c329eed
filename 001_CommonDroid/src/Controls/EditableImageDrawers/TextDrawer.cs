/*
 * Draws a text shape centred on its center point as outlined, multi-line, centre-aligned text, and
 * keeps a hit box around it for Contains. The text paint fills in the stroke colour, and on each
 * draw a stroked copy in the outline colour is laid out and drawn under it. Each draw also stores
 * the measured text size, so Contains uses the box from the last draw.
 */
using System;
using Android.Graphics;
using Android.Text;
using Common.Models;
using Xamarin.Forms.Platform.Android;
using Point = Xamarin.Forms.Point;
using Size = Xamarin.Forms.Size;
using Rectangle = Xamarin.Forms.Rectangle;

namespace Common.Droid.Controls.EditableImageDrawers
{
    public class TextDrawer : BaseShapeDrawer
    {
        private const float TextOutlineWidth = 4;
        private readonly Color _outlineColor = Common.Utilities.CalbedexColors.White.ToAndroid();
        private readonly TextPaint TextPaint;
        /// <summary>
        /// Set only by OnDraw; before the first draw it keeps its default empty size.
        /// </summary>
        private Size boundingBoxSize;

        /// <summary>
        /// Centred on the shape's center point in screen coordinates, so it follows a moved shape
        /// even before the next draw updates its size.
        /// </summary>
        private Rectangle BoundingBox
        {
            get
            {
                var center = LocalToGlobal(TextShape.Center);
                var bbX = center.X - boundingBoxSize.Width / 2;
                var bbY = center.Y - boundingBoxSize.Height / 2;
                return new Rectangle(new Point(bbX, bbY), boundingBoxSize);
            }
        }

        public override BaseShape Shape
        {
            get => TextShape;
            set
            {
                if (value is TextShape)
                    TextShape = (TextShape)value;
                else
                    throw new ArgumentException("Shape of wrong type");
            }
        }

        private TextShape TextShape = new TextShape();

        public TextDrawer(int distanceThreshold, float fontSize, Color strokeColor, float strokeWidth)
            : base(distanceThreshold, strokeColor, strokeWidth)
        {
            TextPaint = new TextPaint();
            TextPaint.AntiAlias = true;
            TextPaint.Dither = true;
            TextPaint.Color = Paint.Color;
            TextPaint.SetStyle(Paint.Style.Fill);
            // The font size is used as given, in pixels, with no dp conversion, unlike the stroke
            // width.
            TextPaint.TextSize = fontSize;
            TextPaint.StrokeWidth = 1f;
        }

        public override bool Contains(Point absolutePoint)
        {
            return BoundingBox.Contains(absolutePoint.X, absolutePoint.Y);
        }

        public override void OnDraw(Canvas canvas)
        {
            if (!Shape.IsValid)
                return;

            // Copy of the text paint in the outline colour, stroked and 4 px wider, built anew on
            // every draw.
            var outlinePaint = new TextPaint(TextPaint);
            outlinePaint.Color = _outlineColor;
            outlinePaint.SetStyle(Paint.Style.Stroke);
            outlinePaint.StrokeWidth += TextOutlineWidth;

            var globalPoint = LocalToGlobal(TextShape.Center);

            string textToDraw = TextShape.Text;

            // Both layouts are as wide as the canvas with centred alignment, so each line is
            // centred within that width.
            StaticLayout textOutline = new StaticLayout(textToDraw,
                    outlinePaint, canvas.Width,
                    Android.Text.Layout.Alignment.AlignCenter,
                    1.0f,
                    0.0f,
                    false);


            StaticLayout text = new StaticLayout(textToDraw, TextPaint, canvas.Width,
                    Android.Text.Layout.Alignment.AlignCenter,
                    1.0f,
                    0.0f,
                    false);


            // Save and Restore undo the translation, so later drawing on the same canvas is not
            // shifted.
            canvas.Save();
            // Shifting by half the layout size puts the middle of the layout block, and so each
            // centred line, on the shape's center point.
            float textY = (float)(globalPoint.Y - text.Height / 2d);
            float textX = (float)(globalPoint.X - text.Width / 2d);

            canvas.Translate(textX, textY);
            textOutline.Draw(canvas);
            text.Draw(canvas);
            canvas.Restore();

            var outTextBounds = new Rect();
            TextPaint.GetTextBounds(textToDraw, 0, textToDraw.Length, outTextBounds);

            // The text bounds measure the whole string as one line, padded by the threshold and
            // capped at the layout width; the height is one line's bounds height per line plus the
            // threshold. Bounds of 120 by 30, threshold 24 and two lines give a box of 144 by 84.
            var boundingBoxWidth = Math.Min(text.Width, outTextBounds.Width() + DistanceThreshold);
            var boundingBoxHeight = outTextBounds.Height() * text.LineCount + DistanceThreshold;
            boundingBoxSize = new Size(boundingBoxWidth, boundingBoxHeight);
        }
    }
}
