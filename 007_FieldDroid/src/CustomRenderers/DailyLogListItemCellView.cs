/*
 * Builds the native row for a daily log list item, with a title, an optional detail line, a
 * colored status badge and a more button. The constructor inflates the layout, caches the child
 * views and hooks up the button, then UpdateUI stores the cell model and refreshes all four parts.
 * The public Update methods read the stored model, so they can only run after UpdateUI.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Common.Controls;
using Common.Droid.Utilities;
using Common.Utilities;
using Field.Controls.Cells;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using A = Android.App;

namespace Field.Droid.CustomRenderers
{
	public class DailyLogListItemCellView : LinearLayout
	{
		private DailyLogListItemCell listItemCell;

		private TextView titleTextView;
		private TextView verticalDetailView;
		private TextView statusTextView;
		private ImageView moreImageView;
		private LinearLayout statusContainer;

		public DailyLogListItemCellView(Context context, DailyLogListItemCell cell) : base(context)
		{
			((A.Activity)context).LayoutInflater.Inflate(Resource.Layout.daily_log_list_item_cell, this, true);

			titleTextView = FindViewById<TextView>(Resource.Id.titleView);
			verticalDetailView = FindViewById<TextView>(Resource.Id.verticalDetailView);
			moreImageView = FindViewById<ImageView>(Resource.Id.moreImageView);
			statusContainer = FindViewById<LinearLayout>(Resource.Id.statusContainer);
			statusTextView = FindViewById<TextView>(Resource.Id.statusTextView);

			moreImageView.Click += MoreImageView_Click;

			UpdateUI(cell);
		}

		internal void UpdateUI(DailyLogListItemCell cell)
		{
			listItemCell = cell;

			UpdateLabel();
			UpdateVerticalDetail();
			UpdateMoreButton();
			UpdateStatusBadge();
		}

		public void UpdateStatusBadge()
		{
			statusTextView.Text = listItemCell.StatusText;



			// The badge background is a new rounded rectangle filled with the cell's status color,
			// and its corner radius is 19 scaled by Utils.GetDpSize.
			var drawable = new GradientDrawable();
			drawable.SetShape(Android.Graphics.Drawables.ShapeType.Rectangle);
			drawable.SetColor(listItemCell.StatusColor.ToAndroid());

			drawable.SetCornerRadius((float)19 * Common.Droid.Utilities.Utils.GetDpSize());


			statusContainer.SetBackground(drawable);
		}

		public void UpdateLabel()
		{
			// Disabled cells draw the title in a lighter gray instead of black.
			titleTextView.SetTextColor(listItemCell.IsEnabled ? CalbedexColors.Black.ToAndroid() : CalbedexColors.GrayLighter.ToAndroid());
			titleTextView.SetText(listItemCell.Label, TextView.BufferType.Normal);
			titleTextView.ApplyFontAttribute(listItemCell.FontAttribute);
		}

		public void UpdateVerticalDetail()
		{
			if (string.IsNullOrWhiteSpace(listItemCell.VerticalDetail))
			{
				verticalDetailView.Visibility = ViewStates.Gone;
				return;
			}

			verticalDetailView.SetText(listItemCell.VerticalDetail, TextView.BufferType.Normal);
			verticalDetailView.Visibility = ViewStates.Visible;
		}

		public void UpdateMoreButton()
		{
			// The button shows only when the cell asks for it and is also enabled.
			moreImageView.Visibility = (listItemCell.ShowMoreButton && listItemCell.IsEnabled) ? ViewStates.Visible : ViewStates.Gone;
		}

		private void MoreImageView_Click(object sender, System.EventArgs e)
		{
			// Taps are passed to the cell model through InvokeMoreButtonClicked.
			listItemCell.InvokeMoreButtonClicked();
		}
	}
}
