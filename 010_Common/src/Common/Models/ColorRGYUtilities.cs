using System;
using System.Collections.Generic;
using System.Linq;
using Common.Controls;
using Common.Models.Checklist;
using Common.Utilities;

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

        /// <summary>
        /// The answers of a colour item as segmented control options: red and green for
        /// <see cref="TemplateValueType.RG"/>, else red, yellow and green. ID and Data are the stored
        /// text ("red" ...), the icon its circle.
        /// </summary>
        public static List<SegmentedControlOption> GetColorSegmentedControlOptions(TemplateValueType valueType)
        {
            var colors = valueType == TemplateValueType.RG
                ? new[] { ColorRGY.Red, ColorRGY.Green }
                : new[] { ColorRGY.Red, ColorRGY.Yellow, ColorRGY.Green };
            return colors.Select(color =>
            {
                var data = color.ToString().ToLowerInvariant();
                return new SegmentedControlOption(data, L.T(color.ToString())) { Data = data, Icon = DataStringToIcon(data) };
            }).ToList();
        }
    }
}
