/*
 * Android view that renders a FileStoreCell. The constructor inflates a layout into itself, caches
 * its child views and pushes every cell property into them through UpdateUI. UpdateUI can be
 * called again with another cell to reuse the view; it replaces the stored cell and the binding
 * context that the dropdown click passes on. The click subscription made at construction is
 * removed on dispose.
 */
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Common.Controls.Cells;
using Common.Droid.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Common.Droid.CustomRenderers.Cells
{
    class FileStoreCellViewGroup : FrameLayout
    {

        ImageView iconImageView;
        TextView titleTextView;
        TextView descriptionTextView;
        ImageView drawingImageView;
        TextView detailTextView;
        ImageView offlineStatusIconImageView;
        ImageView dropdownImageView;

        FileStoreCell fileStoreCell;
        /// <summary>
        /// Snapshot of the cell's binding context taken at the last UpdateUI; the more-button
        /// callback receives this value, not whatever the cell holds at click time.
        /// </summary>
        object BindingContext;


        public FileStoreCellViewGroup(Context context, FileStoreCell cell) : base(context)
        {
            InitializeUI(context, cell);
        }

        void InitializeUI(Context context, FileStoreCell cell)
        {
            fileStoreCell = cell;

            (context as Android.App.Activity)?.LayoutInflater.Inflate(Resource.Layout.file_store_cell, this, true);
            // These lookups rely on the inflate above, which only happens when the context is an
            // Activity.
            iconImageView = FindViewById<ImageView>(Resource.Id.fileStoreCellIcon);
            titleTextView = FindViewById<TextView>(Resource.Id.fileStoreCellText);
            descriptionTextView = FindViewById<TextView>(Resource.Id.fileStoreCellDescription);
            detailTextView = FindViewById<TextView>(Resource.Id.fileStoreCellDetail);
            drawingImageView = FindViewById<ImageView>(Resource.Id.fileStoreCellDrawing);
            offlineStatusIconImageView = FindViewById<ImageView>(Resource.Id.fileStoreCellOfflineStatusIcon);
            dropdownImageView = FindViewById<ImageView>(Resource.Id.fileStoreCellDropDownImage);

            // Runs only after every view field is assigned, because each Update method
            // dereferences those fields.
            UpdateUI(fileStoreCell);

            // Subscribed once here; UpdateUI does not subscribe again, so a reused view keeps a
            // single handler.
            dropdownImageView.Click += MoreButtonClicked;

        }

        /// <summary>
        /// Replaces the cell and binding context, then refreshes every child view; UpdateIcon runs
        /// before UpdateIconTintColor so the tint lands on the current drawable.
        /// </summary>
        internal void UpdateUI(FileStoreCell newCell)
        {
            fileStoreCell = newCell;
            BindingContext = newCell.BindingContext;

            UpdateIcon(newCell.Icon);
            UpdateIconTintColor(newCell.IconTintColor);
            UpdateText(newCell.Text);
            UpdateTextColor(newCell.TextColor);
            UpdateDescription(newCell.Description);
            UpdateDetail(newCell.Detail);
            UpdateDrawingVisibility(newCell.ShowDrawing);
            UpdateOfflineStatusIcon(newCell.OfflineStatusIcon);
            UpdateOfflineIsBusy(newCell.OfflineIsBusy);
            UpdateStatusIconVisibility(newCell.ShowStatusIcon);
            UpdateDropDownVisibility(newCell.ShowDropDown);
        }

        void MoreButtonClicked(object sender, EventArgs e)
        {
            fileStoreCell.InvokeMoreButtonClicked(BindingContext);
        }

        /// <summary>
        /// A null or empty source leaves whatever image was already shown, which on a reused view
        /// is the previous cell's icon.
        /// </summary>
        internal void UpdateIcon(string iconSource)
        {
            if (!string.IsNullOrEmpty(iconSource))
            {
                iconImageView.SetImageResource(Xamarin.Forms.Platform.Android.ResourceManager.GetDrawableByName(iconSource));
            }
        }

        /// <summary>
        /// Tints the drawable the icon view holds now, so it depends on UpdateIcon having run
        /// first.
        /// </summary>
        internal void UpdateIconTintColor(Color iconTintColor)
        {
            iconImageView.Drawable.SetTintColor(iconTintColor);
        }

        internal void UpdateText(string text)
        {
            titleTextView.Text = text;
        }

        internal void UpdateTextColor(Color textColor)
        {
            titleTextView.SetTextColor(textColor.ToAndroid());
        }

        /// <summary>
        /// An empty description uses Gone rather than Invisible, so the row collapses and takes no
        /// layout space.
        /// </summary>
        internal void UpdateDescription(string description)
        {
            if (!string.IsNullOrEmpty(description))
            {
                descriptionTextView.Text = description;
                descriptionTextView.Visibility = ViewStates.Visible;
            }
            else
            {
                descriptionTextView.Visibility = ViewStates.Gone;
            }
        }

        internal void UpdateDetail(string detail)
        {
            if (!string.IsNullOrEmpty(detail))
            {
                detailTextView.Text = detail;
                detailTextView.Visibility = ViewStates.Visible;
            }
            else
            {
                detailTextView.Visibility = ViewStates.Gone;
            }
        }

        internal void UpdateDrawingVisibility(bool showDrawing)
        {
            drawingImageView.Visibility = (showDrawing) ? ViewStates.Visible : ViewStates.Gone;
        }


        /// <summary>
        /// As with the main icon, an empty name keeps the previously set status image.
        /// </summary>
        internal void UpdateOfflineStatusIcon(string offlineStatusIcon)
        {
            if (!string.IsNullOrEmpty(offlineStatusIcon))
            {
                offlineStatusIconImageView.SetImageResource(Xamarin.Forms.Platform.Android.ResourceManager.GetDrawableByName(offlineStatusIcon));
            }
        }

        /// <summary>
        /// When busy, the status icon spins around its own centre (pivot 0.5, 0.5 of itself) one
        /// full turn every 2000 ms at constant speed, repeating indefinitely; when not busy, any
        /// running animation is cancelled.
        /// </summary>
        internal void UpdateOfflineIsBusy(bool offlineIsBusy)
        {
            if (offlineIsBusy)
            {

                Android.Views.Animations.RotateAnimation rotate = new Android.Views.Animations.RotateAnimation(
                    0, 360,
                    Android.Views.Animations.Dimension.RelativeToSelf, 0.5f,
                    Android.Views.Animations.Dimension.RelativeToSelf, 0.5f);
                rotate.StartOffset = 0;
                rotate.Duration = 2000;
                rotate.RepeatCount = Android.Views.Animations.Animation.Infinite;
                rotate.Interpolator = new Android.Views.Animations.LinearInterpolator();
                offlineStatusIconImageView.StartAnimation(rotate);
            }
            else
            {
                offlineStatusIconImageView.Animation?.Cancel();
            }
        }

        /// <summary>
        /// Visibility is set separately from the busy animation, so a hidden icon may still carry a
        /// started animation.
        /// </summary>
        internal void UpdateStatusIconVisibility(bool showStatusIcon)
        {
            offlineStatusIconImageView.Visibility = (showStatusIcon) ? ViewStates.Visible : ViewStates.Gone;
        }

        internal void UpdateDropDownVisibility(bool showDropDown)
        {
            dropdownImageView.Visibility = (showDropDown) ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Unhooks the dropdown click handler that the constructor attached.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                dropdownImageView.Click -= MoreButtonClicked;
            }

            base.Dispose(disposing);
        }
    }
}
