/*
 * Renders task cells through TaskViewCellView, a recyclable FrameLayout that inflates the task
 * layout once and caches its child views. The renderer reuses a recycled TaskViewCellView and
 * rebinds it through UpdateUI, or builds a new one. After that, each cell property change is
 * routed to the single Update method for that part of the row. The view remembers the cell and its
 * binding context, so the more button reports the row currently shown. It also remembers the last
 * thumbnail URL, so rebinding the same row does not reload the image.
 */
using System;
using Android.Content;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using Common.Controls;
using Android.Views;
using Android.Widget;
using Common.Utilities;
using Common.Droid.Utilities;
using static Android.Graphics.Drawables.ColorDrawable;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Common.Controls.TaskViewCell), typeof(Common.Droid.CustomRenderers.TaskViewCellRenderer))]

namespace Common.Droid.CustomRenderers {
	internal class TaskViewCellRenderer : CellRenderer {
		TaskViewCellView TaskViewCellView;

		protected override Android.Views.View GetCellCore(Cell item, Android.Views.View convertView, ViewGroup parent, Context context) {
			TaskViewCell taskViewCell = (TaskViewCell)item;
			// Saved so OnCellPropertyChanged can read the cell later.
			Cell = taskViewCell;

			var listView = (Android.Widget.ListView)parent;
			listView.SetSelector(Resource.Drawable.selectable_item_background);
			listView.SetDrawSelectorOnTop(true);

			TaskViewCellView = convertView as TaskViewCellView;
			if (TaskViewCellView == null) {
				TaskViewCellView = new TaskViewCellView(context, taskViewCell);
			} else {
				TaskViewCellView.UpdateUI(taskViewCell);
			}

			return TaskViewCellView;
		}

		protected override void OnCellPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
			base.OnCellPropertyChanged(sender, e);

			TaskViewCell taskViewCell = (TaskViewCell)Cell;

			// Changes are ignored when the cell is null or when IsValid does not return true.
			if (taskViewCell?.IsValid() != true) {
				return;
			}

			// DeadlineText is shown in the footnote view; property names not listed cause no
			// update.
			switch (e.PropertyName) {
				case nameof(TaskViewCell.TaskColor):
					TaskViewCellView.UpdateCircle(taskViewCell.TaskColor);
					break;
				case nameof(TaskViewCell.Text):
					TaskViewCellView.UpdateTitle(taskViewCell.Text);
					break;
				case nameof(TaskViewCell.TitleColor):
					TaskViewCellView.UpdateTitleColor(taskViewCell.TitleColor);
					break;
				case nameof(TaskViewCell.Detail):
					TaskViewCellView.UpdateDetail(taskViewCell.Detail);
					break;
				case nameof(TaskViewCell.DeadlineText):
					TaskViewCellView.UpdateFootnote(taskViewCell.DeadlineText);
					break;
				case nameof(TaskViewCell.BodyText):
					TaskViewCellView.UpdateBody(taskViewCell.BodyText);
					break;
				case nameof(TaskViewCell.TopRightLabel):
					TaskViewCellView.UpdateTopRightLabel(taskViewCell.TopRightLabel);
					break;
				case nameof(TaskViewCell.BottomLeftLabel):
					TaskViewCellView.UpdateBottomLeftLabel(taskViewCell.BottomLeftLabel);
					break;
				case nameof(TaskViewCell.ShowMoreButton):
					TaskViewCellView.UpdateMoreButton(taskViewCell.ShowMoreButton);
					break;
				case nameof(TaskViewCell.ThumbnailUrl):
					TaskViewCellView.UpdateThumbnail(taskViewCell.ThumbnailUrl);
					break;
			}
		}
	}

	class TaskViewCellView : FrameLayout {
		Android.Views.View CircleView;
		TextView TitleTextView;
		TextView DetailTextView;
		TextView BodyTextView;
		TextView FootnoteTextView;
		TextView TopRightTextView;
		TextView BottomLeftTextView;
		ImageView MoreButtonImageView;
		ImageView ThumbnailImageView;
		/// <summary>
		/// Captured on each UpdateUI so that a more-button click reports the context of the row
		/// currently shown, even after the view is recycled.
		/// </summary>
		object BindingContext;
		TaskViewCell TaskViewCell;
		/// <summary>
		/// Last URL passed to UpdateThumbnail; it lets a rebind with the same URL skip reloading
		/// the image.
		/// </summary>
		string ThumbnailUrl;

		public TaskViewCellView(Android.Content.Context context, Common.Controls.TaskViewCell cell) : base(context) {
			InitializeUI(context, cell);
		}

		void InitializeUI(Android.Content.Context context, Common.Controls.TaskViewCell cell) {
			(context as Android.App.Activity)?.LayoutInflater.Inflate(Resource.Layout.TaskViewCell, this, true);
			CircleView = FindViewById<Android.Views.View>(Resource.Id.circle);
			TitleTextView = FindViewById<TextView>(Resource.Id.tvTitle);
			DetailTextView = FindViewById<TextView>(Resource.Id.tvDetail);
			BodyTextView = FindViewById<TextView>(Resource.Id.tvBody);
			FootnoteTextView = FindViewById<TextView>(Resource.Id.tvFootnote);
			TopRightTextView = FindViewById<TextView>(Resource.Id.tvTopRight);
			BottomLeftTextView = FindViewById<TextView>(Resource.Id.tvBottomLeft);
			MoreButtonImageView = FindViewById<ImageView>(Resource.Id.moreButtonImageView);
			ThumbnailImageView = FindViewById<ImageView>(Resource.Id.thumbnailImageView);

			ThumbnailImageView.SetClipToOutline(true);

			UpdateUI(cell);

			// Subscribed once per view instance and removed in Dispose, so recycled views do not
			// gather extra handlers.
			MoreButtonImageView.Click += MoreButtonImageViewClick;
		}

		public void UpdateUI(Common.Controls.TaskViewCell taskViewCell) {
			TaskViewCell = taskViewCell;
			BindingContext = taskViewCell.BindingContext;
			UpdateCircle(taskViewCell.TaskColor);
			UpdateTitle(taskViewCell.Text);
			UpdateTitleColor(taskViewCell.TitleColor);
			UpdateDetail(taskViewCell.Detail);
			UpdateFootnote(taskViewCell.DeadlineText);
			UpdateBody(taskViewCell.BodyText);
			UpdateTopRightLabel(taskViewCell.TopRightLabel);
			UpdateBottomLeftLabel(taskViewCell.BottomLeftLabel);
			// The more button is updated before the thumbnail because UpdateThumbnail reads the
			// more button's visibility to decide on the margin.
			UpdateMoreButton(taskViewCell.ShowMoreButton);
			UpdateThumbnail(taskViewCell.ThumbnailUrl);
		}

		internal void UpdateCircle(Xamarin.Forms.Color taskColor) {
			// The circle is hidden for white, or for any color whose RGB parts are all zero
			// regardless of alpha; for example, (0, 0, 0, 0.5) hides it.
			bool useWhite = taskColor == CalbedexColors.White || (taskColor.R == 0 && taskColor.G == 0 && taskColor.B == 0);
			if (useWhite) {
				CircleView.Visibility = ViewStates.Invisible;
				return;
			}

			CircleView.Visibility = ViewStates.Visible;
			// Mutate gives this view its own drawable state, so recoloring does not change the
			// same background resource in other rows.
			var bgShape = (Android.Graphics.Drawables.GradientDrawable)CircleView.Background.Mutate();
			bgShape.SetColor(taskColor.ToAndroid());
			bgShape.InvalidateSelf();
		}

		internal void UpdateTitle(string titleText) {
			TitleTextView.Text = titleText;
		}

		internal void UpdateTitleColor(Xamarin.Forms.Color titleColor) {
			TitleTextView.SetTextColor(titleColor.ToAndroid());
		}

		public void UpdateDetail(string detailText) {
			DetailTextView.Text = detailText;
			// Null or whitespace detail collapses the view with Gone so it takes no space; the
			// footnote, body and bottom-left labels follow the same rule.
			DetailTextView.Visibility = string.IsNullOrWhiteSpace(DetailTextView.Text) ? ViewStates.Gone : ViewStates.Visible;
		}

		public void UpdateFootnote(string deadlineText) {
			FootnoteTextView.Text = deadlineText;
			FootnoteTextView.Visibility = string.IsNullOrWhiteSpace(FootnoteTextView.Text) ? ViewStates.Gone : ViewStates.Visible;
		}

		public void UpdateBody(string body) {
			BodyTextView.Text = body;
			BodyTextView.Visibility = string.IsNullOrWhiteSpace(BodyTextView.Text) ? ViewStates.Gone : ViewStates.Visible;
		}

		public void UpdateTopRightLabel(string topRightLabel) {
			TopRightTextView.Text = topRightLabel;
		}

		public void UpdateBottomLeftLabel(string bottomLeftLabel) {
			BottomLeftTextView.Text = bottomLeftLabel;
			BottomLeftTextView.Visibility = string.IsNullOrWhiteSpace(bottomLeftLabel) ? ViewStates.Gone : ViewStates.Visible;
		}

		public void UpdateMoreButton(bool showMoreButton) {
			MoreButtonImageView.Visibility = showMoreButton ? ViewStates.Visible : ViewStates.Gone;
		}

		public void UpdateThumbnail(string thumbnailUrl) {
			// Visibility is set before the URL check, so it is correct even when the image itself
			// is left unchanged.
			ThumbnailImageView.Visibility = string.IsNullOrWhiteSpace(thumbnailUrl) ? ViewStates.Gone : ViewStates.Visible;

			if (MoreButtonImageView.Visibility == ViewStates.Gone && !string.IsNullOrWhiteSpace(thumbnailUrl)) {
				ThumbnailImageView.SetMargins(0, 0, 40, 0);
			}

			if (thumbnailUrl == ThumbnailUrl) {
				return;
			}

			ThumbnailUrl = thumbnailUrl;

			// The rounded-corners drawable is shown first, then the image is requested from the
			// data cache using the HTTPS form of the URL; the last callback replaces it with a
			// centered Exclamation.png.
			ThumbnailImageView.SetImageResource(Resource.Drawable.rounded_corners);

			ThumbnailImageView.SetImageBitmapFromDataCache(UrlUtilities.HTTPSify(thumbnailUrl), null, null, (e) => {
				ThumbnailImageView.SetImageResource(Xamarin.Forms.Platform.Android.ResourceManager.GetDrawableByName("Exclamation.png"));
				ThumbnailImageView.SetScaleType(ImageView.ScaleType.Center);
			});
		}

		void MoreButtonImageViewClick(object sender, EventArgs e) {
			TaskViewCell.InvokeMoreButtonClicked(BindingContext);
		}

		protected override void Dispose(bool disposing) {
			// Unhooks the click handler added in InitializeUI before the native view is released.
			MoreButtonImageView.Click -= MoreButtonImageViewClick;

			base.Dispose(disposing);
		}
	}
}
