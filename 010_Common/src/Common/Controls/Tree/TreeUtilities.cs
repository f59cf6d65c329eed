using System;
using System.Collections.Generic;
using System.Linq;

namespace Common.Controls.Tree
{
	public static class TreeUtilities
	{
		/// <summary>
		/// The nodes, and every node below them, that <paramref name="predicate"/> takes, parents
		/// before their children.
		/// </summary>
		public static List<T> GetItemsRecursively<T>(IEnumerable<T> nodes, Func<T, bool> predicate) where T : TreeNode
		{
			var result = new List<T>();
			foreach (var node in nodes ?? Enumerable.Empty<T>())
			{
				if (node == null)
					continue;
				if (predicate(node))
					result.Add(node);
				result.AddRange(GetItemsRecursively(node.Children.OfType<T>(), predicate));
			}
			return result;
		}
	}
}
