using System.Collections.Generic;

namespace Common.Models.Checklist
{
    public static class ChecklistTemplateItemExtensions
    {
        /// <summary>
        /// The items in template order; with <paramref name="includeChildren"/> each item is
        /// followed by its children (the items a dynamic item repeats), at any depth.
        /// </summary>
        public static IEnumerable<ChecklistTemplateItemBase> Flatten(this IEnumerable<ChecklistTemplateItemBase> items, bool includeChildren)
        {
            if (items == null)
                yield break;
            foreach (var item in items)
            {
                yield return item;
                if (includeChildren && item?.Children != null)
                {
                    foreach (var child in item.Children.Flatten(true))
                        yield return child;
                }
            }
        }
    }
}
