using System.Collections.Generic;

namespace BimServer.Shared.Lucene
{
    /// <summary>
    /// One property field of the element index: the property's name and the distinct values the
    /// elements have for it, sorted.
    /// </summary>
    public class LuceneField
    {
        public string Name { get; set; }
        public List<string> Values { get; set; }
    }
}
