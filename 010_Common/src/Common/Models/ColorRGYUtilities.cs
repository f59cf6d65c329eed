using System;

namespace Common.Models
{
    /// <summary>
    /// Reads the stored text of a traffic-light answer ("red", "yellow", "green", or their first
    /// letter; any case) and gives its colour and icon.
    /// </summary>
    public static class ColorRGYUtilities
    {
        public static ColorRGY DataStringToColor(string data)
        {
            var text = data?.Trim();
            if (string.IsNullOrEmpty(text))
                return ColorRGY.None;
            if (text.Equals("red", StringComparison.OrdinalIgnoreCase) || text.Equals("r", StringComparison.OrdinalIgnoreCase))
                return ColorRGY.Red;
            if (text.Equals("yellow", StringComparison.OrdinalIgnoreCase) || text.Equals("y", StringComparison.OrdinalIgnoreCase))
                return ColorRGY.Yellow;
            if (text.Equals("green", StringComparison.OrdinalIgnoreCase) || text.Equals("g", StringComparison.OrdinalIgnoreCase))
                return ColorRGY.Green;
            return ColorRGY.None;
        }

        /// <summary>
        /// The icon file of the answer ("CircleRed.png" ...); null when not answered.
        /// </summary>
        public static string DataStringToIcon(string data)
        {
            var color = DataStringToColor(data);
            return color == ColorRGY.None ? null : "Circle" + color + ".png";
        }
    }
}
