/*
 * Shows a read-only LabelFormEntry as a label line and a detail line, and refreshes the detail
 * each time the model raises ValueChanged. SetEntry must be called after init, since it fills
 * views found there and subscribes to the event that DisposeFormEntryView later removes.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Common.Controls.Form;
using Orientation = Android.Widget.Orientation;

namespace Common.Droid.Controls.FormEntries
{
	public class LabelFormEntry_Android : LinearLayout, IFormViewEntry
	{
		private LabelFormEntry Entry;
		private TextView tvDetail;
		private TextView tvLabel;

		public LabelFormEntry_Android(Context context) : base(context)
		{
			init();
		}

		public LabelFormEntry_Android(Context context, LabelFormEntry entry) : base(context)
		{
			init();
			SetEntry(entry);
		}

		public LabelFormEntry_Android(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			init();
		}

		public LabelFormEntry_Android(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
			init();
		}

		private void init()
		{
			Orientation = Orientation.Vertical;
			Inflate(Context, Resource.Layout.form_entry_date, this);
			tvDetail = FindViewById<TextView>(Resource.Id.tvDetail);
			tvLabel = FindViewById<TextView>(Resource.Id.tvLabel);
		}

		public void SetEntry(LabelFormEntry entry)
		{
			Entry = entry;
			tvLabel.Text = entry.Label;
			UpdateValue();
			Entry.ValueChanged += Entry_ValueChanged;
		}

		private void Entry_ValueChanged(object sender, string e)
		{
			UpdateValue();
		}

		private void UpdateValue()
		{
			if (tvDetail != null)
			{
				tvDetail.Text = Entry.Value;
				// The detail line is hidden when the value is null, empty or only whitespace, so
				// the label then stands alone.
				tvDetail.Visibility = string.IsNullOrWhiteSpace(Entry.Value) ? ViewStates.Gone : ViewStates.Visible;
			}
		}

		public void DisposeFormEntryView()
		{
			Entry.ValueChanged -= Entry_ValueChanged;
		}
	}
}
