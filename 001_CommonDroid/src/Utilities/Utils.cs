using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Common.DependencyServices;
using Common.Models;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AColor = Android.Graphics.Color;
using ATypeface = Android.Graphics.Typeface;
using ATypefaceStyle = Android.Graphics.TypefaceStyle;
using AView = Android.Views.View;

namespace Common.Droid.Utilities
{
    /// <summary>
    /// Android helpers shared by the Droid code: the current activity and its services, dp/pixel sizes,
    /// keyboard, alerts and small view helpers.
    /// </summary>
    public static class Utils
    {
        static Activity s_activity;
        static ActivityManager s_activityManager;

        /// <summary>
        /// Must run first thing in the main activity's OnCreate: later calls read the activity, its
        /// services and the screen density from here.
        /// </summary>
        public static void CommonInit(Activity activity, Bundle bundle)
        {
            s_activity = activity;
            s_activityManager = (ActivityManager)activity.GetSystemService(Context.ActivityService);
            PixelDensity = activity.Resources.DisplayMetrics.Density;
            Xamarin.Essentials.Platform.Init(activity, bundle);
        }

        static Context Context => (Context)s_activity ?? Android.App.Application.Context;

        /// <summary>Physical pixels per dp.</summary>
        public static float PixelDensity { get; private set; } = Android.App.Application.Context.Resources.DisplayMetrics.Density;

        public static ActivityManager ActivityManager => s_activityManager ?? (s_activityManager = (ActivityManager)Context.GetSystemService(Context.ActivityService));

        /// <summary>The size of one dp in pixels.</summary>
        public static float GetDpSize() => TypedValue.ApplyDimension(ComplexUnitType.Dip, 1, Context.Resources.DisplayMetrics);

        public static int PixelsFromDp(this int dp) => (int)Math.Round(dp * GetDpSize());

        public static float PixelsFromDp(float dp) => dp * GetDpSize();

        public static double PixelsFromDp(double dp) => dp * GetDpSize();

        public static SurfaceOrientation GetDeviceOrientation()
        {
            var windowManager = (IWindowManager)Context.GetSystemService(Context.WindowService);
            return windowManager?.DefaultDisplay?.Rotation ?? SurfaceOrientation.Rotation0;
        }

        /// <summary>The colour the current theme gives the attribute, or the default text colour when it gives none.</summary>
        public static AColor GetAttributeColor(Context context, int attribute)
        {
            var value = new TypedValue();
            if (context.Theme.ResolveAttribute(attribute, value, true))
                return value.ResourceId != 0 ? context.Resources.GetColor(value.ResourceId, context.Theme) : new AColor(value.Data);
            return AColor.Black;
        }

        public static AColor XamarinColorToAndroidColor(Xamarin.Forms.Color color) => color.ToAndroid();

        /// <summary>
        /// Hides the soft keyboard from the view's window (the focused view of the activity when no view is
        /// given) and takes the focus off the view.
        /// </summary>
        public static void HideKeyboard(AView view)
        {
            view = view ?? s_activity?.CurrentFocus;
            var inputMethodManager = (InputMethodManager)Context.GetSystemService(Context.InputMethodService);
            inputMethodManager?.HideSoftInputFromWindow(view?.WindowToken, HideSoftInputFlags.None);
            view?.ClearFocus();
        }

        /// <summary>
        /// Shows a native alert with the buttons (at most three are shown: positive, negative, neutral, in the
        /// order given); pressing one runs its action.
        /// </summary>
        public static void DisplayAlert(string title, string message, params AlertButton[] buttons)
        {
            var builder = new Android.App.AlertDialog.Builder(s_activity ?? Context)
                .SetTitle(title)
                .SetMessage(message)
                .SetCancelable(false);
            for (int i = 0; i < Math.Min(3, buttons?.Length ?? 0); i++)
            {
                var button = buttons[i];
                EventHandler<DialogClickEventArgs> handler = (sender, e) => button.Action?.Invoke();
                if (i == 0)
                    builder.SetPositiveButton(button.Text, handler);
                else if (i == 1)
                    builder.SetNegativeButton(button.Text, handler);
                else
                    builder.SetNeutralButton(button.Text, handler);
            }
            builder.Show();
        }

        /// <summary>
        /// Copies the content behind the uri to a local temporary file, so the caller gets a path that stays
        /// readable. False when there is nothing to copy or it can't be read.
        /// </summary>
        public static bool TryCopyFileFromUri(Android.Net.Uri uri, out string filePath)
        {
            filePath = null;
            if (uri == null)
                return false;
            try
            {
                var name = Path.GetFileName(uri.LastPathSegment ?? "");
                // Not in the document temp folder: the modules page empties that when it opens (after a share at a cold start)
                var target = Path.Combine(Path.GetTempPath(), string.IsNullOrEmpty(name) ? Guid.NewGuid().ToString() : name);
                using (var input = Context.ContentResolver.OpenInputStream(uri))
                using (var output = File.Create(target))
                    input.CopyTo(output);
                filePath = target;
                return true;
            }
            catch (Exception e) when (e is IOException || e is Java.Lang.Exception || e is UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>Sets the view's margins, in pixels, keeping its size.</summary>
        public static void SetMargins(this AView view, int left, int top, int right, int bottom)
        {
            var layoutParams = view.LayoutParameters as ViewGroup.MarginLayoutParams
                ?? new ViewGroup.MarginLayoutParams(view.LayoutParameters ?? new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent));
            layoutParams.SetMargins(left, top, right, bottom);
            view.LayoutParameters = layoutParams;
        }

        public static void RemoveFromParent(this AView view) => (view?.Parent as ViewGroup)?.RemoveView(view);

        /// <summary>The drawable id of an image source's file (see ResourceManager.GetDrawableByName); 0 for none.</summary>
        public static int GetResourceIdFromImageSource(this ImageSource source)
        {
            return source is FileImageSource file ? Xamarin.Forms.Platform.Android.ResourceManager.GetDrawableByName(file.File) : 0;
        }

        /// <summary>The drawable id of an image file name; 0 for none.</summary>
        public static int GetResourceIdFromImageSource(this string source) => Xamarin.Forms.Platform.Android.ResourceManager.GetDrawableByName(source);

        /// <summary>Bold and italic of the Forms font attributes on the text view's typeface.</summary>
        public static void ApplyFontAttribute(this TextView textView, FontAttributes fontAttributes)
        {
            var style = ATypefaceStyle.Normal;
            if (fontAttributes.HasFlag(FontAttributes.Bold))
                style |= ATypefaceStyle.Bold;
            if (fontAttributes.HasFlag(FontAttributes.Italic))
                style |= ATypefaceStyle.Italic;
            textView.SetTypeface(ATypeface.Create(textView.Typeface, style), style);
        }
    }
}
