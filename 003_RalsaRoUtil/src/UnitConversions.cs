/*
 * Formats metric lengths, areas and elevations as metric or imperial strings, using the exact
 * 0.3048 m foot. Imperial lengths under the 5000 threshold are written as feet, inches and eighths
 * of an inch.
 */
using System;
using System.Globalization;

namespace RalsaRo.Util
{
    public class UnitConversions
    {
        /// <summary>
        /// Indexed by the remaining eighths of an inch, 0 to 7; index 0 adds no fraction.
        /// </summary>
        static readonly string[] EightsToString = { "", "⅛", "¼", "⅜", "½", "⅝", "¾", "⅞", "" };

        // Exact value by definition
        static readonly double FeetToMeter = 0.3048;
        static readonly double MeterToInches = 12.0 / FeetToMeter;

        /// <summary>
        /// Rounds to the nearest eighth of an inch and splits the result. For 1 m: 314.96 rounds to
        /// 315 eighths, 315 / 96 = 3 ft, 315 / 8 = 39 in, 39 mod 12 = 3 in, and 315 mod 8 = 3 gives
        /// ⅜, so the output is 3'-3⅜". The sign comes only from the prefix, and zero also gets a
        /// minus.
        /// </summary>
        public static string MeterDistanceToImperialFIEString(double meters)
        {
            long eights = (long)Math.Round(8.0 * MeterToInches * Math.Abs(meters));
            long feet = eights / 96;  // 0 does not have sign
            long inches = (eights / 8) % 12;  // 0 does not have sign
            long remainingEights = eights % 8;

            string fraction = EightsToString[remainingEights];

            return $"{(meters > 0 ? "" : "-")}{feet}'-{inches}{fraction}\"";
        }

        /// <summary>
        /// Divides by kilometres per mile, giving miles.
        /// </summary>
        public static double KilometerDistanceToImperial(double kilometers)
        {
            return (kilometers / 1.6093440055847168);
        }

        /// <summary>
        /// Inputs are metres. When either side is under 5000, both stay in metres or feet-inches;
        /// otherwise both switch to km or miles, each rounded to whole units before formatting.
        /// </summary>
        public static string FormatBoundingBox(bool isMetric, double x, double y, string metricFormat = "F0")
        {
            if (isMetric)
            {
                if (x < 5000 || y < 5000)
                    return $"{Math.Round(x).ToString(metricFormat)}, {Math.Round(y).ToString(metricFormat)} m";
                else
                    return $"{Math.Round(x / 1000).ToString(metricFormat)}, {Math.Round(y / 1000).ToString(metricFormat)} km";
            }
            else
            {
                if (x < 5000 || y < 5000)
                    return $"{MeterElevationToImperialFIEString(x)}, {MeterElevationToImperialFIEString(y)}";
                else
                    return $"{Math.Round(KilometerDistanceToImperial(x / 1000)).ToString(metricFormat)}, {Math.Round(KilometerDistanceToImperial(y / 1000)).ToString(metricFormat)} mi";
            }
        }

        public static string MeterElevationToImperialFIEString(double meters)
        {
            // We currently use same format function for elevation and distance, which gives a (negative) fraction for elevation as well. If this is changed in future,
            // simply rewrite this function here
            return MeterDistanceToImperialFIEString(meters);
        }

        public static string SqFeetStringFromSqMeters(double sqMeters, CultureInfo culture)
        {
            // Rounded to three decimals and formatted with the given culture.
            return $"{Math.Round(sqMeters / (FeetToMeter * FeetToMeter), 3).ToString(culture)} ft²";
        }

        /// <summary>
        /// lengthInMillimeter overrides the 5000 threshold and ignores metricFormat, always
        /// printing whole millimetres.
        /// </summary>
        public static string FormatDistance(bool isMetric, double distance, string metricFormat = "F0", bool lengthInMillimeter = false)
        {
            if (isMetric)
            {
                if (lengthInMillimeter)
                    return $"{Math.Round(distance * 1000).ToString("F0")} mm";
                else if (distance < 5000)
                    return $"{Math.Round(distance).ToString(metricFormat)} m";
                else
                    return $"{Math.Round(distance / 1000).ToString(metricFormat)} km";
            }
            else
            {
                if (distance < 5000)
                    return MeterDistanceToImperialFIEString(distance);
                else
                    return $"{Math.Round(KilometerDistanceToImperial(distance / 1000)).ToString(metricFormat)} mi";
            }
        }

        public static string ElevationString(bool isMetric, double? value)
        {
            if (value == null)
                return "";

            // Formatted with the current culture's decimal separator.
            if (isMetric)
                return $"{value.Value.ToString("F3")} m"; // Show 1 mm precision for metric
            else
                return MeterElevationToImperialFIEString(value.Value).ToString();
        }
    }
}
