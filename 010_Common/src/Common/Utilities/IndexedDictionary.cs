using System.Collections.Generic;
using System.Linq;

namespace Common.Utilities
{
    /// <summary>
    /// A dictionary that keeps its entries in the order they were added, so each key has an index
    /// (e.g. attachment number by attachment hash).
    /// </summary>
    public class IndexedDictionary<TKey, TValue>
    {
        private readonly List<TKey> _keys = new List<TKey>();
        private readonly Dictionary<TKey, TValue> _values = new Dictionary<TKey, TValue>();
        private readonly Dictionary<TKey, int> _indices = new Dictionary<TKey, int>();

        public int Count => _keys.Count;

        public TValue this[TKey key] => _values[key];

        /// <summary>
        /// Adds the entry at the end; throws for a key already present, like a dictionary.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            _values.Add(key, value);
            _indices.Add(key, _keys.Count);
            _keys.Add(key);
        }

        public bool ContainsKey(TKey key) => _values.ContainsKey(key);

        /// <summary>
        /// The position of the key in adding order; -1 when absent.
        /// </summary>
        public int GetIndexOfKey(TKey key) => _indices.TryGetValue(key, out var index) ? index : -1;

        public IEnumerable<TKey> Keys() => _keys;

        public IEnumerable<TValue> Values() => _keys.Select(k => _values[k]);
    }
}
