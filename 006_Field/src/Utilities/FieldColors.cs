/*
 * Shared site walk colors: the default point color at half opacity, the minimum- and maximum-date
 * path colors, and the viewer background.
 */
using Xamarin.Forms;

namespace Field.Utilities
{
    public static class FieldColors
    {
        public static Color SiteWalkPointDefaultColor = Color.FromRgba(0.14, 0.63, 0.36, 0.5);

        public static Color SiteWalkMinimumDatePathColor = Color.FromRgb(0, 120, 160);
        public static Color SiteWalkMaximumDatePathColor = Common.Utilities.CalbedexColors.CalbedexGreen;

        public static Color SiteWalkViewerRenderBackgroundColor = Color.FromRgb(237, 248, 255);
    }
}
