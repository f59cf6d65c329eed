/*
 * Measures how much of the window the soft keyboard covers and writes that amount, in
 * device-independent units, into the chat page's KeyboardOffsetProperty on every layout pass. On
 * Android 11 only, a global layout listener watches the bottom edge of the visible frame and
 * requests a new layout whenever it moves, so the offset is recomputed. OnLayout picks one of two
 * measures by API level, writes the offset, forces the Forms page to lay out again and then runs
 * the base layout.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Field.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using View = Android.Views.View;
using Rect = Android.Graphics.Rect;
using Point = Android.Graphics.Point;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Field.Views.ActivityChatPage), typeof(Field.Droid.CustomRenderers.ChatPageRenderer))]

namespace Field.Droid.CustomRenderers
{
    public class ChatPageRenderer : PageRenderer
    {
        private ActivityChatPage CurrentElement => (ActivityChatPage)Element;
        /// <summary>
        /// Visible frame bottom seen on the first layout on API 23 and above; any later frame that
        /// ends above it counts as the keyboard being open.
        /// </summary>
        private int? InitialBottom;

        public ChatPageRenderer(Context context) : base(context) { }

        protected override void OnAttachedToWindow()
        {
            if (Build.VERSION.SdkInt == BuildVersionCodes.R && ViewTreeObserver != null)
            {

                ViewTreeObserver.GlobalLayout += ViewTreeObserver_GlobalLayout;
            }

            base.OnAttachedToWindow();
        }

        protected override void OnDetachedFromWindow()
        {
            if (Build.VERSION.SdkInt == BuildVersionCodes.R && ViewTreeObserver != null)
            {

                ViewTreeObserver.GlobalLayout -= ViewTreeObserver_GlobalLayout;

            }

            base.OnDetachedFromWindow();
        }

        int LastBottom;

        void ViewTreeObserver_GlobalLayout(object sender, EventArgs e)
        {
            if (Context is Activity activity)
            {
                var d = activity.Window?.DecorView;
                Rect r = new Rect();
                d?.GetWindowVisibleDisplayFrame(r);
                // Only a change in the bottom edge triggers a layout, so repeated layout callbacks
                // with the same frame do not loop.
                if (LastBottom != r.Bottom)
                {
                    LastBottom = r.Bottom;
                    RequestLayout();
                }
            }
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            if (Context is not Activity activity)
            {
                base.OnLayout(changed, l, t, r, b);
                return;
            }


            var offset = 0d;
            var d = activity.Window?.DecorView;
            int? screenHeight = d?.Height;

            Rect rect = new Rect();
            d?.GetWindowVisibleDisplayFrame(rect);

            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                if (!InitialBottom.HasValue)
                {
                    InitialBottom = rect.Bottom;
                }

                if (rect.Bottom < InitialBottom.Value)
                {
                    var value = activity.Theme.ObtainStyledAttributes(new[]
                        {
                        Android.Resource.Attribute.ActionBarSize});
                    var actionBarSize = (int)value.GetDimension(0, 0);
                    value.Recycle();

                    // Example: a bottom of 1200 px, a top inset of 80 px and a 168 px action bar
                    // give 952 px, which FromPixels turns into 476 at density 2.
                    offset = Context.FromPixels(rect.Bottom - (RootWindowInsets.SystemWindowInsetTop + actionBarSize));
                }
                else
                {
                    offset = 0;
                }
            }
            else
            {
                var screenSize = new Point();
                activity.WindowManager?.DefaultDisplay?.GetSize(screenSize);
                if (rect.Bottom < screenSize.Y)
                {
                    // Example: a decor height of 1920 px with the visible frame ending at 1100 px
                    // gives an 820 px offset before conversion.
                    offset = Context.FromPixels(screenHeight!.Value - rect.Bottom);
                }
            }

            CurrentElement.SetValue(ActivityChatPage.KeyboardOffsetProperty, offset);
            CurrentElement.ForceLayout();

            base.OnLayout(changed, l, t, r, b);
        }
    }
}
