/*
 * Renders a tree node row by inflating a fresh TreeViewCell layout on every call and filling it
 * from the TreeNode bound to the cell. Nodes with descendants show a bold title and a right or
 * down arrow for the collapsed or expanded state. Leaves show a normal title and no expand area.
 * Click handlers read the node field, which holds the node from the most recent GetCellCore call.
 */
using Common.Controls.Tree;
using Android.Views;
using Android.Content;
using Android.Widget;
using Xamarin.Forms.Platform.Android;
using System;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Common.Controls.TreeViewCell), typeof(Common.Droid.CustomRenderers.TreeViewCellRenderer))]

namespace Common.Droid.CustomRenderers {
	class TreeViewCellRenderer : CellRenderer {

		Common.Controls.TreeViewCell cell;
		TreeNode node;

		protected override View GetCellCore(Xamarin.Forms.Cell item, View convertView, ViewGroup parent, Context context) {
			node = (item as Common.Controls.TreeViewCell)?.BindingContext as TreeNode;
			var listView = (ListView)parent;
			listView.SetSelector(Resource.Drawable.selectable_item_background);
			// The selector is drawn over the row content.
			listView.SetDrawSelectorOnTop(true);

			var cellView = convertView;
			cellView = ((Android.App.Activity)context).LayoutInflater.Inflate(Resource.Layout.TreeViewCell, null);

			var indenterView = cellView.FindViewById<View>(Resource.Id.treeviewIndentView);
			var containerView = cellView.FindViewById<LinearLayout>(Resource.Id.treeviewContainer);
			var titleView = cellView.FindViewById<TextView>(Resource.Id.treeviewTitle);
			var expandContainerView = cellView.FindViewById<LinearLayout>(Resource.Id.treeviewExpandContainer);
			var expanderView = cellView.FindViewById<ImageView>(Resource.Id.treeviewExpandBtn);

			// when I do make arrow button to expand and collapse, 
			// I want original click version
			// if I make click event in expand view, this will expand
			// but container view set not dump event, so it will display node select popup
			if (node.DescendantIncluded) {
				expandContainerView.Click += OnExpand;
				containerView.Click += OnClicked;
			}
			else {
				containerView.Click += OnClicked;
			}

			if (titleView != null){
				titleView.Text = node.Title;
			}

			if (indenterView != null){
				// IndentWidth is truncated to whole dp before conversion; for example, 12.7
				// becomes 12 dp.
				indenterView.LayoutParameters.Width = Common.Droid.Utilities.Utils.PixelsFromDp((int)node.IndentWidth);
			}

			if (expanderView != null){
				if (node.DescendantIncluded) {
					titleView.SetTypeface(null, Android.Graphics.TypefaceStyle.Bold);
					if (node.IsExpanded) {
						expanderView.SetImageResource(Resource.Drawable.Tree_ArrowDown);
					}else{
						expanderView.SetImageResource(Resource.Drawable.Tree_ArrowRight);
					}
				}else{
					titleView.SetTypeface(null, Android.Graphics.TypefaceStyle.Normal);
					// Gone removes the expand area from the layout, so a leaf's title can use that
					// space.
					expandContainerView.Visibility = ViewStates.Gone;
				}
			}
			
			return cellView;
		}

		private void OnClicked(object sender, EventArgs e){
			// Uses the node field, not the sender, to find which node was tapped, and passes null
			// to its click handler.
			node.OnClicked(null);
		}

		private void OnExpand(object sender, EventArgs e){
			node.OnExpand();
		}
	}
}
