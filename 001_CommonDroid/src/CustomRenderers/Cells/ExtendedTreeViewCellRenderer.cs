/*
 * Renders a tree node as an Android list row. GetCellCore inflates the row layout, caches its
 * child views in fields, fills them from the node bound to the cell, and subscribes to the node's
 * PropertyChanged event. Later property changes are routed by name to the matching Set* method,
 * which rewrites only the affected view. The renderer tracks one node at a time, so the cached
 * views and the subscription belong to the row built most recently. Tapping the right-hand button
 * container forwards to the node's OnClicked.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Common.Controls.Cells;
using Common.Controls.Tree;
using Common.Droid.Utilities;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = System.Drawing.Color;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Common.Controls.Cells.ExtendedTreeViewCell), typeof(Common.Droid.CustomRenderers.Cells.ExtendedTreeViewCellRenderer))]

namespace Common.Droid.CustomRenderers.Cells {
	public class ExtendedTreeViewCellRenderer : ViewCellRenderer {
		private const int IndentLength = 12;

		/// <summary>
		/// Node of the most recently rendered row; its PropertyChanged handler writes into the view
		/// fields below.
		/// </summary>
		private ExtendedTreeNode node;
		private TextView detailTextView;
		private TextView titleTextView;
		private ImageView accessoryView;
		private Android.Widget.ProgressBar accessorySpinnerView;
		private LinearLayout rightButtonContainer;
		private LinearLayout rightButtonContainerChild;
		private TextView rightButton;

		protected override Android.Views.View GetCellCore(Cell item, Android.Views.View convertView, ViewGroup parent, Context context) {
			// Detach from the previously bound node before switching; otherwise its changes would
			// keep rewriting the views of the new row.
			if (node != null) {
				node.PropertyChanged -= ExtendedTreeNode_OnPropertyChanged;
			}

			node = (ExtendedTreeNode)((ExtendedTreeViewCell)item).BindingContext;
			node.PropertyChanged += ExtendedTreeNode_OnPropertyChanged;

			var listView = (Android.Widget.ListView)parent;
			// Here the selector is drawn behind the row content, whereas the other cell renderers
			// in this project draw it on top.
			listView.SetSelector(Resource.Drawable.selectable_item_background);
			listView.SetDrawSelectorOnTop(false);

			var cellView = convertView;
			var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
			// The layout is inflated on every call and convertView is not reused, so the fields
			// below always point at the views being returned.
			cellView = inflater.Inflate(Resource.Layout.extended_treeview_cell, null);

			var indenterView = cellView.FindViewById<Android.Views.View>(Resource.Id.indenterView);
			var expanderView = cellView.FindViewById<ImageView>(Resource.Id.expanderButton);
			titleTextView = cellView.FindViewById<TextView>(Resource.Id.titleView);
			detailTextView = cellView.FindViewById<TextView>(Resource.Id.detailView);
			var iconImageView = cellView.FindViewById<ImageView>(Resource.Id.iconImageView);
			accessoryView = cellView.FindViewById<ImageView>(Resource.Id.accessoryView);
			accessorySpinnerView = cellView.FindViewById<Android.Widget.ProgressBar>(Resource.Id.accessorySpinnerView);
			rightButtonContainer = cellView.FindViewById<LinearLayout>(Resource.Id.rightButtonContainer);
			rightButtonContainerChild = cellView.FindViewById<LinearLayout>(Resource.Id.rightButtonContainerChild);
			rightButton = cellView.FindViewById<TextView>(Resource.Id.rightButton);

			SetTitleViewText();
			SetDetailViewText();
			SetEnabled();
			SetAccessoryViewVisibility();
			SetSpinnerViewVisibility();
			SetRightButtonVisibility();

			// The icon source is chosen in order: raw bytes decoded as a bitmap, then a drawable
			// looked up by file name, otherwise the icon view is removed from the layout.
			if (node.IconBytes != null) {
				iconImageView.SetImageBitmap(BitmapFactory.DecodeByteArray(node.IconBytes, 0, node.IconBytes.Length));
			}
			else if (!string.IsNullOrWhiteSpace(node.IconFileName)) {
				iconImageView.SetImageResource(Xamarin.Forms.Platform.Android.ResourceManager.GetDrawableByName(node.IconFileName));
			}
			else {
				iconImageView.Visibility = ViewStates.Gone;
			}

			iconImageView.Drawable.SetTintColor(node.TintColor);
			accessorySpinnerView.IndeterminateDrawable.SetTintColor(CalbedexColors.GrayLighter);

			if (node.Accessory == AccessoryType.DisclosureIndicator) {
				accessoryView.SetImageResource(Resource.Drawable.DisclosureArrow);
			}

			// The indent grows 12 dp per depth level plus a fixed 8 dp and is then converted to
			// pixels; for example, depth 2 gives 2 * 12 + 8 = 32 dp.
			indenterView.LayoutParameters.Width = ((node.Depth * IndentLength) + 8).PixelsFromDp();
			expanderView.SetImageResource(node.IsExpanded ? Resource.Drawable.Tree_ArrowDown : Resource.Drawable.Tree_ArrowRight);
			// Invisible still reserves the expander's space, so non-expandable rows stay aligned;
			// RemoveExpandButton uses Gone to drop that space entirely.
			expanderView.Visibility = node.IsExpandable ? ViewStates.Visible : ViewStates.Invisible;

			if (node.RemoveExpandButton) {
				expanderView.Visibility = ViewStates.Gone;
			}

			rightButtonContainer.Click += RightIconView_Click;

			return cellView;
		}

		/// <summary>
		/// Only the listed properties are refreshed live; any other node change appears only when
		/// the row is rebuilt. Each update is posted to the main thread because Android views may
		/// only be changed there, and this keeps the handler correct even when the node raises the
		/// event off the UI thread.
		/// </summary>
		private void ExtendedTreeNode_OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
			switch (e.PropertyName) {
				case nameof(Models.ExtendedTreeNode.Detail):
					Device.BeginInvokeOnMainThread(SetDetailViewText);
					break;
				case nameof(Models.ExtendedTreeNode.ShowSpinner):
					Device.BeginInvokeOnMainThread(SetSpinnerViewVisibility);
					break;
				case nameof(Models.ExtendedTreeNode.IsSelected):
					Device.BeginInvokeOnMainThread(SetAccessoryViewVisibility);
					break;
				case nameof(Models.ExtendedTreeNode.IsEnabled):
					Device.BeginInvokeOnMainThread(SetEnabled);
					break;
				case nameof(Models.ExtendedTreeNode.RightButtonText):
				case nameof(Models.ExtendedTreeNode.IsRightButtonEnabled):
					Device.BeginInvokeOnMainThread(SetRightButtonVisibility);
					break;
			}
		}

		private void SetAccessoryViewVisibility() {
			accessoryView.Visibility = node.IsSelected || node.Accessory == AccessoryType.DisclosureIndicator ? ViewStates.Visible : ViewStates.Gone;
		}

		private void SetSpinnerViewVisibility() {
			accessorySpinnerView.Visibility = node.ShowSpinner ? ViewStates.Visible : ViewStates.Gone;
		}

		private void SetTitleViewText() {
			// A null title becomes an empty string. Each range from GetSearchTextSpanRanges is
			// colored using Key as the span start and Value as the end, and ExclusiveExclusive
			// keeps the color from spreading to text inserted at either edge.
			var spannableTitle = new SpannableString(node.Title ?? string.Empty);
			var spanRanges = node.GetSearchTextSpanRanges();
			foreach (var range in spanRanges) {
				spannableTitle.SetSpan(
					new ForegroundColorSpan(node.SearchTextSpanColor.ToAndroid()),
					range.Key,
					range.Value,
					SpanTypes.ExclusiveExclusive
				);
			}

			titleTextView.SetText(spannableTitle, TextView.BufferType.Spannable);
		}

		private void SetDetailViewText() {
			detailTextView?.SetText(node.Detail, TextView.BufferType.Normal);
		}

		private void SetEnabled() {
			titleTextView?.SetTextColor(node.IsEnabled ? CalbedexColors.Black.ToAndroid() : CalbedexColors.GrayLighter.ToAndroid());
		}

		private void SetRightButtonVisibility() {
			// The text and the border share one color, darker when the button is enabled and
			// lighter when disabled; the 1 dp border is only restroked when the background is a
			// GradientDrawable.
			var rightButtonTextColor = node.IsRightButtonEnabled ? CalbedexColors.GrayDim.ToAndroid() : CalbedexColors.GrayLighter.ToAndroid();

			rightButtonContainer.Enabled = node.IsRightButtonEnabled;
			rightButton.SetTextColor(rightButtonTextColor);

			if (rightButtonContainerChild.Background is GradientDrawable rightButtonContainerDrawable) {
				rightButtonContainerDrawable.SetStroke(1.PixelsFromDp(), rightButtonTextColor);
			}

			rightButton.SetText(node.RightButtonText, TextView.BufferType.Normal);
			// Null or whitespace text hides the whole button container.
			rightButtonContainer.Visibility = string.IsNullOrWhiteSpace(node.RightButtonText) ? ViewStates.Gone : ViewStates.Visible;
		}

		private void RightIconView_Click(object sender, EventArgs e) {
			// Forwards with a null argument, and does nothing if no node is bound.
			node?.OnClicked(null);
		}
	}
}
