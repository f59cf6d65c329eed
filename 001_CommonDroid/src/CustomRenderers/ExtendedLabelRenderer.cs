/*
 * Renders ExtendedLabel on Android by extending the stock label renderer. When the element is
 * attached, UpdateUi copies its font, size, underline, strike-through, line limit and
 * circular-background settings onto the native TextView, and it loads custom fonts through
 * TrySetFont. On each layout pass that has formatted spans, OnLayout reads the base renderer's
 * private spannable string by reflection. RecalculateSpanRegions then rebuilds the tap regions of
 * spans that wrap across lines.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text.Style;
using Common.Controls;
using Common.Droid.CustomRenderers;
using Common.Droid.Utilities;
using Common.Utilities;
using System;
using System.Collections.Generic;
using static Android.Print.PrintAttributes;
using static Android.Views.ContextThemeWrapper;
using static System.Net.Mime.MediaTypeNames;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Font = Xamarin.Forms.Font;
using Xamarin.Forms.Platform.Android;
using System.Reflection;
using Common.Utilities;

#pragma warning disable
[assembly: ExportRenderer(typeof(Common.Controls.ExtendedLabel), typeof(ExtendedLabelRenderer))]
#pragma warning restore
namespace Common.Droid.CustomRenderers
{
    public class ExtendedLabelRenderer : Xamarin.Forms.Platform.Android.LabelRenderer
    {
        public ExtendedLabelRenderer()
        {
        }

        public ExtendedLabelRenderer(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
        {
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            ExtendedLabel view = (ExtendedLabel)Element;
            Android.Widget.TextView control = Control;

            UpdateUi(view, control);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);

            if (Element?.FormattedText?.Spans != null)
            {
                if (Element?.FormattedText?.Spans?.Count > 0)
                {
                    // The base LabelRenderer keeps the spannable text in a private field. If that
                    // field is not found, the lookup yields null and RecalculateSpanRegions
                    // returns without changing any region.
                    FieldInfo spannableStringField = typeof(ExtendedLabelRenderer).BaseType?.GetField("_spannableString", BindingFlags.NonPublic | BindingFlags.Instance);
                    var spannableString = (Android.Text.SpannableString)spannableStringField?.GetValue(this);
                    // The size is the laid-out box in pixels, r - l by b - t.
                    // RecalculateSpanRegions only checks that both dimensions are positive.
                    RecalculateSpanRegions(Control, Element, spannableString, new Xamarin.Forms.SizeRequest(new Size(r - l, b - t)));
                }
            }
        }

        /// <summary>
        /// Only options that are set are applied: an empty FontName, a non-positive FontSize, false
        /// flags or a null MaxLines leave the TextView as the base renderer configured it.
        /// Underline and strike-through are OR-ed into PaintFlags, so this method never clears
        /// them.
        /// </summary>
        private void UpdateUi(ExtendedLabel view, Android.Widget.TextView control)
        {
            if (!string.IsNullOrEmpty(view.FontName))
            {
                string fontName = view.FontName;
                // Appends .ttf unless the last dot sits exactly four characters from the end. For
                // example, "Roboto" (no dot, length 6) becomes "Roboto.ttf", "Roboto.otf" (dot at
                // 6, length 10) is kept, and "My.Font" (dot at 2, length 7) becomes "My.Font.ttf".
                if (fontName.LastIndexOf(".", StringComparison.Ordinal) != fontName.Length - 4)
                {
                    fontName = string.Format("{0}.ttf", fontName);
                }

                Typeface typeface = TrySetFont(fontName);
                control.Typeface = typeface;
            }
            else if (view.Font != Font.Default)
            {
            }

            if (view.FontSize > 0)
            {
                // The value is assigned as given, and the TextView setter interprets it in scaled
                // pixels.
                control.TextSize = (float)view.FontSize;
            }
            if (view.IsUnderline)
            {
                control.PaintFlags |= PaintFlags.UnderlineText;
            }

            if (view.IsStrikeThrough)
            {
                control.PaintFlags |= PaintFlags.StrikeThruText;
            }

            if (view.MaxLines != null)
            {
                control.SetMaxLines((int)view.MaxLines);
            }

            if (view.IsCircular)
            {
                // Circular labels are drawn as a rounded rectangle with a 50 dp corner radius.
                SetBackgroundOnControl(view, 50);
            }
        }

        /// <summary>
        /// The element's background colour is read first and then set to transparent, so that
        /// colour is shown only by the drawable. The drawable also gets a 3-pixel white stroke.
        /// </summary>
        private void SetBackgroundOnControl(ExtendedLabel view, float radius)
        {
            float radiusInPixels = Utils.PixelsFromDp(radius);
            Xamarin.Forms.Color originalColor = view.BackgroundColor;
            view.BackgroundColor = Xamarin.Forms.Color.Transparent;

            GradientDrawable shape = new GradientDrawable();
            shape.SetShape(ShapeType.Rectangle);
            shape.SetColor((int)originalColor.ToAndroid());
            shape.SetCornerRadius(radiusInPixels);
            shape.SetStroke(3, Common.Utilities.CalbedexColors.White.ToAndroid());
            Control.SetBackground(shape);
        }

        /// <summary>
        /// Looks in the app's assets under fonts/ first, then tries the same relative path as a
        /// file, and finally falls back to Typeface.Default, so a missing font never throws. Each
        /// failure is written to the console.
        /// </summary>
        private Typeface TrySetFont(string fontName)
        {
            try
            {
                return Typeface.CreateFromAsset(Context.Assets, "fonts/" + fontName);
            }
            catch (Exception error)
            {
                System.Console.WriteLine("not found in assets. Exception: {0}", error);
                try
                {
                    return Typeface.CreateFromFile("fonts/" + fontName);
                }
                catch (Exception error2)
                {
                    System.Console.WriteLine("not found by file. Exception: {0}", error2);
                    return Typeface.Default;
                }
            }
        }

        /// <summary>
        /// For each formatted span whose text runs over two or more lines, builds one rectangle per
        /// covered line and assigns their union, grown by 10 units, as the span's region. Runs are
        /// matched to Forms spans by order: each run found in the spannable string takes the next
        /// entry of FormattedText.Spans.
        /// </summary>
        private void RecalculateSpanRegions(Android.Widget.TextView textView, Label element, Android.Text.SpannableString spannableString, SizeRequest finalSize)
        {
            Android.Text.Layout layout = textView.Layout;

            // If the span needs to be recalculated and the Layout is present
            if (spannableString == null || spannableString.Handle == IntPtr.Zero || finalSize.Request.Width <= 0 || finalSize.Request.Height <= 0 || layout == null)
            {
                // There is nothing to measure yet in these cases: no native text, a zero-sized
                // box, or a TextView that has not been laid out.
                return;
            }

            int start = 0;
            int index = 0;
            int end = 0;
            for (; start < spannableString.Length(); start = end)
            {
                Span span = element.FormattedText.Spans[index++];
                if (string.IsNullOrEmpty(span.Text))
                {
                    continue;
                }
                // end is the next offset where any attached span object starts or ends, capped at
                // the text length, so start..end covers one styled run.
                end = spannableString.NextSpanTransition(start, spannableString.Length(), Java.Lang.Class.FromType(typeof(Java.Lang.Object)));

                int lineForSpanStart = layout.GetLineForOffset(start);
                int lineForSpanEnd = layout.GetLineForOffset(end);

                // A run that stays on one line keeps whatever region it already has.
                if (lineForSpanStart == lineForSpanEnd)
                {
                    continue;
                }

                List<Rectangle> spanRectangles = new List<Rectangle>();
                for (int lineNumber = lineForSpanStart; lineNumber <= lineForSpanEnd; lineNumber++)
                {
                    Android.Graphics.Rect lineBoundsForLineNumber = new Android.Graphics.Rect();
                    layout.GetLineBounds(lineNumber, lineBoundsForLineNumber);

                    // The Clickable Area starts at the begining of the line, or should be the start of the span
                    int lineStart = lineNumber == lineForSpanStart ? start : layout.GetLineStart(lineNumber);
                    int startX = (int)layout.GetPrimaryHorizontal(lineStart);

                    int lineEnd = lineNumber == lineForSpanEnd ? end : layout.GetLineVisibleEnd(lineNumber);
                    int endX = (int)layout.GetSecondaryHorizontal(lineNumber == lineForSpanEnd ? lineEnd : (lineEnd - 1));

                    int lineWidth = endX - startX;
                    // A zero or negative width adds no rectangle.
                    if (lineWidth > 0)
                    {
                        spanRectangles.Add(new Rectangle(startX, lineBoundsForLineNumber.Top, lineWidth, lineBoundsForLineNumber.Height()));
                    }
                }

                // Set the clickable span region
                ((Xamarin.Forms.Internals.ISpatialElement)span).Region = Xamarin.Forms.Region.FromRectangles(spanRectangles).Inflate(10);
            }
        }
    }
}
