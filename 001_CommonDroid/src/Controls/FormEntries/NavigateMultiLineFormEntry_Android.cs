/*
 * Renders a NavigateMultiLineFormEntry as a row with a label, a detail line showing a
 * FormattedString converted into Android spans, and an accessory image. A placeholder is shown
 * when the value is blank. SetEntry, called after init, fills the views and makes the row
 * clickable only when Entry.Clicked is set. It also subscribes to value and required-state
 * changes, which redraw on the main thread through Xamarin.Forms Device. Row taps pass through
 * ItemClickManager before Entry.Clicked runs.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Common.Extensions;
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Common.Droid.Utilities;
using Common.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Orientation = Android.Widget.Orientation;

namespace Common.Droid.Controls.FormEntries
{
	public class NavigateMultiLineFormEntry_Android : LinearLayout, IFormViewEntry
	{
		private NavigateMultiLineFormEntry Entry;
		private TextView tvDetail;
		private TextView tvLabel;
		private ImageView ivAccessory;
		private readonly ItemClickManager ClickManager = new ItemClickManager();

		public NavigateMultiLineFormEntry_Android(Context context) : base(context)
		{
			init();
		}

		public NavigateMultiLineFormEntry_Android(Context context, NavigateMultiLineFormEntry entry) : base(context)
		{
			init();
			SetEntry(entry);
		}

		public NavigateMultiLineFormEntry_Android(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			init();
		}

		public NavigateMultiLineFormEntry_Android(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
			init();
		}

		private void init()
		{
			Inflate(Context, Resource.Layout.form_entry_navigate_multiline, this);
			tvDetail = FindViewById<TextView>(Resource.Id.tvDetail);
			tvLabel = FindViewById<TextView>(Resource.Id.tvLabel);
			ivAccessory = FindViewById<ImageView>(Resource.Id.ivAccessory);
		}

		private void View_Clicked(object sender, EventArgs e)
		{
			if (!ClickManager.CanClick())
			{
				return;
			}

			Entry.Clicked?.Invoke();
		}

		public void SetEntry(NavigateMultiLineFormEntry entry)
		{
			Entry = entry;
			tvLabel.Text = entry.Label;
			UpdateDetailText();
			UpdateAccessory();
			if (Entry.Clicked != null)
			{
				Click += View_Clicked;
				Clickable = true;
			}
			else
			{
				Clickable = false;
			}

			if (Entry.IsReadOnly)
			{
				Alpha = 0.6f;
			}

			Entry.ValueChanged += Entry_ValueChanged;
			Entry.IsRequiredChanged += Entry_IsRequiredChanged;
		}


		private void Entry_IsRequiredChanged(object sender, bool e)
		{
			Xamarin.Forms.Device.BeginInvokeOnMainThread(UpdateDetailText);
		}

		private void Entry_ValueChanged(object sender, FormattedString e)
		{
			Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
			{
				UpdateDetailText();
				UpdateAccessory();
			});
		}

		private void UpdateDetailText()
		{
			if (tvDetail == null)
			{
				return;
			}

			// The formatted value becomes spannable text, using the default font and the entry's
			// text colour.
			tvDetail.SetText(Entry.Value.ToAttributed(Xamarin.Forms.Font.Default, Entry.TextColor, tvDetail), TextView.BufferType.Spannable);
			tvDetail.Visibility = string.IsNullOrWhiteSpace(tvDetail.Text) ? ViewStates.Gone : ViewStates.Visible;
			// The detail is indented by twice its text size, with the size truncated first. For
			// example, a 42.5 px text size becomes 42 and gives 84 px of left padding.
			var paddingLeft = (int) tvDetail.TextSize * 2;
			tvDetail.SetPadding(paddingLeft, 0, 0, 0);

			//Placeholder
			var placeholder = Entry.PlaceHolderWithRequiredText;
			if (!string.IsNullOrWhiteSpace(placeholder))
			{
				// The placeholder replaces the detail only when the converted text is blank. In
				// that case it makes the view visible again after the blank check above hid it.
				if (string.IsNullOrWhiteSpace(tvDetail.Text))
				{
					tvDetail.Visibility = ViewStates.Visible;
					tvDetail.SetText(placeholder, TextView.BufferType.Normal);
					tvDetail.SetTextColor(NavigateMultiLineFormEntry.PlaceHolderColor.ToAndroid());
				}
			}
		}

		private void UpdateAccessory()
		{
			if (ivAccessory == null)
			{
				return;
			}

			// The accessory image is set again from the entry on each value change.
			ImageViewUtilities.SetAccessoryImage(ivAccessory, Entry.CellAccessory);
		}

		public void DisposeFormEntryView()
		{
			Entry.ValueChanged -= Entry_ValueChanged;
			Entry.IsRequiredChanged -= Entry_IsRequiredChanged;
		}
	}
}
