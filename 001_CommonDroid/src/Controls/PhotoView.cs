/*
 * Shows one photo of a photo form entry as a thumbnail with an optional overlay icon, a caption
 * and a more button. Taps, long presses and more-button taps are routed back to the entry along
 * with the photo. The thumbnail loads asynchronously. On success the view is resized to keep the
 * image's aspect ratio at the fixed entry height; on failure only the overlay and caption are
 * updated. DisposeImages releases the drawables when the owner is done with the view.
 */
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Widget;
using Common.Controls.Form.Entries;
using Common.Droid.Utilities;
using Common.Models;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Common.Utilities;
using Size = System.Drawing.Size;
using Android.Views;
using RelativeLayout = Android.Widget.RelativeLayout;
using View = Android.Views.View;

namespace Common.Droid.Controls
{
    public class PhotoView : RelativeLayout
    {
        readonly PhotoFormEntry Entry;

        readonly DocumentFile Photo;

        ImageView PhotoImageView;

        ImageView LockImageView;

        ImageView MoreImageView;

        TextView CaptionTextView;

        RelativeLayout MainContainer;

        /// <summary>
        /// Each click handler asks it first and does nothing when CanClick returns false.
        /// </summary>
        ItemClickManager ClickManager = new ItemClickManager();

        public PhotoView(Context context, PhotoFormEntry entry, DocumentFile photo) : base(context)
        {
            this.Entry = entry;
            this.Photo = photo;

            Init();
        }

        void Init()
        {
            Inflate(Context, Resource.Layout.form_entry_photoview, this);

            PhotoImageView = FindViewById<ImageView>(Resource.Id.photoImageView);
            LockImageView = FindViewById<ImageView>(Resource.Id.lockImageView);
            MoreImageView = FindViewById<ImageView>(Resource.Id.moreImageView);
            CaptionTextView = FindViewById<TextView>(Resource.Id.captionTextView);
            MainContainer = FindViewById<RelativeLayout>(Resource.Id.mainPhotoView);

            MainContainer.Click += Clicked;
            MainContainer.LongClick += Long_Clicked;
            MoreImageView.Click += More_Button_Clicked;

            // A null name leaves the overlay image view unchanged.
            string overlayImage = Photo.GetOverlayImage();

            if (overlayImage != null)
            {
                LockImageView.SetImageResource(ResourceManager.GetDrawableByName(overlayImage));
            }

            // Grey placeholder while the thumbnail loads; success clears it, failure keeps it.
            PhotoImageView.SetBackgroundColor(CalbedexColors.GrayLighter.ToAndroid());
            int pixelHeight = (int)Resources.GetDimension(Resource.Dimension.form_photo_entry_height);
            // Both load callbacks are posted to the main thread before they touch any view.
            ImageViewUtilities.SetImageBitmapFromDataCache(PhotoImageView, Photo.ThumbnailPath, pixelHeight, () => Device.BeginInvokeOnMainThread(SetImage_Completed), (error) => Device.BeginInvokeOnMainThread(SetImage_Failed));
        }

        void Clicked(object sender, EventArgs e)
        {
            if (!ClickManager.CanClick())
            {
                return;
            }

            Entry.PhotoClicked?.Invoke(Photo);
        }

        async void Long_Clicked(object sender, View.LongClickEventArgs e)
        {
            if (!ClickManager.CanClick())
            {
                return;
            }

            await Entry.Image_LongPressed(Photo);
        }

        async void More_Button_Clicked(object sender, EventArgs e)
        {
            if (!ClickManager.CanClick())
            {
                return;
            }

            await Entry.More_Tapped(Photo);
        }

        void SetImage_Completed()
        {
            PhotoImageView.SetBackgroundColor(Android.Graphics.Color.Transparent);
            // Overlay and caption visibility are applied only after the load finishes, whether it
            // succeeded or failed.
            UpdateUI();
            ScaleImage(PhotoImageView);
        }

        void ScaleImage(ImageView view)
        {
            Drawable drawing = view.Drawable;

            var bitmap = ((BitmapDrawable)drawing).Bitmap;
            if (bitmap != null)
            {
                // Get current dimensions AND the desired bounding box
                var width = bitmap.Width;
                var height = bitmap.Height;

                int heightPixelSize = (int)this.Resources.GetDimension(Resource.Dimension.form_photo_entry_height);
                var newSize = GetScaledSize(width, height, heightPixelSize);

                // set the image and image view dimensions to match
                this.MainContainer.LayoutParameters.Width = newSize.Width;
                this.MainContainer.LayoutParameters.Height = newSize.Height;

                view.LayoutParameters.Height = newSize.Height;
                view.LayoutParameters.Width = newSize.Width;

            }
        }

        /// <summary>
        /// Height is always fixed at maxSideLength and width follows the aspect ratio, truncated. A
        /// 4000x3000 source with 200 gives aspect 1.333 and 266x200, and a 3000x4000 portrait gives
        /// 150x200.
        /// </summary>
        public static Size GetScaledSize(int srcWidth, int srcHeight, int maxSideLength)
        {
            // determine the constrained dimension based on aspect ratio
            float aspectRatio = (float)srcWidth / (float)srcHeight;

            int heightSide = maxSideLength;

            int widthValue = (int)(heightSide * aspectRatio);

            return new Size(widthValue, heightSide);
        }

        void SetImage_Failed()
        {
            UpdateUI();
        }

        void UpdateUI()
        {
            // The overlay shows only when the photo asks for it, and the caption is hidden when it
            // is null, empty or whitespace.
            LockImageView.Visibility = Photo.ShowOverlayImage ? ViewStates.Visible : ViewStates.Gone;
            CaptionTextView.Visibility = string.IsNullOrWhiteSpace(Photo.Caption) ? ViewStates.Gone : ViewStates.Visible;
            CaptionTextView.Text = Photo.Caption;

        }

        public void DisposeImages()
        {
            // Each drawable is taken before the view is cleared and then disposed, so the view no
            // longer refers to a disposed drawable.
            var drawable = PhotoImageView.Drawable;
            PhotoImageView.SetImageBitmap(null);
            drawable?.Dispose();

            var lockImageViewDrawable = LockImageView.Drawable;
            LockImageView.SetImageBitmap(null);
            lockImageViewDrawable?.Dispose();
        }
    }
}
