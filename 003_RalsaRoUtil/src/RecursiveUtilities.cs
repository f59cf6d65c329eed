/*
 * Generic depth-first tree helpers, where the caller supplies a function returning each node's
 * children. ToList and Where collect nodes through ForEach, and First searches in pre- or
 * post-order. Select maps bottom-up, while Count and Depth aggregate over the tree. pruneTree
 * removes non-matching nodes by mutating the children lists in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalsaRo.Util
{
    public static class RecursiveUtilities
    {
        public static List<T> ToList<T>(IEnumerable<T> rootNodes, Func<T, IEnumerable<T>> childrenFunction) where T : class
        {
            return Where(rootNodes, childrenFunction, x => true);
        }

        /// <summary>
        /// Returns null for null roots but an empty list when nothing matches; nodes are added in
        /// pre-order.
        /// </summary>
        public static List<T> Where<T>(IEnumerable<T> rootNodes, Func<T, IEnumerable<T>> childrenFunction, Func<T, bool> condition) where T : class
        {
            if (rootNodes == null) return null;
            var result = new List<T>();
            ForEach(rootNodes, childrenFunction, x => { if (condition(x)) result.Add(x); });
            return result;
        }

        /// <summary>
        /// With topDown a parent is tested before its children, otherwise after them; null means no
        /// match.
        /// </summary>
        public static T First<T>(IEnumerable<T> rootNodes, Func<T, IEnumerable<T>> childrenFunction, Func<T, bool> condition, bool topDown = true) where T : class
        {
            if (rootNodes == null) return null;
            foreach (var node in rootNodes)
            {
                if (topDown && condition(node))
                    return node;
                var found = First(childrenFunction(node), childrenFunction, condition, topDown);
                if (found != null)
                    return found;
                if (!topDown && condition(node))
                    return node;
            }
            return null;
        }

        /// <summary>
        /// A null children result counts as no children, since the recursive call returns at once
        /// on null.
        /// </summary>
        public static void ForEach<T>(IEnumerable<T> rootNodes, Func<T, IEnumerable<T>> childrenFunction, Action<T> action, bool topDown = true) where T : class
        {
            if (rootNodes == null) return;
            foreach (var node in rootNodes)
            {
                if (topDown)
                    action(node);
                ForEach(childrenFunction(node), childrenFunction, action, topDown);
                if (!topDown)
                    action(node);
            }
        }

        /// <summary>
        /// Children are mapped first and their results are handed to mapFunction with the parent. A
        /// leaf therefore receives an empty list, or null if childrenFunction returned null.
        /// </summary>
        public static List<TNew> Select<TOld, TNew>(IEnumerable<TOld> nodes, Func<TOld, IEnumerable<TOld>> childrenFunction, Func<TOld, List<TNew>, TNew> mapFunction)
        {
            if (nodes == null) return null;
            var results = new List<TNew>();
            foreach (var node in nodes)
            {
                var selectedChildren = Select(childrenFunction(node), childrenFunction, mapFunction);
                var selected = mapFunction(node, selectedChildren);
                results.Add(selected);
            }
            return results;
        }

        /// <summary>
        /// Counts leaves only: a node with children contributes its children's leaf count, not
        /// itself, so a root with two leaf children gives 2. childrenFunction must not return null
        /// here.
        /// </summary>
        public static int Count<T>(IEnumerable<T> nodes, Func<T, IEnumerable<T>> childrenFunction)
        {
            return nodes
                .Select(node =>
                {
                    var children = childrenFunction(node);
                    return children.Count() == 0 ? 1 : Count(children, childrenFunction);
                })
                .Aggregate(0, (result, count) => result + count);
        }

        public static int Depth<T>(IEnumerable<T> nodes, Func<T, IEnumerable<T>> childrenFunction)
        {
            // The root level counts as 1, so root → child → grandchild gives 3; an empty sequence
            // also gives 1.
            return DepthInternal(nodes, childrenFunction, depth: 1);
        }

        static int DepthInternal<T>(IEnumerable<T> nodes, Func<T, IEnumerable<T>> childrenFunction, int depth)
        {
            return nodes
                .Aggregate(depth, (deepestDepth, node) =>
                {
                    var children = childrenFunction(node);
                    int currentDepth = (children.Count() == 0) ? depth : DepthInternal(children, childrenFunction, depth + 1);
                    return (deepestDepth > currentDepth) ? deepestDepth : currentDepth;
                });
        }

        public static List<T> pruneTree<T>(List<T> nodes, Func<T, List<T>> childrenFunction, Func<T, bool> condition)
        {
            if (nodes == null)
                return null;
            if (nodes.Count == 0)
                return new List<T>();

            // The query is lazy, so condition runs once during the pruning loop and again in
            // ToList, testing each root twice.
            var filteredList = nodes.Where(x => condition(x));

            foreach (var node in filteredList) // Needed for when a non-cube node of highest level does not fullfill the condition
            {
                pruneTreeInternal(node, childrenFunction, condition);
            }

            return filteredList.ToList();
        }

        static void pruneTreeInternal<T>(T node, Func<T, List<T>> childrenFunction, Func<T, bool> condition)
        {
            var children = childrenFunction(node);

            if (children == null)
                return;

            // Iterates a copy so removals from the live list do not break enumeration; a removed
            // child's subtree is not visited.
            foreach (var child in new List<T>(children))
            {
                if (!condition(child))
                {
                    int index = children.IndexOf(child);
                    children.RemoveAt(index);
                    continue;
                }
                pruneTreeInternal(child, childrenFunction, condition);
            }
        }
    }
}
