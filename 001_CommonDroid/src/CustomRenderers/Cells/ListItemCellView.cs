/*
 * Android view for a ListItemCell. It inflates its layout into itself, caches the child views and
 * refreshes the icon, label, details, accessory and more button from the current cell. UpdateUI
 * swaps in a new cell for recycled use; every Update method reads listItemCell, so it must be set
 * first. Disabled cells are drawn in a light gray and lose their more button.
 */
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Common.Controls;
using Common.Droid.Utilities;
using Common.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Common.Droid.CustomRenderers.Cells
{
    public class ListItemCellView : LinearLayout
    {
        ListItemCell listItemCell;
        TextView titleTextView;
        TextView verticalDetailView;
        TextView horizontalDetailView;
        ImageView iconImageView;
        ImageView moreImageView;
        ImageView accessoryView;
        /// <summary>
        /// Ensures the 1.15 enlargement is applied at most once per view instance; it is never
        /// reset, so an enlarged view stays enlarged for any later cell it shows.
        /// </summary>
        bool imageScaled;

        public ListItemCellView(Context context, ListItemCell cell) : base(context)
        {
            ((Android.App.Activity)context).LayoutInflater.Inflate(Resource.Layout.list_item_cell, this, true);

            // The direct cast to Activity in the constructor throws for any other context, so an
            // Activity context is required.
            iconImageView = FindViewById<ImageView>(Resource.Id.iconImageView);
            titleTextView = FindViewById<TextView>(Resource.Id.titleView);
            verticalDetailView = FindViewById<TextView>(Resource.Id.verticalDetailView);
            horizontalDetailView = FindViewById<TextView>(Resource.Id.horizontalDetailView);
            moreImageView = FindViewById<ImageView>(Resource.Id.moreImageView);
            accessoryView = FindViewById<ImageView>(Resource.Id.accessoryView);

            // Attached once per view instance and removed in Dispose.
            moreImageView.Click += MoreImageView_Click;

            UpdateUI(cell);
        }

        internal void UpdateUI(ListItemCell cell)
        {
            listItemCell = cell;

            UpdateIcon();
            UpdateLabel();
            UpdateHorizontalDetail();
            UpdateVerticalDetail();
            UpdateAccessory();
            UpdateMoreButton();
        }

        public void UpdateIcon()
        {
            // A null, empty or whitespace-only icon hides the image view entirely.
            if (string.IsNullOrWhiteSpace(listItemCell.Icon))
            {
                iconImageView.Visibility = ViewStates.Gone;
            }
            else
            {
                iconImageView.Visibility = ViewStates.Visible;

                // scale the image up if needed
                if (listItemCell.IsLargeIcon && !imageScaled)
                {
                    imageScaled = true;

                    var scale = 1.15;

                    // Example: a width of 48 px becomes (int)(48 × 1.15) = (int)55.2 = 55; the
                    // cast truncates.
                    iconImageView.LayoutParameters.Width = (int)(iconImageView.LayoutParameters.Width * scale);
                    iconImageView.LayoutParameters.Height = (int)(iconImageView.LayoutParameters.Height * scale);
                }

                // A value containing a slash is loaded as a file path; anything else is looked up
                // as a drawable resource name.
                if (listItemCell.Icon.Contains("/"))
                {
                    iconImageView.SetImageDrawable(Drawable.CreateFromPath(listItemCell.Icon));
                }
                else
                {
                    iconImageView.SetImageResource(Xamarin.Forms.Platform.Android.ResourceManager.GetDrawableByName(listItemCell.Icon));
                }

                // Clears any color filter on the drawable before a tint is applied.
                iconImageView.Drawable?.ClearColorFilter();

                if (!listItemCell.IsEnabled)
                {
                    iconImageView.Drawable?.SetTintColor(CalbedexColors.GrayLighter);
                }
                else
                {
                    //apply an icon tint if set
                    if (listItemCell.IconTint != Color.Default)
                    {
                        iconImageView.Drawable?.SetTintColor(listItemCell.IconTint);
                    }
                }
            }
        }

        public void UpdateLabel()
        {
            titleTextView.SetTextColor(listItemCell.IsEnabled ? CalbedexColors.Black.ToAndroid() : CalbedexColors.GrayLighter.ToAndroid());
            titleTextView.SetText(listItemCell.Label, TextView.BufferType.Normal);
            titleTextView.ApplyFontAttribute(listItemCell.FontAttribute);
        }

        public void UpdateHorizontalDetail()
        {
            if (string.IsNullOrWhiteSpace(listItemCell.HorizontalDetail))
            {
                horizontalDetailView.Visibility = ViewStates.Gone;
            }
            else
            {
                horizontalDetailView.SetText(listItemCell.HorizontalDetail, TextView.BufferType.Normal);
                horizontalDetailView.Visibility = ViewStates.Visible;
                // Enabled rows use the theme's secondary text colour, resolved from this view's
                // context; disabled rows use light gray.
                horizontalDetailView.SetTextColor(listItemCell.IsEnabled ?
                                                      Utils.GetAttributeColor(base.Context, global::Android.Resource.Attribute.TextColorSecondary) :
                                                      CalbedexColors.GrayLighter.ToAndroid());
            }
        }

        public void UpdateVerticalDetail()
        {
            if (string.IsNullOrWhiteSpace(listItemCell.VerticalDetail))
            {
                verticalDetailView.Visibility = ViewStates.Gone;
            }
            else
            {
                verticalDetailView.SetText(listItemCell.VerticalDetail, TextView.BufferType.Normal);
                verticalDetailView.Visibility = ViewStates.Visible;
                // Same colouring rule as the horizontal detail.
                verticalDetailView.SetTextColor(listItemCell.IsEnabled ?
                                                    Utils.GetAttributeColor(base.Context, global::Android.Resource.Attribute.TextColorSecondary) :
                                                    CalbedexColors.GrayLighter.ToAndroid());
            }
        }

        public void UpdateAccessory()
        {
            accessoryView.SetAccessoryImage(listItemCell.Accessory);
        }

        public void UpdateMoreButton()
        {
            // Shown only when the cell asks for it and is enabled; otherwise it is Gone, so it
            // takes no space.
            moreImageView.Visibility = listItemCell.ShowMoreButton && listItemCell.IsEnabled ? ViewStates.Visible : ViewStates.Gone;
        }

        void MoreImageView_Click(object sender, EventArgs e)
        {
            // No argument is passed, so the handler gets no binding context from this view.
            listItemCell.InvokeMoreButtonClicked();
        }

        /// <summary>
        /// Unhooks the click handler attached in the constructor.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                moreImageView.Click -= MoreImageView_Click;
            }

            base.Dispose(disposing);
        }
    }
}
