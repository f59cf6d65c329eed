using System.Collections.Generic;
using System.Linq;

namespace Common.BimEngine
{
    /// <summary>
    /// A named group of saved filters, possibly holding further groups.
    /// </summary>
    public class ElementFilterGroup
    {
        public string Name { get; set; }
        public int Type { get; set; }
        public List<ElementFilter3D> Filters { get; set; }
        public List<ElementFilterGroup> Children { get; set; }

        public bool IsEmpty => (Filters == null || Filters.Count == 0) && (Children == null || Children.All(c => c.IsEmpty));

        /// <summary>
        /// Every filter of the group and of its sub-groups, depth first: a group's own filters
        /// before those of its children.
        /// </summary>
        public static List<ElementFilter3D> Flatten(ElementFilterGroup group)
        {
            var result = new List<ElementFilter3D>();
            if (group != null)
            {
                Flatten(group, result);
            }
            return result;
        }

        /// <summary>
        /// The filters of all groups; null gives an empty list.
        /// </summary>
        public static List<ElementFilter3D> Flatten(IEnumerable<ElementFilterGroup> groups)
        {
            var result = new List<ElementFilter3D>();
            foreach (var group in groups ?? Enumerable.Empty<ElementFilterGroup>())
            {
                if (group != null)
                {
                    Flatten(group, result);
                }
            }
            return result;
        }

        static void Flatten(ElementFilterGroup group, List<ElementFilter3D> result)
        {
            if (group.Filters != null)
            {
                result.AddRange(group.Filters.Where(f => f != null));
            }
            foreach (var child in group.Children ?? new List<ElementFilterGroup>())
            {
                if (child != null)
                {
                    Flatten(child, result);
                }
            }
        }
    }
}
