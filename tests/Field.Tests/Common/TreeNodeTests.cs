using Common.Controls.Tree;
using Xunit;

namespace Field.Tests.CommonLibrary
{
	public class TreeNodeTests
	{
		[Fact]
		public void ANodeWhoseDescendantsAreLeftOutCannotBeOpened()
		{
			// The drawing tree leaves the drawings of a disabled level out: it keeps its children
			// but offers no expander, and tapping the expander opens nothing.
			var root = new TreeNode();
			var level = new TreeNode { Title = "Level 1" };
			root.AddChild(level);
			level.AddChild(new TreeNode { Title = "Plan" });
			Assert.True(level.IsExpandable);

			level.DescendantIncluded = false;
			level.OnExpand();

			Assert.False(level.IsExpandable);
			Assert.False(level.IsExpanded);
			Assert.DoesNotContain(level.Children[0], root.GetVisibleDescendants());
		}
	}
}
