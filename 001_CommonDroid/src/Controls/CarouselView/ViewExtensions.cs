/*
 * Bridges Xamarin.Forms views into plain Android views and tears native view trees down. ToAndroid
 * makes sure a renderer exists, then lays the view out twice, once in Forms coordinates and once
 * as an Android view, so the returned native view already has the requested size. UnbindDrawables
 * walks a view tree depth first, detaching background drawables and emptying child containers.
 */
using System.Dynamic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Java.Util;
using Xamarin.Forms;
using View = Android.Views.View;

namespace Common.Droid.Controls.CarouselView
{
    public static class ViewExtensions
    {
        public static View ToAndroid(this Xamarin.Forms.View view, Rectangle size, Android.Content.Context _context)
        {
            // A new renderer is created when none exists, when the existing one has no tracker,
            // and always for a ListView, so a ListView gets a fresh renderer on every call.
            if (Xamarin.Forms.Platform.Android.Platform.GetRenderer(view) == null
                || Xamarin.Forms.Platform.Android.Platform.GetRenderer(view).Tracker == null
                || view is Xamarin.Forms.ListView)
            {
                Xamarin.Forms.Platform.Android.Platform.SetRenderer(view,
                    Xamarin.Forms.Platform.Android.Platform.CreateRendererWithContext(view, _context));
            }

            var renderer = Xamarin.Forms.Platform.Android.Platform.GetRenderer(view);
            var platformView = renderer.View;
            renderer.Tracker?.UpdateLayout();

            // Both -1 values mean match parent, for width and for height.
            var lp = new ViewGroup.LayoutParams(-1, -1);
            platformView.LayoutParameters = lp;

            view.Layout(size); // This is the Xamarin Forms layout
            // The Forms size is truncated to whole pixels here, so a width of 100.7 becomes 100.
            platformView.Layout(0, 0, (int)size.Width, (int)size.Height); // This is the Android layout

            return platformView;
        }

        public static void UnbindDrawables(this View view)
        {
            if (view == null)
                return;

            if (view.Background != null)
                view.Background.Callback = null;

            if (view is ViewGroup viewGroup)
            {
                // Children are unbound before RemoveAllViews, while they are still reachable
                // through the group.
                for (int i = 0; i < viewGroup.ChildCount; i++)
                {
                    viewGroup.GetChildAt(i).UnbindDrawables();
                }

                // AdapterView does not support RemoveAllViews and throws, so its children stay
                // attached.
                if (!(view is AdapterView))
                {
                    viewGroup.RemoveAllViews();
                }
            }
        }
    }

    /// <summary>
    /// Wraps a .NET object in a Java.Lang.Object so it can be handed to Android APIs that take Java
    /// objects, such as view tags.
    /// </summary>
    sealed class Tag : Java.Lang.Object
    {
        public object BindingContext { get; set; }
    }
}
