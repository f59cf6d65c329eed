using System;
using System.IO;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Common.Caching;
using Common.Extensions;
using Xamarin.Forms.Platform.Android;
using AColor = Android.Graphics.Color;

namespace Common.Droid.Utilities
{
    /// <summary>
    /// Helpers for image views and drawables: tinting, accessory icons, badges and images loaded through the
    /// data cache.
    /// </summary>
    public static class ImageViewUtilities
    {
        /// <summary>Tints the drawable with the Forms colour (source-in, so its shape keeps its alpha).</summary>
        public static void SetTintColor(this Drawable drawable, Xamarin.Forms.Color color)
        {
            drawable?.SetColorFilter(color.ToAndroid(), PorterDuff.Mode.SrcIn);
        }

        /// <summary>
        /// Shows the accessory's icon in the image view, or hides the view for no accessory. A badge is drawn
        /// by DrawAsBadge and a custom accessory by its owner, so both hide the icon too.
        /// </summary>
        public static void SetAccessoryImage(this ImageView imageView, AccessoryType accessory)
        {
            string name;
            switch (accessory)
            {
                case AccessoryType.None:
                case AccessoryType.Badge:
                case AccessoryType.Custom:
                    name = null;
                    break;
                case AccessoryType.DisclosureIndicator:
                case AccessoryType.DisclosureButton:
                case AccessoryType.Chevron:
                    name = "DisclosureArrow";
                    break;
                case AccessoryType.DetailDisclosure:
                case AccessoryType.DetailButton:
                    name = "Info";
                    break;
                case AccessoryType.Plus:
                    name = "Add";
                    break;
                default:
                    name = accessory.ToString();
                    break;
            }
            var id = name == null ? 0 : ResourceManager.GetDrawableByName(name);
            if (id == 0)
            {
                imageView.Visibility = ViewStates.Gone;
                return;
            }
            imageView.SetImageResource(id);
            imageView.Visibility = ViewStates.Visible;
        }

        /// <summary>Shows the value as a round badge: the text on a filled circle.</summary>
        public static void DrawAsBadge(TextView textView, AColor background, AColor textColor, string value)
        {
            var circle = new GradientDrawable();
            circle.SetShape(ShapeType.Oval);
            circle.SetColor(background);
            textView.Background = circle;
            textView.SetTextColor(textColor);
            textView.Gravity = GravityFlags.Center;
            textView.Text = value ?? "";
        }

        /// <summary>
        /// Loads the image of a local path, or of a url through the data cache (downloading it when it isn't
        /// cached), scaled to the height when one is given, and shows it in the image view on the main thread.
        /// Success or the error is told afterwards.
        /// </summary>
        public static void SetImageBitmapFromDataCache(this ImageView imageView, string pathOrUrl, int? height = null, Action success = null, Action<Exception> error = null)
        {
            Task.Run(async () =>
            {
                byte[] bytes;
                if (File.Exists(pathOrUrl))
                    bytes = File.ReadAllBytes(pathOrUrl);
                else
                    using (var result = await DataCache.Instance.GetOrDownload(pathOrUrl))
                        bytes = result.GetBytes();
                var bitmap = BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length)
                    ?? throw new InvalidDataException("Not an image: " + pathOrUrl);
                if (height.HasValue && height.Value > 0 && bitmap.Height != height.Value)
                    bitmap = Bitmap.CreateScaledBitmap(bitmap, Math.Max(1, bitmap.Width * height.Value / bitmap.Height), height.Value, true);
                return bitmap;
            }).ContinueWith(task => imageView.Post(() =>
            {
                if (task.IsFaulted)
                {
                    error?.Invoke(task.Exception.GetBaseException());
                    return;
                }
                imageView.SetImageBitmap(task.Result);
                success?.Invoke();
            }));
        }
    }
}
