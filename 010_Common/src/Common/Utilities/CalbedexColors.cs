/*
 * Holds the app palette as static Color fields: base hues and a gray ramp from darkest to
 * brightest, then role names that reuse them. Two extension methods pack a Color into a 32-bit
 * ARGB integer and unpack it again. A round trip from integer to colour and back is exact. Going
 * from colour to integer rounds each channel to the nearest 255th.
 */
using Xamarin.Forms;

namespace Common.Utilities
{
    /// <summary>
    /// The app's colour palette. Statics, so XAML can read them through x:Static.
    /// </summary>
    public static class CalbedexColors
    {
        public static readonly Color CalbedexGreen = Color.FromRgb(36, 160, 92);
        public static readonly Color CalbedexLightGreen = Color.FromRgb(146, 208, 174);
        public static readonly Color CalbedexDarkGreen = Color.FromRgb(24, 112, 64);
        public static readonly Color CalbedexBlue = Color.FromRgb(0, 120, 160);

        public static readonly Color White = Color.White;
        public static readonly Color Black = Color.Black;

        public static readonly Color GrayDarker = Color.FromRgb(51, 51, 51);
        public static readonly Color GrayDark = Color.FromRgb(85, 85, 85);
        public static readonly Color Gray = Color.FromRgb(128, 128, 128);
        public static readonly Color GrayDim = Color.FromRgb(160, 160, 160);
        public static readonly Color GrayLight = Color.FromRgb(200, 200, 200);
        public static readonly Color GrayLighter = Color.FromRgb(230, 230, 230);
        public static readonly Color GrayLightest = Color.FromRgb(244, 244, 244);
        public static readonly Color GrayBright = Color.FromRgb(250, 250, 250);

        public static readonly Color Green = Color.FromRgb(76, 175, 80);
        public static readonly Color Red = Color.FromRgb(220, 53, 69);
        public static readonly Color RedPure = Color.FromRgb(255, 0, 0);
        public static readonly Color Blue = Color.FromRgb(33, 150, 243);
        public static readonly Color BlueDark = Color.FromRgb(21, 101, 192);
        public static readonly Color Yellow = Color.FromRgb(255, 204, 0);
        public static readonly Color Orange = Color.FromRgb(255, 152, 0);

        /// <summary>
        /// Static fields are initialised in source order, so these role names must stay below the
        /// colours they copy; placed above them, they would read the default Color value instead.
        /// </summary>
        public static readonly Color PlaceHolder = GrayDim;
        public static readonly Color Separator = GrayLight;
        public static readonly Color ListSelectionBackground = GrayLighter;
        public static readonly Color ListHeaderCellBackground = GrayLightest;
        public static readonly Color TablePageBackgroundColor = GrayLightest;
        public static readonly Color SelectableDateColor = Black;
        public static readonly Color Status3DBackgroundColor = Color.FromRgb(237, 248, 255);
        public static readonly Color ActivityRoadblockBackground = Color.FromRgb(255, 235, 238);
        public static readonly Color ActivityOverviewRoadblockItemClickHighlight = Color.FromRgb(255, 205, 210);

        /// <summary>
        /// Packs a colour as 0xAARRGGBB, the form colours are stored in the cache.
        /// </summary>
        public static uint ColorToUInt(this Color color)
        {
            // Channels are 0–1 doubles scaled to bytes, and Math.Round uses banker's rounding. So
            // A 1, R 1, G 0.5, B 0 gives G = 127.5 → 128 and packs as 0xFFFF8000.
            uint a = (uint)System.Math.Round(color.A * 255);
            uint r = (uint)System.Math.Round(color.R * 255);
            uint g = (uint)System.Math.Round(color.G * 255);
            uint b = (uint)System.Math.Round(color.B * 255);
            return (a << 24) | (r << 16) | (g << 8) | b;
        }

        /// <summary>
        /// Unpacks 0xAARRGGBB; the inverse of <see cref="ColorToUInt"/>.
        /// </summary>
        public static Color UIntToColor(this uint value)
        {
            // Each byte is taken out by shift and mask, and FromRgba takes alpha last. So
            // 0xFFFF8000 gives R 255, G 128, B 0, A 255; 128 is stored as about 0.502, and packing
            // it again returns the same integer.
            return Color.FromRgba((int)((value >> 16) & 0xFF), (int)((value >> 8) & 0xFF), (int)(value & 0xFF), (int)((value >> 24) & 0xFF));
        }
    }
}
