using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Common.Extensions
{
    public static class CollectionsExtensions
    {
        /// <summary>
        /// True when both hold the same items, in any order (as many times each). Two nulls are
        /// equal; null and a list are not.
        /// </summary>
        public static bool UnorderedEqual<T>(this IEnumerable<T> first, IEnumerable<T> second)
        {
            if (first == null || second == null)
                return first == null && second == null;
            var counts = new Dictionary<T, int>();
            int nulls = 0;
            foreach (var item in first)
            {
                if (item == null)
                    nulls++;
                else
                    counts[item] = counts.TryGetValue(item, out var c) ? c + 1 : 1;
            }
            foreach (var item in second)
            {
                if (item == null)
                {
                    nulls--;
                    continue;
                }
                if (!counts.TryGetValue(item, out var c) || c == 0)
                    return false;
                counts[item] = c - 1;
            }
            return nulls == 0 && counts.Values.All(c => c == 0);
        }

        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
                action(item);
        }

        /// <summary>
        /// Splits the list into batches of at most <paramref name="batchSize"/>.
        /// </summary>
        public static IEnumerable<List<T>> Batch<T>(this IEnumerable<T> items, int batchSize)
        {
            var batch = new List<T>(batchSize);
            foreach (var item in items)
            {
                batch.Add(item);
                if (batch.Count >= batchSize)
                {
                    yield return batch;
                    batch = new List<T>(batchSize);
                }
            }
            if (batch.Count > 0)
                yield return batch;
        }

        /// <summary>
        /// Maps the items batch by batch (e.g. one server call for each 500 IDs) and joins the results.
        /// </summary>
        public static List<TResult> BatchMap<T, TResult>(this IEnumerable<T> items, int batchSize, Func<List<T>, IEnumerable<TResult>> map)
        {
            var results = new List<TResult>();
            foreach (var batch in items.Batch(batchSize))
                results.AddRange(map(batch) ?? Enumerable.Empty<TResult>());
            return results;
        }

        /// <summary>
        /// The items of a tree in depth-first order: each item, then its children (from
        /// <paramref name="children"/>) at any depth.
        /// </summary>
        public static IEnumerable<T> Flatten<T>(this IEnumerable<T> items, Func<T, IEnumerable<T>> children)
        {
            if (items == null)
                yield break;
            foreach (var item in items)
            {
                yield return item;
                foreach (var child in children(item).Flatten(children))
                    yield return child;
            }
        }

        /// <summary>
        /// Joins three sequences item by item; ends with the shortest.
        /// </summary>
        public static IEnumerable<TResult> Zip<T1, T2, T3, TResult>(this IEnumerable<T1> first, IEnumerable<T2> second, IEnumerable<T3> third, Func<T1, T2, T3, TResult> resultSelector)
        {
            return first.Zip(second, (a, b) => (a, b)).Zip(third, (ab, c) => resultSelector(ab.a, ab.b, c));
        }

        /// <summary>
        /// Adds the items to the queue's end, in order.
        /// </summary>
        public static void AddRange<T>(this Queue<T> queue, IEnumerable<T> items)
        {
            foreach (var item in items ?? Enumerable.Empty<T>())
                queue.Enqueue(item);
        }

        /// <summary>
        /// The items of an untyped sequence (a list view's ItemsSource) as a list; empty for null.
        /// </summary>
        public static List<object> GetList(this System.Collections.IEnumerable items)
        {
            return items?.Cast<object>().ToList() ?? new List<object>();
        }

        /// <summary>
        /// Runs the action on one batch after the other (e.g. a delete for each 50 IDs, so the IN
        /// clause stays short).
        /// </summary>
        public static void BatchForEach<T>(this IEnumerable<T> items, int batchSize, Action<List<T>> action)
        {
            foreach (var batch in items.Batch(batchSize))
                action(batch);
        }

        /// <summary>
        /// Runs the action on one batch after the other. Before each batch
        /// <paramref name="shouldStop"/> is asked: the batches go on only while it returns true.
        /// </summary>
        public static async Task BatchForEachAsync<T>(this IEnumerable<T> items, int batchSize, Func<bool> shouldStop, Func<List<T>, Task> action)
        {
            foreach (var batch in items.Batch(batchSize))
            {
                if (shouldStop != null && !shouldStop())
                    break;
                await action(batch);
            }
        }
    }
}
