/*
 * Presents an EnumFormEntry as a label plus the display text of its chosen item, which the user
 * changes through a single-choice dialog. Every selection path goes through the write-only
 * SelectedItem property, which stores the item's Value on the entry and refreshes the detail line.
 * SetEntry registers a callback on the entry so that a selection made elsewhere is shown here,
 * then applies the entry's current selection.
 */
using AndroidX.AppCompat.App;
using Android.Content;
using Android.Text.Method;
using Android.Util;
using Android.Widget;
using Common.Controls.Form;
using Common.Utilities;
using Google.Android.Material.TextField;
using System;
using System.Linq;
using Xamarin.Forms.Platform.Android;

namespace Common.Droid.Controls.FormEntries
{
    public class EnumFormEntry_Android : LinearLayout
    {
        private EnumFormEntry Entry;

        private TextView tvDetail, tvLabel;

        /// <summary>
        /// A null item clears both the entry's Value and the detail text.
        /// </summary>
        public EnumDataItem SelectedItem
        {
            set
            {
                Entry.Value = value?.Value;
                UpdateDetailText(value?.DisplayValue);
            }
        }

        public EnumFormEntry_Android(Context context) : base(context)
        {
            init();
        }

        public EnumFormEntry_Android(Context context, EnumFormEntry entry) : base(context)
        {
            init();
            SetEntry(entry);
        }

        public EnumFormEntry_Android(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            init();
        }

        public EnumFormEntry_Android(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            init();
        }

        private void init()
        {
            Orientation = Orientation.Vertical;
            Inflate(Context, Resource.Layout.form_entry_enum, this);
            tvDetail = FindViewById<TextView>(Resource.Id.tvDetail);
            tvLabel = FindViewById<TextView>(Resource.Id.tvLabel);
            this.Click += View_Clicked;
        }

        private void View_Clicked(object sender, EventArgs e)
        {
            // The dialog lists the display values in Items order and pre-checks the current item's
            // Index. Cancel closes it without changing anything.
            new AlertDialog.Builder(Context)
                .SetTitle(Entry.Label)
                .SetSingleChoiceItems(Entry.Items.Select(x => x.DisplayValue).ToArray(), Entry.SelectedItem.Index, DialogItemSelected)
                .SetNegativeButton("Cancel", (o, ee) => { })
                .Show();
        }

        private void DialogItemSelected(object sender, DialogClickEventArgs e)
        {
            AlertDialog dialog = (AlertDialog)sender;
            // The tapped row's index, read from the dialog's list, picks the matching item from
            // Entry.Items; any other result clears the selection.
            var checkedItem = dialog.ListView.CheckedItemPosition;

            if (0 <= checkedItem && checkedItem <= Entry.Items.Count)
            {
                var item = Entry.Items[checkedItem];
                SelectedItem = item;
            }
            else
                SelectedItem = null;

            // Choosing an item closes the dialog at once, without a confirm button.
            dialog.Dismiss();
        }

        public void SetEntry(EnumFormEntry entry)
        {
            Entry = entry;
            tvLabel.Text = entry.Label;
            // Assignment replaces any callback already stored on the entry, so only the most
            // recently bound view is notified.
            Entry.SelectedItemChanged = new Action<EnumDataItem>((e) => { UpdateValue(e); });
            SelectedItem = Entry.SelectedItem;
        }

        private void UpdateValue(EnumDataItem e)
        {
            SelectedItem = e;
        }

        private void UpdateDetailText(string text)
        {
            if (tvDetail != null)
            {
                // Null becomes an empty string, and the detail line collapses for blank text.
                tvDetail.Text = text ?? "";
                tvDetail.Visibility = string.IsNullOrWhiteSpace(text) ? Android.Views.ViewStates.Gone : Android.Views.ViewStates.Visible;
            }
        }
    }
}
