/*
 * Android view for a time-of-day form entry showing a label and a detail line. Tapping opens a
 * 24-hour time picker set to the entry's time or midnight; choosing a time stores it as a
 * TimeSpan, and optional entries get a third button that clears the value. The detail line shows
 * the time in a fixed Danish culture, or the placeholder in the placeholder colour when no time is
 * set, and is redrawn whenever the entry changes. SetEntry must run before the first tap.
 */
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Common.Controls.Form.Entries;
using Common.Controls.Form;
using Common.Droid.Utilities;
using Xamarin.Forms.Platform.Android;
using System;
using static Android.App.TimePickerDialog;
using Common.Utilities;
using System.Globalization;

namespace Common.Droid.Controls.FormEntries
{
    public class TimeFormEntry_Android: LinearLayout, IFormViewEntry
    {
        TimeFormEntry Entry;

        TextView tvDetail;
        TextView tvLabel;

        public TimeFormEntry_Android(Android.Content.Context context) : base(context)
        {
            init();
        }

        public TimeFormEntry_Android(Android.Content.Context context, TimeFormEntry entry) : base(context)
        {
            init();
            SetEntry(entry);
        }

        public TimeFormEntry_Android(Android.Content.Context context, IAttributeSet attrs) : base(context, attrs)
        {
            init();
        }

        public TimeFormEntry_Android(Android.Content.Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            init();
        }

        void init()
        {
            Orientation = Orientation.Vertical;
            //Arrangement
            Inflate(Context, Resource.Layout.form_entry_time, this);

            tvDetail = FindViewById<TextView>(Resource.Id.tvDetail);
            tvLabel = FindViewById<TextView>(Resource.Id.tvLabel);

            Click += View_Clicked;
        }

        void View_Clicked(object sender, EventArgs e)
        {
            // A missing time opens the picker at 00:00.
            var timeSpan = Entry.Value ?? TimeSpan.Zero;
            var dlg = new TimePickerDialog(Context, DialogTimeSet, timeSpan.Hours, timeSpan.Minutes, true);
            // Only optional entries can be cleared back to no time.
            if (Entry.IsRequired == false)
                dlg.SetButton3(L.T("No time specified"), DialogNoDateSet);
            dlg.Show();
        }

        void DialogNoDateSet(object sender, EventArgs e)
        {
            Entry.Value = null;
        }

        void DialogTimeSet(object sender, TimePickerDialog.TimeSetEventArgs e)
        {
            // Seconds are always zero, since the picker offers hours and minutes only.
            Entry.Value = new TimeSpan(e.HourOfDay, e.Minute, 0);
            // Redrawn directly here as well as through the entry's change event.
            UpdateTime();
        }

        public void SetEntry(TimeFormEntry entry)
        {
            Entry = entry;

            // bind label
            tvLabel.Text = entry.Label;

            UpdateTime(); // set initial
            Entry.ValueChanged += Entry_ValueChanged; // listen for changes
        }

        void Entry_ValueChanged(object sender, TimeSpan? e)
        {
            UpdateTime();
        }

        void UpdateTime()
        {
            if (tvDetail != null)
            {
                if (Entry.Value != null)
                {
                    // Two-digit hours and minutes with a literal colon, so 9 hours 5 minutes shows
                    // as 09:05.
                    tvDetail.Text = Entry.Value.Value.ToString("hh\\:mm", new CultureInfo("da-DK"));
                    tvDetail.SetTextColor(CalbedexColors.GrayDim.ToAndroid());
                }
                else
                {
                    // With no time the placeholder text is shown instead, in the placeholder
                    // colour.
                    tvDetail.Text = Entry.PlaceHolderWithRequiredText;
                    tvDetail.SetTextColor(Common.Controls.Form.FormEntry.PlaceHolderColor.ToAndroid());
                }

                // Blank text, such as an empty placeholder, hides the detail line.
                tvDetail.Visibility = string.IsNullOrWhiteSpace(tvDetail.Text) ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        public void DisposeFormEntryView()
        {
            // Removes the model's reference back to this view.
            Entry.ValueChanged -= Entry_ValueChanged;
        }
    }
}
