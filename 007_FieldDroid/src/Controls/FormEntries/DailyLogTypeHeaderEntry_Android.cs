/*
 * Renders a collapsible section header for a form, with a title, an optional formatted summary
 * line, an arrow for the expanded or collapsed state and an optional delete icon. Init inflates
 * the layout and looks up the child views. SetEntry then binds the model, picks the arrow and the
 * delete visibility once, and subscribes to ValueChanged so UpdateLabel refreshes the title and
 * summary. Taps on the view and on the delete area are passed to the entry's callbacks, and
 * DisposeFormEntryView detaches from the model's events.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Common.Controls.Form;
using Common.Droid.Utilities;
using Common.Utilities;
using Field.Controls.Form;
using Xamarin.Forms.Platform.Android;
using Fonts = Common.ApplicationResources.Fonts;

namespace Field.Droid.Controls.FormEntries
{
    public class DailyLogTypeHeaderEntry_Android : LinearLayout, IFormViewEntry
    {
        /// <summary>
        /// Bound model, which is null until SetEntry runs; the click and value handlers read it
        /// without a null check.
        /// </summary>
        DailyLogTypeHeaderEntry Entry;
        TextView TitleLabel;
        TextView DynamicInstanceSummary;
        ImageView DeleteImage;
        LinearLayout HeadingContainer;
        LinearLayout DynamicInstanceSummaryContainer;
        RelativeLayout DeleteIconContainer;
        ImageView StatusImage;

        /// <summary>
        /// The framework-style constructors only build the child views, and only the constructor
        /// that takes a header entry binds a model.
        /// </summary>
        protected DailyLogTypeHeaderEntry_Android(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Init();
        }

        public DailyLogTypeHeaderEntry_Android(Context context) : base(context)
        {
            Init();
        }

        public DailyLogTypeHeaderEntry_Android(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init();
        }

        public DailyLogTypeHeaderEntry_Android(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init();
        }

        public DailyLogTypeHeaderEntry_Android(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Init();
        }

        public DailyLogTypeHeaderEntry_Android(Context context, DailyLogTypeHeaderEntry headingEntry) : base(context)
        {
            Init();
            // SetEntry writes to the child views that Init looks up, so it has to run after Init.
            SetEntry(headingEntry);
        }

        void Init()
        {
            Orientation = Orientation.Vertical;
            // Inflating with this view as the root attaches the layout's views as its children, so
            // the FindViewById calls below search inside them.
            Inflate(Context, Resource.Layout.daily_log_form_entry_heading, this);
            HeadingContainer = FindViewById<LinearLayout>(Resource.Id.headingContainer);
            TitleLabel = FindViewById<TextView>(Resource.Id.tvTitle);
            DeleteImage = FindViewById<ImageView>(Resource.Id.deleteIcon);
            StatusImage = FindViewById<ImageView>(Resource.Id.expandArrow);
            DynamicInstanceSummary = FindViewById<TextView>(Resource.Id.dynamicInstanceSummaryLabel);
            DynamicInstanceSummaryContainer = FindViewById<LinearLayout>(Resource.Id.dynamicInstanceSummaryLabelContainer);
            DeleteIconContainer = FindViewById<RelativeLayout>(Resource.Id.deleteIconContainer);
            // Leaving these containers non-clickable lets taps on them reach this view's own Click
            // handler.
            HeadingContainer.Clickable = false;
            TitleLabel.Clickable = false;
            Click += OnHeaderClicked;
        }

        void SetEntry(DailyLogTypeHeaderEntry headingEntry)
        {
            Entry = headingEntry;
            // The delete tap target is wired only when the entry asks for a delete button.
            if (Entry.ShowDeletebutton)
            {
                DeleteIconContainer.Clickable = true;
                DeleteIconContainer.Click += OnClickDeleteClicked;
            }

            SetBackgroundColor(CalbedexColors.White.ToAndroid());
            // The arrow is chosen once, when the entry is bound: IsExpanded true shows the down
            // arrow and false shows the right arrow. ValueChanged does not update it.
            var image = Entry.IsExpanded ? "Tree_ArrowDown.png" : "Tree_ArrowRight.png";
            StatusImage.SetImageResource(Xamarin.Forms.Platform.Android.ResourceManager.GetDrawableByName(image));
            StatusImage.Visibility = ViewStates.Visible;
            // The tint goes on the drawable that was just loaded, so it has to follow
            // SetImageResource.
            StatusImage.Drawable.SetTintColor(CalbedexColors.Gray);

            DeleteImage.SetImageResource(Resource.Drawable.Trash);
            DeleteImage.Visibility = Entry.ShowDeletebutton ? ViewStates.Visible : ViewStates.Gone;
            UpdateLabel();

            var itemLayoutParams = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
            // Adds 12 dp of vertical spacing above and below the heading, converted to pixels for
            // the current screen density.
            itemLayoutParams.SetMargins(0, Utils.PixelsFromDp(12), 0, Utils.PixelsFromDp(12));
            // The title uses the Forms Medium named size for a Label, so it matches Forms labels
            // on this device.
            TitleLabel.TextSize = (float)Xamarin.Forms.Device.GetNamedSize(Xamarin.Forms.NamedSize.Medium, typeof(Xamarin.Forms.Label));
            HeadingContainer.LayoutParameters = itemLayoutParams;

            Entry.ValueChanged += Entry_ValueChanged;
        }

        private void Entry_ValueChanged(object sender, Xamarin.Forms.FormattedString e)
        {
            UpdateLabel();
        }

        private void UpdateLabel()
        {
            TitleLabel.Text = Entry.HeaderDisplayValue;
            DynamicInstanceSummary.TextFormatted = Entry.Value.ToAttributed(Xamarin.Forms.Font.Default, Xamarin.Forms.Color.Default, DynamicInstanceSummary);
            // This is true only when the formatted summary has length 0. A null TextFormatted
            // makes the comparison false.
            var hasInstanceSummaryValue = DynamicInstanceSummary.TextFormatted?.Length() == 0;
            // The summary row shows only when the header is collapsed and the summary has text.
            // For example, a collapsed header with a non-empty summary shows the row, while an
            // expanded header hides it whatever the text.
            DynamicInstanceSummaryContainer.Visibility = !Entry.IsExpanded && !hasInstanceSummaryValue?ViewStates.Visible:ViewStates.Gone;
        }

        void OnClickDeleteClicked(object sender, EventArgs e)
        {
            // The flag is checked again when the tap happens, not only when the handler was
            // attached.
            if (Entry.ShowDeletebutton)
            {
                Entry.DeleteClicked?.Invoke();
            }
        }

        void OnHeaderClicked(object sender, EventArgs e)
        {
            Entry.HeaderClicked?.Invoke();
        }

        /// <summary>
        /// Unsubscribes from the model's ValueChanged so later value changes no longer call
        /// UpdateLabel on this view.
        /// </summary>
        public void DisposeFormEntryView()
        {
            TitleLabel.Click -= OnHeaderClicked;
            DeleteImage.Click -= OnClickDeleteClicked;
            Entry.ValueChanged -= Entry_ValueChanged;
        }
    }
}
