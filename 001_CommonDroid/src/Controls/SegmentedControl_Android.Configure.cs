using Android.Graphics;
using Android.Graphics.Drawables;
using Common.Droid.Utilities;

namespace Common.Droid.Controls
{
    public partial class SegmentedControl_Android
    {
        /// <summary>Width of the tint-coloured border around each segment, in dp.</summary>
        const int BorderWidthDp = 1;

        /// <summary>
        /// Colours one segment for its checked state: a checked segment is filled with the tint
        /// colour and shows its label and icon in the background colour; an unchecked one is the
        /// other way round. Every segment keeps a tint-coloured border, so the control reads as one
        /// bar. The background shape (first, middle, last or only) was chosen by SegmentButton.
        /// </summary>
        void ConfigureRadioButton(int index, SegmentButton radioButton)
        {
            var fillColor = radioButton.Checked ? TintColor : BackgroundColor;
            var contentColor = radioButton.Checked ? BackgroundColor : TintColor;

            // The shape is mutated so the colours stay on this segment and don't reach other
            // views sharing the same drawable resource.
            if (radioButton.Background?.Mutate() is GradientDrawable shape)
            {
                shape.SetColor(fillColor);
                shape.SetStroke(BorderWidthDp.PixelsFromDp(), TintColor);
            }
            else
            {
                radioButton.SetBackgroundColor(fillColor);
            }

            radioButton.SetTextColor(contentColor);
            foreach (var drawable in radioButton.GetCompoundDrawables())
            {
                drawable?.SetColorFilter(contentColor, PorterDuff.Mode.SrcIn);
            }
        }
    }
}
