/*
 * Lists nine badge anchor positions: the four corners, the center, and the middle of each of the
 * four edges, each named by its side plus Center.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using android = Android;
using Android.Animation;
using Common.Droid.Controls;
using Android.Runtime;

namespace Common.Droid.Controls
{
    public enum BadgePosition
    {
        PositionTopRight,
        PositionTopLeft,
        PositionBottomRight,
        PositionBottomLeft,
        PositionCenter,
        PositionTopCenter,
        PositionBottomCenter,
        PositionLeftCenter,
        PositionRightCenter,
    }
}
