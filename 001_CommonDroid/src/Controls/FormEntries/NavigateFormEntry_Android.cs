/*
 * Renders a NavigateFormEntry as a tappable row with a label, detail text, an optional icon and a
 * right-hand accessory that is either an image or a text badge. init inflates a horizontal or
 * vertical layout, and SetEntry then fills the views, sizes the accessory and wires up clicks. Row
 * taps go through ItemClickManager to Entry.Clicked, while taps on some accessory types go to
 * Entry.DetailClicked. Value and required-state changes are posted to the main thread before the
 * detail and accessory are redrawn.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Common.Controls.Form;
using Common.Droid.Utilities;
using Common.Extensions;
using Common.Utilities;
using Xamarin.Essentials;
using Xamarin.Forms.Platform.Android;

namespace Common.Droid.Controls.FormEntries
{
	public class NavigateFormEntry_Android : LinearLayout, IFormViewEntry
	{
		private NavigateFormEntry Entry;
		private TextView tvDetail;
		private TextView tvLabel;
		private ImageView ivAccessory;
		private ImageView ivIcon;
		private TextView tvAccessory;

		/// <summary>
		/// Consulted before each row tap reaches Entry.Clicked.
		/// </summary>
		private readonly ItemClickManager ClickManager = new ItemClickManager();

		public NavigateFormEntry_Android(Context context) : base(context)
		{
			init();
		}

		public NavigateFormEntry_Android(Context context, NavigateFormEntry entry) : base(context)
		{
			// The layout depends on the entry's orientation, so the orientation is passed in
			// before inflation; the other constructors use the horizontal default.
			init(entry.Orientation);
			SetEntry(entry);
		}

		public NavigateFormEntry_Android(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			init();
		}

		public NavigateFormEntry_Android(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
			init();
		}

		private void init(NavigateFormEntry.CellOrientation orientation = NavigateFormEntry.CellOrientation.Horizontal)
		{
			Orientation = Orientation.Vertical;
			if (orientation == NavigateFormEntry.CellOrientation.Horizontal)
			{
				Inflate(Context, Resource.Layout.form_entry_navigate_horizontal, this);
			}
			else
			{
				Inflate(Context, Resource.Layout.form_entry_navigate_vertical, this);
			}

			tvDetail = FindViewById<TextView>(Resource.Id.tvDetail);
			tvLabel = FindViewById<TextView>(Resource.Id.tvLabel);
			ivAccessory = FindViewById<ImageView>(Resource.Id.ivAccessory);
			ivIcon = FindViewById<ImageView>(Resource.Id.ivIcon);
			tvAccessory = FindViewById<TextView>(Resource.Id.tvAccessory);
		}

		private void View_Clicked(object sender, EventArgs e)
		{
			if (!ClickManager.CanClick())
			{
				return;
			}

			Entry.Clicked?.Invoke();
		}

		public void SetEntry(NavigateFormEntry entry)
		{
			Entry = entry;
			tvLabel.Text = entry.Label;
			tvLabel.SetTextColor(entry.LabelColor.ToAndroid());

			// For checkmark and plus accessories, the image view grows by 10 dp on each side and
			// that extra space becomes padding, so the tap area is larger than the icon. For
			// example, where PixelsFromDp(10) is 30, a 60 px wide view becomes 120 px wide with 30
			// px of padding on every side.
			if (Entry.CellAccessory is AccessoryType.CheckmarkFilled or AccessoryType.CheckmarkEmpty or AccessoryType.Plus)
			{
				var padding = Utils.PixelsFromDp(10);
				ivAccessory.LayoutParameters.Height += (2 * padding);
				ivAccessory.LayoutParameters.Width += (2 * padding);
				ivAccessory.SetPadding(padding, padding, padding, padding);
			}

			UpdateDetailText();
			UpdateAccessory();
			UpdateIcon();
			Entry.ValueChanged += Entry_ValueChanged;
			Entry.IsRequiredChanged += Entry_IsRequiredChanged;
			// The row gets the click handler and becomes clickable only when the entry has a
			// Clicked action.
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

			if (tvDetail != null)
			{
				// Gives the detail view a content description built from the label, which
				// accessibility services can read.
				tvDetail.ContentDescription = $"NavigateFormEntry_{Entry.Label}";
			}
		}

		private void Entry_IsRequiredChanged(object sender, bool e)
		{
			MainThread.BeginInvokeOnMainThread(UpdateDetailText);
		}

		private void Entry_ValueChanged(object sender, string e)
		{
			MainThread.BeginInvokeOnMainThread(() =>
			{
				UpdateDetailText();
				UpdateAccessory();
			});
		}

		private void UpdateIcon()
		{
			// The icon is hidden when neither a drawable name nor image bytes are set. When both
			// are set, the named drawable is used.
			if (Entry.ImageBytes == null && string.IsNullOrWhiteSpace(Entry.Image))
			{
				ivIcon.Visibility = ViewStates.Gone;
				return;
			}

			ivIcon.Visibility = ViewStates.Visible;

			if (!string.IsNullOrWhiteSpace(Entry.Image))
			{
				ivIcon.SetImageResource(ResourceManager.GetDrawableByName(Entry.Image));
			}
			else if (Entry.ImageBytes != null)
			{
				ivIcon.SetImageBitmap(BitmapFactory.DecodeByteArray(Entry.ImageBytes, 0, Entry.ImageBytes.Length));
			}

			// A transparent tint means no tint. Any other colour is applied with SrcIn, which
			// keeps the icon's shape but replaces its colours.
			if (Entry.ImageTintColor != Xamarin.Forms.Color.Transparent)
			{
				var colorFilter = new PorterDuffColorFilter(Entry.ImageTintColor.ToAndroid(), PorterDuff.Mode.SrcIn);
				ivIcon.SetColorFilter(colorFilter);
			}
		}

		private void UpdateDetailText()
		{
			if (tvDetail == null)
			{
				return;
			}

			// An empty display value shows the placeholder, including the required marker, in the
			// placeholder colour. The detail view is hidden afterwards if even that text is blank.
			if (string.IsNullOrEmpty(Entry.DisplayValue))
			{
				tvDetail.Text = Entry.PlaceHolderWithRequiredText;
				tvDetail.SetTextColor(NavigateFormEntry.PlaceHolderColor.ToAndroid());
			}
			else
			{
				tvDetail.Text = Entry.DisplayValue;
				tvDetail.SetTextColor(CalbedexColors.GrayDim.ToAndroid());
			}
			tvDetail.Visibility = string.IsNullOrWhiteSpace(tvDetail.Text) ? ViewStates.Gone : ViewStates.Visible;
		}

		private void UpdateAccessory()
		{
			if (ivAccessory == null)
			{
				return;
			}

			// The handler is removed first so that repeated calls from ValueChanged do not stack
			// duplicate click handlers.
			ivAccessory.Click -= IvAccessoryOnClick;

			if (Entry.CellAccessory == AccessoryType.DetailDisclosure)
			{
				ivAccessory.Click += IvAccessoryOnClick;
			}

			if (Entry.CellAccessory is AccessoryType.CheckmarkFilled or AccessoryType.CheckmarkEmpty or AccessoryType.Plus)
			{
				ivAccessory.Click += IvAccessoryOnClick;
			}

			if (Entry.CellAccessory == AccessoryType.Badge)
			{
				if (string.IsNullOrWhiteSpace(Entry.BadgeAccessoryValue) || tvAccessory == null)
				{
					return;
				}

				ivAccessory.Visibility = ViewStates.Gone;
				ImageViewUtilities.DrawAsBadge(tvAccessory, CalbedexColors.Blue.ToAndroid(), CalbedexColors.White.ToAndroid(), Entry.BadgeAccessoryValue);
				tvAccessory.Visibility = ViewStates.Visible;
			}
			else
			{
				tvAccessory.Visibility = ViewStates.Gone;
				ImageViewUtilities.SetAccessoryImage(ivAccessory, Entry.CellAccessory);
			}
		}

		private void IvAccessoryOnClick(object sender, EventArgs eventArgs)
		{
			Entry.DetailClicked?.Invoke();
		}

		public void DisposeFormEntryView()
		{
			Entry.ValueChanged -= Entry_ValueChanged;
			Entry.IsRequiredChanged -= Entry_IsRequiredChanged;
		}
	}
}
