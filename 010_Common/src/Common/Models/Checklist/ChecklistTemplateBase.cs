using System.Collections.Generic;
using System.Linq;

namespace Common.Models.Checklist
{
    /// <summary>
    /// A checklist template: its type, name and the items a checklist of it is filled in with.
    /// </summary>
    public class ChecklistTemplateBase
    {
        public int ID { get; set; }
        public int TypeID { get; set; }
        public string Name { get; set; }
        public string Prefix { get; set; }
        public bool IsActive { get; set; }
        public bool IsLocationRequired { get; set; }
        public bool IsLocationActive { get; set; }
        public List<ChecklistTemplateItemBase> Items { get; set; } = new List<ChecklistTemplateItemBase>();

        /// <summary>
        /// The top-level items split into header fields and body rows, each in template order.
        /// </summary>
        public (List<ChecklistTemplateItemBase> header, List<ChecklistTemplateItemBase> body) GetItems()
        {
            var items = Items ?? new List<ChecklistTemplateItemBase>();
            return (items.Where(x => x.Type == TemplateItemType.Header).ToList(), items.Where(x => x.Type != TemplateItemType.Header).ToList());
        }

        public List<ChecklistTemplateItemBase> GetHeaderItems()
        {
            return GetItems().header;
        }

        /// <summary>
        /// Every item with the children of dynamic items after their parent (depth first).
        /// </summary>
        public List<ChecklistTemplateItemBase> GetItemsRecursively()
        {
            var result = new List<ChecklistTemplateItemBase>();
            AddRecursively(Items, result);
            return result;
        }

        static void AddRecursively(List<ChecklistTemplateItemBase> items, List<ChecklistTemplateItemBase> result)
        {
            if (items == null)
                return;
            foreach (var item in items)
            {
                result.Add(item);
                AddRecursively(item.Children, result);
            }
        }

        /// <summary>
        /// The URLs of every item's description files, each once.
        /// </summary>
        public List<string> GetFiles()
        {
            return GetItemsRecursively()
                .Where(x => x.DescriptionFiles != null)
                .SelectMany(x => x.DescriptionFiles)
                .Select(x => x.GetFileUrl())
                .Where(x => !string.IsNullOrEmpty(x))
                .Distinct()
                .ToList();
        }
    }
}
