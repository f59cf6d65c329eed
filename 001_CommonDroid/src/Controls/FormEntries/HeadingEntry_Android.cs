/*
 * Draws a form heading row for a HeadingEntry: the entry's Value as the title, which is hidden
 * when blank, plus an optional tinted status icon, an approval caption and an info or trash image.
 * Clicks on the container, the title and the image all go to one handler, which invokes
 * ButtonClick only when the info button is visible or the entry is a submitted daily log. A
 * ValueChanged subscription keeps the title current, and DisposeFormEntryView removes every
 * handler. Constructors other than the one taking a HeadingEntry only run Init, so they bind no
 * entry and attach no handlers.
 */
using System;

using Android.Content;
using Android.Views;
using Android.Util;
using Android.Widget;

using Common.Controls.Form;
using Xamarin.Forms.Platform.Android;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.Droid.Controls.FormEntries
{
    public class HeadingEntry_Android : LinearLayout, IFormViewEntry
    {
        HeadingEntry Entry;
        TextView TitleLabel;
        TextView ApprovalLabel;
        ImageView InfoImage;
        LinearLayout HeadingContainer;
        LinearLayout ApprovalLabelContainer;
        private ImageView StatusImage;

        protected HeadingEntry_Android (IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
        {
            Init();
        }

        public HeadingEntry_Android(Context context) : base(context)
        {
            Init();
        }

        public HeadingEntry_Android(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init();
        }

        public HeadingEntry_Android(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init();
        }

        public HeadingEntry_Android(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Init();
        }

        public HeadingEntry_Android(Context context, HeadingEntry headingEntry) : base(context)
        {
            Init();
            SetEntry(headingEntry);
        }

        /// <summary>
        /// All three views are marked clickable so each can receive the clicks that SetEntry routes
        /// to OnClick.
        /// </summary>
        void Init()
        {
            Orientation = Orientation.Vertical;
            Inflate(Context, Resource.Layout.form_entry_heading, this);

            HeadingContainer = FindViewById<LinearLayout>(Resource.Id.headingContainer);
            ApprovalLabelContainer = FindViewById<LinearLayout>(Resource.Id.approvalLabelContainer);
            TitleLabel = FindViewById<TextView>(Resource.Id.tvTitle);
            ApprovalLabel = FindViewById<TextView>(Resource.Id.approvalLabel);
            InfoImage = FindViewById<ImageView>(Resource.Id.ivInfo);
            StatusImage = FindViewById<ImageView>(Resource.Id.ivStatus);

            InfoImage.Clickable = true;
            TitleLabel.Clickable = true;
            HeadingContainer.Clickable = true;
        }

        void SetEntry(HeadingEntry headingEntry)
        {
            // Assigned first because every step below reads Entry.
            Entry = headingEntry;
            HeadingContainer.Click += OnClick;
            TitleLabel.Click += OnClick;
            InfoImage.Click += OnClick;

            // Color.Default counts as unset and falls back to GrayLightest.
            SetBackgroundColor(Entry.BackgroundColor != Color.Default ? Entry.BackgroundColor.ToAndroid() : CalbedexColors.GrayLightest.ToAndroid());

            // With a blank icon name the status image is left as the layout defines it.
            if (!string.IsNullOrWhiteSpace(Entry.StatusIcon))
            {
                StatusImage.SetImageResource(ResourceManager.GetDrawableByName(Entry.StatusIcon));
                StatusImage.Visibility = ViewStates.Visible;

                // The tint is applied only when a non-default color is given.
                if (Entry.StatusIconTintColor != Color.Default)
                {
                    Utilities.ImageViewUtilities.SetTintColor(StatusImage.Drawable, Entry.StatusIconTintColor);
                }
            }

            ApprovalLabel.Text = L.T("Approval");
            ApprovalLabel.TextSize = (float)Device.GetNamedSize(NamedSize.Caption, typeof(Label));
            ApprovalLabelContainer.Visibility = (Entry.ShowApprovalLabel) ? ViewStates.Visible : ViewStates.Gone;

            // Dynamic instance headers show a trash drawable and others an info drawable; both use
            // the same click handler.
            InfoImage.SetImageResource(Entry.IsDynamicInstanceHeader ? Resource.Drawable.Trash : Resource.Drawable.Info);
            InfoImage.Visibility = Entry.IsInfoButtonVisible ? ViewStates.Visible : ViewStates.Gone;

            UpdateLabel();

            // set layout params and padding
            var headingContainerLayoutParams = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);

            // The top margin in dp is 20 for dynamic instance headers, else 5 for sub-headings,
            // else Entry.TopPadding. A header that is both uses 20, because that check comes
            // first.
            var topPadding = Entry.TopPadding;
            if (headingEntry.IsDynamicInstanceHeader)
            {
                topPadding = 20;
            }
            else if (headingEntry.IsSubHeading)
            {
                topPadding = 5;
            }

            headingContainerLayoutParams.SetMargins(0, Utilities.Utils.PixelsFromDp(topPadding), 0, (int)Utilities.Utils.PixelsFromDp(Entry.BottomPadding));

            // Sub-headings use the Small named size and GrayDim text; other headings use
            // Entry.TextSize and keep the layout's text color.
            TitleLabel.TextSize = (float)Device.GetNamedSize(headingEntry.IsSubHeading ? NamedSize.Small : Entry.TextSize, typeof(Label));
            if (headingEntry.IsSubHeading)
            {
                TitleLabel.SetTextColor(CalbedexColors.GrayDim.ToAndroid());
            }
            HeadingContainer.LayoutParameters = headingContainerLayoutParams;

            Entry.ValueChanged += Entry_ValueChanged;
        }

        void Entry_ValueChanged(object sender, string e)
        {
            UpdateLabel();
        }

        void UpdateLabel()
        {
            TitleLabel.Text = Entry.Value;
            TitleLabel.Visibility = !string.IsNullOrWhiteSpace(Entry.Value) ? ViewStates.Visible : ViewStates.Gone;
        }


        /// <summary>
        /// All three click sources share this check, so taps do nothing unless the info button is
        /// visible or IsSubmittedDailyLog is set. ButtonClick must be set whenever the check
        /// passes, because Invoke on a null delegate throws.
        /// </summary>
        void OnClick(object sender, EventArgs e)
        {
            if (Entry.IsInfoButtonVisible || Entry.IsSubmittedDailyLog)
            {
                Entry.ButtonClick.Invoke();
            }
        }

        /// <summary>
        /// Undoes exactly what SetEntry attached, so it relies on Entry having been set by the
        /// entry constructor.
        /// </summary>
        public void DisposeFormEntryView()
        {
            HeadingContainer.Click -= OnClick;
            TitleLabel.Click -= OnClick;
            InfoImage.Click -= OnClick;

            Entry.ValueChanged -= Entry_ValueChanged;
        }
    }
}
