/*
 * Covers TreeNode and TreeView. ItemsSource is a flat list of the visible nodes below Root,
 * without Root itself. OnExpand toggles a node's children, PerformSearch keeps matches plus their
 * ancestors, and clicks are reported on the root's DescendantClicked. Node builds a titled node
 * and attaches its children with AddChildren.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Controls.Tree;
using Field.Tests.Views;
using Xunit;

namespace Field.Tests.Controls
{
	public class TreeTests
	{
		public TreeTests()
		{
			FormsTestPlatform.Init();
		}

		static TreeNode Node(string title, params TreeNode[] children)
		{
			var node = new TreeNode { Title = title };
			node.AddChildren(children);
			return node;
		}

		static IEnumerable<string> Titles(TreeView view)
		{
			return ((IEnumerable<TreeNode>)view.ItemsSource).Select(x => x.Title);
		}

		[Fact]
		public void TreeViewShowsChildrenOnlyOfExpandedNodes()
		{
			var building = Node("Building", Node("Level 1", Node("Room 101")), Node("Level 2"));
			var root = Node("root", building);
			var view = new TreeView { Root = root };

			Assert.Equal(new[] { "Building" }, Titles(view));

			// OnExpand shows only direct children, so Room 101 stays hidden under the collapsed
			// Level 1. A second call collapses Building again.
			building.OnExpand();
			Assert.Equal(new[] { "Building", "Level 1", "Level 2" }, Titles(view));

			building.OnExpand();
			Assert.Equal(new[] { "Building" }, Titles(view));
		}

		[Fact]
		public void SearchShowsMatchesWithTheirAncestors()
		{
			var root = Node("root", Node("Building", Node("Level 1", Node("Room 101"), Node("Hall"))), Node("Site"));
			var view = new TreeView { Root = root };

			// "room" matches "Room 101" regardless of case. Its ancestors are shown so it can be
			// reached, while Hall and Site drop out.
			root.PerformSearch("room");
			Assert.Equal(new[] { "Building", "Level 1", "Room 101" }, Titles(view));

			// A null search restores the normal view, with Building collapsed as before.
			root.PerformSearch(null);
			Assert.Equal(new[] { "Building", "Site" }, Titles(view));
		}

		[Fact]
		public void ClicksAreReportedOnTheRootUnlessTheNodeIsDisabled()
		{
			var enabled = Node("Level 1");
			var disabled = new TreeNode { Title = "Level 2", IsEnabled = false };
			var root = Node("root", Node("Building", enabled, disabled));
			var clicked = new List<TreeNode>();
			root.DescendantClicked += (s, node) => clicked.Add(node);

			// Clicks are reported on the root two levels up, and the disabled node's click is not
			// reported.
			enabled.OnClicked(null);
			disabled.OnClicked(null);

			Assert.Equal(new[] { enabled }, clicked);
			// Level 1 sits two levels below root but has Depth 1, so the root's children count as
			// depth 0.
			Assert.Equal(1, enabled.Depth);
		}
	}
}
