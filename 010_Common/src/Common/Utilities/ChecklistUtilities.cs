using System.Collections.Generic;
using System.Linq;
using Common.Controls;
using Common.Models.Checklist;

namespace Common.Utilities
{
    public static class ChecklistUtilities
    {
        /// <summary>
        /// A segmented control holds at most this many options, and their texts together at most
        /// <see cref="MaximumSegmentedTextLength"/> characters; larger lists are shown as a list.
        /// </summary>
        public const int MaximumSegmentedOptions = 4;
        public const int MaximumSegmentedTextLength = 32;

        /// <summary>
        /// The kind of value an item of the template type holds.
        /// </summary>
        public static ChecklistItemDataType ToDataType(TemplateItemType itemType, TemplateValueType valueType)
        {
            if (itemType == TemplateItemType.Header)
                return ChecklistItemDataType.Header;
            switch (valueType)
            {
                case TemplateValueType.Attachment:
                    return ChecklistItemDataType.Attachment;
                case TemplateValueType.Signature:
                    return ChecklistItemDataType.Signature;
                case TemplateValueType.Photo:
                    return ChecklistItemDataType.Photo;
                default:
                    return ChecklistItemDataType.Body;
            }
        }

        /// <summary>
        /// Gives a new item its template's default value; for a list, the default is the selected key.
        /// </summary>
        public static void SetDefaultValue(ChecklistTemplateItemBase templateItem, ChecklistItemBase item)
        {
            if (string.IsNullOrEmpty(templateItem?.DefaultValue) || item == null)
                return;
            item.Value = templateItem.DefaultValue;
            if (templateItem.ListItems?.Any() == true)
                item.ListSelectionValues = new List<string> { templateItem.DefaultValue };
        }

        /// <summary>
        /// The name of the n-th copy (counted from 1) of a repeatable section, e.g. "Concrete 2".
        /// </summary>
        public static string GetDynamicInstanceName(string name, int index)
        {
            return $"{name} {index}";
        }

        /// <summary>
        /// One detail of a checklist line, "label: value"; null for no value, so that joining
        /// leaves it out.
        /// </summary>
        public static string GetDetailItem(string label, string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;
            return string.IsNullOrWhiteSpace(label) ? value : label + ": " + value;
        }

        /// <summary>
        /// The details a checklist's line in a list shows: "name: value" for each of the given
        /// template items that has a value in the checklist, in the items' order.
        /// </summary>
        public static List<string> GetChecklistDetail(ChecklistManagerBase checklistManager, IEnumerable<ChecklistTemplateItemBase> items, ChecklistBase checklist)
        {
            var details = new List<string>();
            if (checklistManager == null || checklist == null || items == null)
                return details;
            foreach (var item in items)
            {
                var valueItem = checklistManager.GetValueItem(item, checklist, null, false);
                var detail = GetDetailItem(item.Name, valueItem == null ? null : checklistManager.GetDisplayValue(item, valueItem, false));
                if (detail != null)
                    details.Add(detail);
            }
            return details;
        }

        /// <summary>
        /// True when the options fit a segmented control (see <see cref="MaximumSegmentedOptions"/>).
        /// </summary>
        public static bool CanShowSegmentedControl(List<SegmentedControlOption> options)
        {
            return options != null
                && options.Count > 0
                && options.Count <= MaximumSegmentedOptions
                && options.Sum(o => o.Text?.Length ?? 0) <= MaximumSegmentedTextLength;
        }
    }
}
