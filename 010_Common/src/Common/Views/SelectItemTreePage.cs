/*
 * Hangs the given nodes under a root TreeNode, which drives search, tree walks and clicks. The
 * search bar filters through PerformSearch. A tapped row goes to the node's OnClicked, and the
 * root's DescendantClicked handler then decides whether to report a selection or to expand the
 * node. _multiSelect is the one shared mode flag: SetMultiSelect updates the Done button, the
 * toggle label and every ExtendedTreeNode's AllowSingleSelectionOnly together. The layout is a
 * four-row grid (title, search, tree, buttons) inside a frame that is either a rounded card or
 * fills the screen, depending on the configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Controls;
using Common.Controls.Form;
using Common.Controls.Tree;
using Common.Models;
using Common.Utilities;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace Common.Views
{
	/// <summary>
	/// A popup (or full-screen popup) showing a tree of nodes to pick from, with a search bar. In
	/// single mode tapping a selectable node raises ItemsSelected with that node; in multi mode taps
	/// select nodes and Done raises ItemsSelected with the selected ones, in tree order. Nodes that
	/// can't be selected open or close when tapped. The caller closes the popup.
	/// </summary>
	public class SelectItemTreePage : ExtendedPopupPage
	{
		public event EventHandler<List<ExtendedTreeNode>> ItemsSelected;

		/// <summary>
		/// Parent of the caller's nodes. Search, the selection walk, the mode flag update and click
		/// handling all start here.
		/// </summary>
		readonly TreeNode _root;
		readonly Button _doneButton;
		readonly Button _toggleButton;
		/// <summary>
		/// Current mode. Only SetMultiSelect writes it, which keeps the buttons and the nodes in
		/// step with it.
		/// </summary>
		bool _multiSelect;

		public SelectItemTreePage(string title, List<ExtendedTreeNode> nodes, SelectItemTreePageConfiguration configuration = null)
		{
			configuration = configuration ?? new SelectItemTreePageConfiguration();

			_root = new TreeNode();
			// A null list gives an empty tree.
			_root.AddChildren((nodes ?? new List<ExtendedTreeNode>()).Cast<TreeNode>());
			_root.DescendantClicked += Root_DescendantClicked;

			var titleLabel = new Label { Text = title, FontAttributes = FontAttributes.Bold, FontSize = 17, Padding = new Thickness(16, 16, 16, 8) };

			var searchBar = new SearchBar { Placeholder = L.T("Search") };
			// Every change of the text reruns the search from the root with the new text.
			searchBar.TextChanged += (s, e) => _root.PerformSearch(e.NewTextValue);

			var tree = new TreeView
			{
				ItemTemplate = new DataTemplate(CreateNodeCell),
				HasUnevenRows = true,
				Root = _root,
			};
			tree.ItemTapped += (s, e) =>
			{
				// The list's own highlight is cleared, because the check mark on each row shows
				// which nodes are selected.
				tree.SelectedItem = null;
				(e.Item as TreeNode)?.OnClicked(this);
			};

			var cancelButton = new Button { Text = L.T("Cancel") };
			// Cancel closes the popup without raising ItemsSelected.
			cancelButton.Clicked += async (s, e) => await Navigation.PopPopupAsync();
			_toggleButton = new Button { IsVisible = configuration.AllowToggleBetweenMultiSingleLeafSelection };
			_toggleButton.Clicked += (s, e) => SetMultiSelect(!_multiSelect);
			_doneButton = new Button { Text = L.T("Done"), FontAttributes = FontAttributes.Bold };
			// Visible only in multi mode. It reports GetSelectedNodes, which may be an empty list.
			_doneButton.Clicked += (s, e) => ItemsSelected?.Invoke(this, GetSelectedNodes());

			var grid = new Grid
			{
				RowSpacing = 0,
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Star },
					new RowDefinition { Height = GridLength.Auto },
				},
			};
			grid.Children.Add(titleLabel, 0, 0);
			grid.Children.Add(searchBar, 0, 1);
			grid.Children.Add(tree, 0, 2);
			grid.Children.Add(new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.End,
				Padding = new Thickness(8),
				Children = { _toggleButton, cancelButton, _doneButton },
			}, 0, 3);

			// Any style other than Popup gives a full-screen frame with no corners, no shadow and
			// no margin.
			var popup = configuration.PresentationStyle == PresentationStyle.Popup;
			Content = new Frame
			{
				Padding = 0,
				CornerRadius = popup ? 8 : 0,
				HasShadow = popup,
				Margin = popup ? new Thickness(24, 48) : new Thickness(0),
				BackgroundColor = Color.White,
				Content = grid,
			};

			// Multi mode is chosen only when toggling is allowed and more than one node comes
			// already selected: two preselected nodes start in multi mode, one starts in single
			// mode. The call runs in every case because it is what gives the toggle its text and
			// sets every node's flag.
			SetMultiSelect(configuration.AllowToggleBetweenMultiSingleLeafSelection && GetSelectedNodes().Count > 1);
		}

		void SetMultiSelect(bool multiSelect)
		{
			_multiSelect = multiSelect;
			_doneButton.IsVisible = multiSelect;
			_toggleButton.Text = multiSelect ? L.T("Select one") : L.T("Select multiple");
			// Only ExtendedTreeNodes carry the flag; other nodes are passed over.
			_root.ForEach(node =>
			{
				if (node is ExtendedTreeNode extended)
				{
					extended.AllowSingleSelectionOnly = !multiSelect;
				}
			});
		}

		void Root_DescendantClicked(object sender, TreeNode node)
		{
			// A tap never expands a selectable node, even one with children. For such nodes the
			// expander button is the only way to open them.
			if (node is ExtendedTreeNode extended && extended.IsSelectable)
			{
				// In single mode the node is reported only if it is selected at this point, so a
				// tap that leaves it unselected reports nothing. Multi mode reports nothing here
				// and waits for Done.
				if (!_multiSelect && extended.IsSelected)
				{
					ItemsSelected?.Invoke(this, new List<ExtendedTreeNode> { extended });
				}
				return;
			}
			node.OnExpand();
		}

		List<ExtendedTreeNode> GetSelectedNodes()
		{
			var selected = new List<ExtendedTreeNode>();
			_root.ForEach(node =>
			{
				if (node is ExtendedTreeNode extended && extended.IsSelected)
				{
					selected.Add(extended);
				}
			});
			return selected;
		}

		/// <summary>
		/// Row of a node: indented title and detail, an expander for nodes with children and a check
		/// mark for selected nodes.
		/// </summary>
		static object CreateNodeCell()
		{
			var expander = new Button { WidthRequest = 32, Padding = 0, BackgroundColor = Color.Transparent };
			expander.SetBinding(Button.TextProperty, nameof(TreeNode.IsExpanded), converter: new ExpanderTextConverter());
			expander.SetBinding(VisualElement.IsVisibleProperty, nameof(TreeNode.IsExpandable));
			// The node is read from the button's BindingContext at click time because the same
			// template builds rows for many nodes.
			expander.Clicked += (s, e) => ((s as BindableObject)?.BindingContext as TreeNode)?.OnExpand();

			var title = new Label { VerticalTextAlignment = TextAlignment.Center };
			title.SetBinding(Label.TextProperty, nameof(TreeNode.Title));
			var detail = new Label { FontSize = 12, TextColor = Color.Gray };
			detail.SetBinding(Label.TextProperty, nameof(ExtendedTreeNode.Detail));
			var check = new Label { Text = "✓", TextColor = Color.FromHex("#0A7BC2"), VerticalTextAlignment = TextAlignment.Center };
			check.SetBinding(VisualElement.IsVisibleProperty, nameof(ExtendedTreeNode.IsSelected));

			var row = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness(8, 6),
				Children =
				{
					expander,
					new StackLayout { Spacing = 0, HorizontalOptions = LayoutOptions.FillAndExpand, Children = { title, detail } },
					check,
				},
			};
			// IndentWidth replaces the fixed padding set above: an indent of 20 gives
			// Thickness(28, 6, 8, 6).
			row.SetBinding(Xamarin.Forms.Layout.PaddingProperty, nameof(TreeNode.IndentWidth), converter: new IndentConverter());
			// Disabled nodes are drawn at 0.4 opacity and enabled ones at 1.
			row.SetBinding(VisualElement.OpacityProperty, nameof(TreeNode.IsEnabled), converter: new EnabledOpacityConverter());
			return new ViewCell { View = row };
		}

		class ExpanderTextConverter : IValueConverter
		{
			public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
				=> value is bool expanded && expanded ? "▾" : "▸";

			public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
				=> null;
		}

		class IndentConverter : IValueConverter
		{
			public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
				=> new Thickness(8 + (value is double indent ? indent : 0), 6, 8, 6);

			public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
				=> null;
		}

		class EnabledOpacityConverter : IValueConverter
		{
			public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
				=> value is bool enabled && !enabled ? 0.4 : 1.0;

			public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
				=> null;
		}
	}
}
