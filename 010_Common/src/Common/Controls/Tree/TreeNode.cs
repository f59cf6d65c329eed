using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.ViewModels;

namespace Common.Controls.Tree
{
	/// <summary>
	/// A node of the tree a <see cref="TreeView"/> shows. The root itself is not shown; below it a
	/// node's children are shown while it is expanded, or while a search is on and they match it.
	/// Changes anywhere in the tree are reported on the root (<see cref="TreeChanged"/>), and so are
	/// clicks (<see cref="DescendantClicked"/>).
	/// </summary>
	public class TreeNode : BindableViewModel
	{
		/// <summary>
		/// Indentation per level, in dp.
		/// </summary>
		public static double IndentPerLevel = 20;

		/// <summary>
		/// Raised on the root when a node was expanded or collapsed, added, or a search changed what shows.
		/// </summary>
		public event EventHandler TreeChanged;

		/// <summary>
		/// Raised on the root with the node that was clicked.
		/// </summary>
		public event EventHandler<TreeNode> DescendantClicked;

		public TreeNode Parent { get; private set; }
		public List<TreeNode> Children { get; } = new List<TreeNode>();

		string _Title;
		public string Title
		{
			get { return _Title; }
			set { _Title = value; OnPropertyChanged(); }
		}

		bool _IsExpanded;
		public bool IsExpanded
		{
			get { return _IsExpanded; }
			set
			{
				if (_IsExpanded == value)
					return;
				_IsExpanded = value;
				OnPropertyChanged();
				Root.RaiseTreeChanged();
			}
		}

		bool _IsEnabled = true;
		public bool IsEnabled
		{
			get { return _IsEnabled; }
			set { _IsEnabled = value; OnPropertyChanged(); }
		}

		/// <summary>
		/// Whether the node matches the current search or has a descendant that does.
		/// </summary>
		public bool MatchesCurrentSearch { get; private set; } = true;

		/// <summary>
		/// The search the tree is filtered by; kept on the root.
		/// </summary>
		public string CurrentSearchString
		{
			get { return IsTreeRoot ? _CurrentSearchString : Root.CurrentSearchString; }
		}
		string _CurrentSearchString;

		public TreeNode Root
		{
			get { return Parent == null ? this : Parent.Root; }
		}

		public bool IsTreeRoot
		{
			get { return Parent == null; }
		}

		public bool IsLeaf
		{
			get { return Children.Count == 0; }
		}

		bool? _DescendantIncluded;

		/// <summary>
		/// Whether the node's children are offered (drawn with an expander): by default when it has
		/// children; set false to keep a node that has children closed (a disabled level).
		/// </summary>
		public bool DescendantIncluded
		{
			get { return _DescendantIncluded ?? Children.Count > 0; }
			set { _DescendantIncluded = value; OnPropertyChanged(); OnPropertyChanged(nameof(IsExpandable)); }
		}

		public virtual bool IsExpandable
		{
			get { return DescendantIncluded; }
		}

		/// <summary>
		/// 0 for the root's children, one more per level below.
		/// </summary>
		public int Depth
		{
			get { return Parent == null ? -1 : Parent.Depth + 1; }
		}

		public double IndentWidth
		{
			get { return Math.Max(0, Depth) * IndentPerLevel; }
		}

		public void AddChild(TreeNode child)
		{
			if (child == null)
				return;
			child.Parent = this;
			Children.Add(child);
			Root.RaiseTreeChanged();
		}

		public void AddChildren(IEnumerable<TreeNode> children)
		{
			foreach (var child in children ?? Enumerable.Empty<TreeNode>())
			{
				child.Parent = this;
				Children.Add(child);
			}
			Root.RaiseTreeChanged();
		}

		public void RemoveChild(TreeNode child)
		{
			if (Children.Remove(child))
			{
				child.Parent = null;
				Root.RaiseTreeChanged();
			}
		}

		/// <summary>
		/// The expander: toggles the node open or closed.
		/// </summary>
		public virtual void OnExpand()
		{
			if (IsExpandable)
				IsExpanded = !IsExpanded;
		}

		/// <summary>
		/// A tap on the node: reported on the root unless the node is disabled.
		/// </summary>
		public virtual void OnClicked(object sender = null)
		{
			if (!IsEnabled)
				return;
			Root.DescendantClicked?.Invoke(Root, this);
		}

		/// <summary>
		/// Runs the action on every node below this one, parents before children.
		/// </summary>
		public void ForEach(Action<TreeNode> action)
		{
			foreach (var child in Children.ToList())
			{
				action(child);
				child.ForEach(action);
			}
		}

		/// <summary>
		/// Whether this node itself matches the search text (its title contains it, in any case).
		/// </summary>
		protected virtual bool MatchesSearch(string searchString)
		{
			return Title?.IndexOf(searchString, StringComparison.CurrentCultureIgnoreCase) >= 0;
		}

		/// <summary>
		/// Filters the tree: a node shows when it or a descendant matches; while searching, nodes
		/// with a matching descendant show their children. An empty search shows everything again.
		/// </summary>
		public virtual Task PerformSearch(string searchString)
		{
			var root = Root;
			root._CurrentSearchString = string.IsNullOrWhiteSpace(searchString) ? null : searchString.Trim();
			root.UpdateSearchMatch(root._CurrentSearchString);
			root.RaiseTreeChanged();
			return Task.CompletedTask;
		}

		bool UpdateSearchMatch(string searchString)
		{
			var childMatches = false;
			foreach (var child in Children)
				childMatches |= child.UpdateSearchMatch(searchString);

			MatchesCurrentSearch = searchString == null || childMatches || (!IsTreeRoot && MatchesSearch(searchString));
			return MatchesCurrentSearch;
		}

		/// <summary>
		/// The nodes below this one that are shown, in order.
		/// </summary>
		public List<TreeNode> GetVisibleDescendants()
		{
			var list = new List<TreeNode>();
			AddVisibleDescendants(list);
			return list;
		}

		void AddVisibleDescendants(List<TreeNode> list)
		{
			var searching = CurrentSearchString != null;
			foreach (var child in Children)
			{
				if (!child.MatchesCurrentSearch)
					continue;
				list.Add(child);
				if (child.IsExpanded || (searching && child.Children.Any(x => x.MatchesCurrentSearch)))
					child.AddVisibleDescendants(list);
			}
		}

		protected void RaiseTreeChanged()
		{
			TreeChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}
