/*
 * Shows a DateFormEntry as a label with a detail line and lets the user pick a date, and
 * optionally a time, through the platform dialogs. A tap opens the date picker, seeded with the
 * current value or now and bounded by the entry's minimum and maximum; its neutral button clears
 * the value. Picking a date writes Entry.Value at once. When ShowTime is set, the time picker
 * opens next and rewrites the same day with the chosen hour and minute. The detail text refreshes
 * through the entry's ValueChanged event, which SetEntry subscribes to and DisposeFormEntryView
 * removes.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Common.Controls.Form;
using Common.Utilities;
using System;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;

namespace Common.Droid.Controls.FormEntries
{
    public class DateFormEntry_Android : LinearLayout, IFormViewEntry
    {
        private DateFormEntry Entry;

        private TextView tvDetail, tvLabel;

        public DateFormEntry_Android(Context context) : base(context)
        {
            init();
        }

        public DateFormEntry_Android(Context context, DateFormEntry entry) : base(context)
        {
            init();
            SetEntry(entry);
        }

        public DateFormEntry_Android(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            init();
        }

        public DateFormEntry_Android(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            init();
        }

        private void init()
        {
            Orientation = Orientation.Vertical;
            Inflate(Context, Resource.Layout.form_entry_date, this);
            tvDetail = FindViewById<TextView>(Resource.Id.tvDetail);
            tvLabel = FindViewById<TextView>(Resource.Id.tvLabel);
            this.Click += View_Clicked;
        }

        private void View_Clicked(object sender, EventArgs e)
        {
            ShowDateDialog();
        }

        private void ShowDateDialog()
        {
            var date = Entry.Value ?? DateTime.Now;
            // Android's date picker counts months from zero, so a DateTime month of 3 is passed as
            // 2.
            DatePickerDialog dialog = new DatePickerDialog(Context, DialogDateSet, date.Year, date.Month - 1, date.Day);
            // The picker limits are Unix-epoch milliseconds. When the entry sets no limits, the
            // DateUtilities defaults apply.
            dialog.DatePicker.MinDate = new DateTimeOffset(Entry.MinimumDate ?? DateUtilities.MinimumDateTimeDefault).ToUnixTimeMilliseconds();
            dialog.DatePicker.MaxDate = new DateTimeOffset(Entry.MaximumDate ?? DateUtilities.MaximumDateTimeDefault).ToUnixTimeMilliseconds();
            dialog.SetButton3(L.T("No date"), DialogClearDate);

            dialog.Show();
        }

        private void ShowTimeDialog()
        {
            var date = Entry.Value ?? DateTime.Now;
            // The final true selects 24-hour display.
            TimePickerDialog dialog = new TimePickerDialog(Context, DialogTimeSet, date.Hour, date.Minute, true);
            dialog.Show();
        }

        private void DialogClearDate(object sender, EventArgs e)
        {
            Entry.Value = null;
        }

        private void DialogDateSet(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            // Without ShowTime, the value is stored at midnight of the chosen day.
            if (Entry.ShowTime)
            {
                // The chosen day keeps the hour and minute of the previous value, or of the
                // current clock if there was none, so cancelling the time dialog still leaves a
                // complete value. For example, a previous 14:30 stays 14:30 on the new day.
                // Seconds are always reset to zero.
                Entry.Value = new DateTime(e.Date.Year, e.Date.Month, e.Date.Day, Entry.Value?.Hour ?? DateTime.Now.Hour, Entry.Value?.Minute ?? DateTime.Now.Minute, 0);
                ShowTimeDialog();
            }
            else
                Entry.Value = new DateTime(e.Date.Year, e.Date.Month, e.Date.Day, 0, 0, 0);
        }

        private void DialogTimeSet(object sender, TimePickerDialog.TimeSetEventArgs e)
        {
            // Only the time dialog calls this, and DialogDateSet opens that dialog after assigning
            // a non-null Value, so the Value.Value read relies on that order.
            DateTime date = Entry.Value.Value;
            DateTime newDate = new DateTime(date.Year, date.Month, date.Day, e.HourOfDay, e.Minute, 0);
            Entry.Value = newDate;
        }

        public void SetEntry(DateFormEntry entry)
        {
            Entry = entry;
            tvLabel.Text = entry.Label;
            UpdateDate();
            Entry.ValueChanged += Entry_ValueChanged;
        }

        private void Entry_ValueChanged(object sender, DateTime? e)
        {
            UpdateDate();
        }

        private void UpdateDate()
        {
            // Skips the update when the detail view was not found in the layout.
            if (tvDetail != null)
            {
                // A set value is formatted in dim gray. An empty one shows the placeholder in the
                // shared placeholder colour, and the line collapses when that text is blank.
                if (Entry.Value != null)
                {
                    tvDetail.Text = DateUtilities.FormatDate(Entry.Value, Entry.ShowTime);
                    tvDetail.SetTextColor(CalbedexColors.GrayDim.ToAndroid());
                }
                else
                {
                    tvDetail.Text = Entry.PlaceHolderWithRequiredText;
                    tvDetail.SetTextColor(FormEntry.PlaceHolderColor.ToAndroid());
                }
                tvDetail.Visibility = string.IsNullOrWhiteSpace(tvDetail.Text) ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        public void DisposeFormEntryView()
        {
            Entry.ValueChanged -= Entry_ValueChanged;
        }
    }
}
