using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Common.Droid.Utilities;

namespace Common.Droid.Controls
{
    /// <summary>
    /// A small red count bubble laid over another view (a tab icon). The target is wrapped in a
    /// FrameLayout so the badge can sit on top of it; the badge hides itself while its text is
    /// empty.
    /// </summary>
    public class BadgeView : TextView
    {
        BadgePosition _position = BadgePosition.PositionTopRight;

        BadgeView(Context context) : base(context)
        {
            var background = new GradientDrawable();
            background.SetShape(ShapeType.Oval);
            background.SetColor(Color.Red);
            Background = background;
            SetTextColor(Color.White);
            SetTextSize(Android.Util.ComplexUnitType.Sp, 10);
            Gravity = GravityFlags.Center;
            var padding = 4.PixelsFromDp();
            SetPadding(padding, 0, padding, 0);
            LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, ToGravity(_position));
            Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Makes a badge for the target: the target is moved into a new FrameLayout at its old
        /// place in its parent, and the badge is added on top of it.
        /// </summary>
        public static BadgeView CreateBadgeView(Context context, View target)
        {
            var badge = new BadgeView(context);
            var parent = (ViewGroup)target.Parent;
            var index = parent.IndexOfChild(target);
            var targetLayout = target.LayoutParameters;
            parent.RemoveView(target);

            var container = new FrameLayout(context);
            parent.AddView(container, index, targetLayout);
            container.AddView(target);
            container.AddView(badge);
            return badge;
        }

        /// <summary>Where on the target the badge sits.</summary>
        public BadgePosition Postion
        {
            get => _position;
            set
            {
                _position = value;
                if (LayoutParameters is FrameLayout.LayoutParams layout)
                {
                    layout.Gravity = ToGravity(value);
                    LayoutParameters = layout;
                }
            }
        }

        /// <summary>Margins around the badge, in dp; negative values push it past the target's edge.</summary>
        public void SetMargins(int left, int top, int right, int bottom)
        {
            if (LayoutParameters is FrameLayout.LayoutParams layout)
            {
                layout.SetMargins(left.PixelsFromDp(), top.PixelsFromDp(), right.PixelsFromDp(), bottom.PixelsFromDp());
                LayoutParameters = layout;
            }
        }

        /// <summary>The badge text; an empty text hides the badge.</summary>
        public override string Text
        {
            get => base.Text;
            set
            {
                base.Text = value;
                Visibility = string.IsNullOrEmpty(value) ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        static GravityFlags ToGravity(BadgePosition position)
        {
            switch (position)
            {
                case BadgePosition.PositionTopLeft:
                    return GravityFlags.Left | GravityFlags.Top;
                case BadgePosition.PositionBottomLeft:
                    return GravityFlags.Left | GravityFlags.Bottom;
                case BadgePosition.PositionBottomRight:
                    return GravityFlags.Right | GravityFlags.Bottom;
                case BadgePosition.PositionCenter:
                    return GravityFlags.Center;
                case BadgePosition.PositionTopCenter:
                    return GravityFlags.Top | GravityFlags.CenterHorizontal;
                case BadgePosition.PositionBottomCenter:
                    return GravityFlags.Bottom | GravityFlags.CenterHorizontal;
                case BadgePosition.PositionLeftCenter:
                    return GravityFlags.Left | GravityFlags.CenterVertical;
                case BadgePosition.PositionRightCenter:
                    return GravityFlags.Right | GravityFlags.CenterVertical;
                default:
                    return GravityFlags.Right | GravityFlags.Top;
            }
        }
    }
}
