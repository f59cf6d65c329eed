using System;
using Xamarin.Forms;

namespace Common.Controls.Tree
{
	/// <summary>
	/// A list of the shown nodes of <see cref="Root"/>, kept up to date as nodes are expanded,
	/// collapsed, added or searched. A tapped row's selection is cleared once it is handled, so
	/// each tap of a row (the same one again too) reaches ItemSelected.
	/// </summary>
	public class TreeView : ListView
	{
		public static readonly BindableProperty RootProperty =
			BindableProperty.Create(nameof(Root), typeof(TreeNode), typeof(TreeView), null,
				propertyChanged: (b, o, n) => ((TreeView)b).OnRootChanged((TreeNode)o, (TreeNode)n));

		public static readonly BindableProperty ScrollDisabledProperty =
			BindableProperty.Create(nameof(ScrollDisabled), typeof(bool), typeof(TreeView), false);

		public static readonly BindableProperty AccountForSafeAreaProperty =
			BindableProperty.Create(nameof(AccountForSafeArea), typeof(bool), typeof(TreeView), false);

		/// <summary>
		/// Raised when the user pulled the list to refresh it.
		/// </summary>
		public event EventHandler PulledToRefresh;

		public TreeNode Root
		{
			get { return (TreeNode)GetValue(RootProperty); }
			set { SetValue(RootProperty, value); }
		}

		public bool ScrollDisabled
		{
			get { return (bool)GetValue(ScrollDisabledProperty); }
			set { SetValue(ScrollDisabledProperty, value); }
		}

		public bool AccountForSafeArea
		{
			get { return (bool)GetValue(AccountForSafeAreaProperty); }
			set { SetValue(AccountForSafeAreaProperty, value); }
		}

		public TreeView()
		{
			ItemTemplate = new DataTemplate(typeof(TreeViewCell));
			Refreshing += (s, e) => PulledToRefresh?.Invoke(this, EventArgs.Empty);
			ItemTapped += (s, e) => SelectedItem = null;
		}

		void OnRootChanged(TreeNode oldRoot, TreeNode newRoot)
		{
			if (oldRoot != null)
				oldRoot.TreeChanged -= Root_TreeChanged;
			if (newRoot != null)
				newRoot.TreeChanged += Root_TreeChanged;
			UpdateItems();
		}

		void Root_TreeChanged(object sender, EventArgs e)
		{
			UpdateItems();
		}

		void UpdateItems()
		{
			ItemsSource = Root?.GetVisibleDescendants();
		}

		public void ScrollToItem(object item, ScrollToPosition position, bool animated)
		{
			if (item != null)
				ScrollTo(item, position, animated);
		}
	}
}
