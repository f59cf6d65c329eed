/*
 * Formats a NumberPicker position as a localized duration label, in hours or minutes depending on
 * the scale.
 */
using System;
using Android.Widget;
using Common.Utilities;
using static Android.Widget.NumberPicker;

namespace Common.Droid.Controls
{
    public class TimeFormatter : Java.Lang.Object, IFormatter
    {
        TimeScaleEnum Scale;
        int Steps;

        public TimeFormatter(TimeScaleEnum timeScale, int steps)
        {
            Scale = timeScale;
            Steps = steps;
        }

        public string Format(int value)
        {
            switch (Scale)
            {
                case TimeScaleEnum.Hours:
                    return Language.TranslateNumber(value, "1 hour", "{0} hours");

                case TimeScaleEnum.Minutes:
                    // Each step is 60 / Steps minutes using integer division. For example, Steps 4
                    // gives 15, so value 2 shows 30 minutes; Steps 0 throws DivideByZeroException.
                    return Language.TranslateNumber(value * (60 / Steps), "1 minute", "{0} minutes");

                default:
                    // Any other scale shows an empty label.
                    return "";
            }
        }
    }
}
