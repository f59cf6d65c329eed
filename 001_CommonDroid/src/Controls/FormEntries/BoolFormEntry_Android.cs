/*
 * Renders a BoolFormEntry as a row with an optional icon, a label, an optional summary and a
 * switch, keeping the switch and the entry's Value in step in both directions. init inflates the
 * layout and makes a tap anywhere on the row toggle the switch. SetEntry copies the entry's state
 * into the views and only then attaches the switch and entry listeners. Each handler compares
 * before writing, so a change from either side is applied once rather than bouncing back and
 * forth. DisposeFormEntryView detaches the entry listener so the entry stops calling into this
 * view.
 */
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
    public class BoolFormEntry_Android : LinearLayout, IFormViewEntry
    {
        private ImageView ivIcon;

        private TextView tvLabel;

        private TextView tvSummary;

        private BoolFormEntry Entry;

        private Switch swSwitch;


        public BoolFormEntry_Android(Context context) : base(context)
        {
            init();
        }

        public BoolFormEntry_Android(Context context, BoolFormEntry entry) : base(context)
        {
            init();
            SetEntry(entry);
        }

        public BoolFormEntry_Android(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            init();
        }

        public BoolFormEntry_Android(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            init();
        }

        private void init()
        {
            Orientation = Orientation.Vertical;
            Inflate(Context, Resource.Layout.form_entry_bool, this);
            tvLabel = FindViewById<TextView>(Resource.Id.tvLabel);
            tvSummary = FindViewById<TextView>(Resource.Id.tvSummary);
            swSwitch = FindViewById<Switch>(Resource.Id.swSwitch);
            ivIcon = FindViewById<ImageView>(Resource.Id.ivIcon);
            // Tapping the row flips the switch; the CheckedChange event that follows is what
            // updates the entry.
            this.Click += View_Clicked;
        }

        private void CheckedChanged(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // The equality check stops a write when the switch was set from Entry_ValueChanged, so
            // the entry is not given a value it already holds.
            if (swSwitch.Checked != Entry.Value)
            {
                Entry.Value = swSwitch.Checked;
            }
        }

        private void View_Clicked(object sender, EventArgs e)
        {
            swSwitch.Checked = !swSwitch.Checked;
        }

        public void SetEntry(BoolFormEntry entry)
        {
            Entry = entry;
            swSwitch.Checked = entry.Value;
            tvLabel.Text = entry.Label;
            tvSummary.Text = entry.Detail;
            // The summary line is removed from the layout when the detail text is null, empty or
            // whitespace.
            tvSummary.Visibility = string.IsNullOrWhiteSpace(entry.Detail) ? ViewStates.Gone : ViewStates.Visible;
            UpdateIcon();
            // Listeners are attached after the initial Checked assignment, so filling the view
            // does not write the same value back to the entry.
            swSwitch.CheckedChange += CheckedChanged;
            Entry.ValueChanged += Entry_ValueChanged;
        }

        private void Entry_ValueChanged(object sender, bool value)
        {
            if (swSwitch.Checked != value)
                swSwitch.Checked = value;
        }

        private void UpdateIcon()
        {
            // A named drawable takes precedence over raw bytes. With neither, the icon is hidden
            // and no tint is applied.
            if (Entry.ImageBytes == null && string.IsNullOrWhiteSpace(Entry.Image))
            {
                ivIcon.Visibility = ViewStates.Gone;
                return;
            }

            ivIcon.Visibility = ViewStates.Visible;

            if (!string.IsNullOrWhiteSpace(Entry.Image))
                ivIcon.SetImageResource(ResourceManager.GetDrawableByName(Entry.Image));
            else if (Entry.ImageBytes != null)
                ivIcon.SetImageBitmap(global::Android.Graphics.BitmapFactory.DecodeByteArray(Entry.ImageBytes, 0, Entry.ImageBytes.Length));

            // Transparent means no tint. Any other colour recolours the icon with SrcIn, which
            // keeps its shape and replaces its colours.
            if (Entry.ImageTintColor != Color.Transparent)
            {
                var filter = new PorterDuffColorFilter(Entry.ImageTintColor.ToAndroid(), PorterDuff.Mode.SrcIn);
                ivIcon.SetColorFilter(filter);
            }
        }

        public void DisposeFormEntryView()
        {
            Entry.ValueChanged -= Entry_ValueChanged;
        }
    }
}
