/*
 * Shows a daily log date field as a tappable Android row with a label and a date line. The
 * constructor inflates the layout and finds both text views before SetEntry binds the model,
 * because SetEntry writes to tvLabel at once. A tap asks the model to open its date picker, and
 * the picked date is written back to the model, whose ValueChanged event then redraws the text.
 * DisposeFormEntryView undoes the two event hookups made in SetEntry.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Common.Controls;
using Common.Controls.Form;
using Common.Droid.Controls.FormEntries;
using Common.Droid.Helpers;
using Common.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using AAlertDialog = Android.App.AlertDialog;
using DateTimeOffset = System.DateTimeOffset;
using Field.Controls.Form;
using Common.Droid;

namespace Field.Droid.Controls.FormEntries
{
    public class DailyLogDateFormEntry_Android : LinearLayout, IFormViewEntry
    {
        private DailyLogDateFormEntry? Entry;

        private TextView? tvDetail;
        private TextView? tvLabel;

        public DailyLogDateFormEntry_Android(Context context, DailyLogDateFormEntry entry) : base(context)
        {
            Init();
            SetEntry(entry);
        }

        private void Init()
        {
            Orientation = Orientation.Vertical;
            Inflate(Context, Common.Droid.Resource.Layout.form_entry_date, this);
            tvDetail = FindViewById<TextView>(Common.Droid.Resource.Id.tvDetail);
            tvLabel = FindViewById<TextView>(Common.Droid.Resource.Id.tvLabel);
        }

        private void View_Clicked(object? sender, System.EventArgs e)
        {
            ShowDateDialog();
        }

        private void ShowDateDialog()
        {
            // Seeds the picker with the stored date, or with the current local time when no date
            // is set yet.
            DateTime date = Entry.Value != null ? (DateTime)Entry.Value : DateTime.Now;
            Entry.ShowDateTimePickerClicked(date, DateSelected);
        }

        private void DateSelected(DateTime date)
        {
            Entry.Value = date;
        }

        public void SetEntry(DailyLogDateFormEntry entry)
        {
            Entry = entry;
            tvLabel!.Text = entry.Label;
            UpdateDate();
            Entry.ValueChanged += Entry_ValueChanged;

            // Read-only entries lose their background drawable and never get the click handler, so
            // tapping them does nothing.
            if (entry.IsReadOnly)
            {
                SetBackgroundResource(0);
                this.Invalidate();

                Clickable = false;
            }
            else
            {
                Click += View_Clicked;
            }
        }

        private void Entry_ValueChanged(object sender, DateTime? e)
        {
            UpdateDate();
        }

        private void UpdateDate()
        {
            if (this.tvDetail is not null)
            {
                // A set date is shown without its time in dim gray, and an empty one shows the
                // placeholder text in the shared placeholder color.
                if (Entry.Value is not null)
                {
                    this.tvDetail.Text = Entry.Value.FormatDate(includeTime: false);
                    this.tvDetail.SetTextColor(CalbedexColors.GrayDim.ToAndroid());
                }
                else
                {
                    this.tvDetail.Text = Entry.PlaceHolderWithRequiredText;
                    this.tvDetail.SetTextColor(FormEntry.PlaceHolderColor.ToAndroid());
                }

                // The line is collapsed when the chosen text is blank, for example an empty value
                // with no placeholder text.
                this.tvDetail!.Visibility = string.IsNullOrWhiteSpace(this.tvDetail!.Text) ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        public void DisposeFormEntryView()
        {
            Entry.ValueChanged -= Entry_ValueChanged;
            Click -= View_Clicked;
        }
    }
}
