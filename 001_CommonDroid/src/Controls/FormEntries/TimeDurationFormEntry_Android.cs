/*
 * Android view for a duration form entry: a label plus a detail line showing the entry's display
 * text. Tapping the view opens a dialog with an hour picker and a minute picker filled from the
 * entry, and OK writes both back into the entry, with minutes stored as picker steps times the
 * minute interval. Changes to the entry redraw the detail line. SetEntry must run before the first
 * tap.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using AndroidX.Core.View;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.App;
using Common.Controls;
using Common.Controls.Form.Entries;
using Common.Controls.Form;
using Common.Droid.Utilities;
using ExifLib;
using Xamarin.Forms.Platform.Android;
using AndroidX.CardView.Widget;
using static Android.Provider.MediaStore;
using Common.Utilities;

namespace Common.Droid.Controls.FormEntries
{
    public class TimeDurationFormEntry_Android: LinearLayout, IFormViewEntry
    {
        TimeDurationFormEntry Entry;

        TextView tvDetail;
        TextView tvLabel;

        public TimeDurationFormEntry_Android(Android.Content.Context context) : base(context)
        {
            init();
        }

        public TimeDurationFormEntry_Android(Android.Content.Context context, TimeDurationFormEntry entry) : base(context)
        {
            init();
            SetEntry(entry);
        }

        public TimeDurationFormEntry_Android(Android.Content.Context context, IAttributeSet attrs) : base(context, attrs)
        {
            init();
        }

        public TimeDurationFormEntry_Android(Android.Content.Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            init();
        }

        void init()
        {
            Orientation = Orientation.Vertical;
            //Arrangement
            Inflate(Context, Resource.Layout.form_entry_time_duration, this);

            tvDetail = FindViewById<TextView>(Resource.Id.tvDetail);
            tvLabel = FindViewById<TextView>(Resource.Id.tvLabel);

            // The whole row is the tap target that opens the dialog.
            Click += View_Clicked;
        }

        public void SetEntry(TimeDurationFormEntry entry)
        {
            Entry = entry;

            tvLabel.Text = entry.Label;

            // set initial
            UpdateText();

            // listen for changes
            Entry.ValueChanged += Entry_ValueChanged;
        }

        void Entry_ValueChanged(object sender, int? e)
        {
            UpdateText();
        }

        

        void View_Clicked(object sender, EventArgs e)
        {
            // A new picker layout is inflated on every tap, so each dialog starts from the entry's
            // current values.
            var dlgView = View.Inflate(Context, Resource.Layout.time_duration_dialog_layout, null);

            var hourPicker = dlgView.FindViewById<TimeDurationPicker>(Resource.Id.hourPicker);
            var minutePicker = dlgView.FindViewById<TimeDurationPicker>(Resource.Id.minutePicker);

            hourPicker.SetTimeScale(TimeScaleEnum.Hours, 100);
            // A missing hour count starts the picker at 0.
            hourPicker.Value = Entry.Hours ?? 0;

            minutePicker.SetTimeScale(TimeScaleEnum.Minutes, Entry.MinuteSteps);
            // The minute picker works in steps, not minutes: with an interval of 15, 45 minutes
            // shows as step 3, and so does 50 minutes through integer division. A missing value
            // stays null through the division and becomes 0.
            minutePicker.Value = (Entry.Minutes / Entry.MinuteInterval) ?? 0;

            new AlertDialog.Builder(Context, Resource.Style.AppCompatDialogStyle)
                .SetTitle(Entry.Label)
                .SetView(dlgView)
                .SetPositiveButton(Language.Translate("OK"), DialogClosed)
                .SetNegativeButton(Language.Translate("Cancel"), (o, ee) => { })
                .Show();   
        }

        void DialogClosed(object sender, DialogClickEventArgs e)
        {
            // The pickers are looked up again through the dialog by id, since the handler receives
            // only the dialog.
            var dlg = (AlertDialog)sender;
            var hourPicker = dlg.FindViewById<NumberPicker>(Resource.Id.hourPicker);
            var minutePicker = dlg.FindViewById<NumberPicker>(Resource.Id.minutePicker);

            Entry.Hours = hourPicker.Value;
            // Step 3 with an interval of 15 stores 45 minutes.
            Entry.Minutes = minutePicker.Value * Entry.MinuteInterval;
        }

        void UpdateText()
        {
            if (tvDetail != null)
            {
                tvDetail.Text = Entry.DisplayValue;

                // The detail line is hidden when there is nothing to show.
                tvDetail.Visibility = string.IsNullOrWhiteSpace(Entry.DisplayValue) ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        public void DisposeFormEntryView()
        {
            // Removes the model's reference back to this view.
            Entry.ValueChanged -= Entry_ValueChanged;
        }
    }
}
