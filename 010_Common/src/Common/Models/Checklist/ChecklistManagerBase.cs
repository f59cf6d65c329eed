using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Common.Controls;
using Xamarin.Forms;

namespace Common.Models.Checklist
{
    /// <summary>
    /// Holds a checklist with its template and answers what the checklist pages ask: which items
    /// are shown (conditional and dynamic items), the value item of a template item, how a value
    /// is displayed, and which photos and documents belong to an item. The app's subclass loads
    /// checklist and template.
    /// </summary>
    public abstract class ChecklistManagerBase
    {
        public int ChecklistID { get; protected set; }

        public ChecklistBase Checklist { get; protected set; }

        public ChecklistTemplateBase Template { get; protected set; }

        /// <summary>
        /// The photos and documents attached to the checklist's items while it is edited.
        /// </summary>
        public List<ChecklistPhoto> ChecklistPhotos { get; set; } = new List<ChecklistPhoto>();

        public virtual bool IsLoadingTemplates => false;

        public virtual bool AllowDynamicItemAttachments => false;

        public abstract Task LoadChecklistAsync(bool getFromCache);

        public abstract Task LoadTemplateAsync();

        public abstract ChecklistItemBase CreateNewChecklistItem();

        public abstract void SaveRecovery(BimSelectionBase locationBase, bool savePhotos, bool isCreatedFromPlanned2D3DRegistration = false);

        public virtual bool CanEditItem(ChecklistTemplateItemBase templateItem)
        {
            return true;
        }

        /// <summary>
        /// The value item of templateItem (for one copy of a dynamic item: dynamicInstanceID);
        /// a missing one is created, with the template's default value when setDefaultValue, and
        /// added to the checklist.
        /// </summary>
        public virtual ChecklistItemBase GetValueItem(ChecklistTemplateItemBase templateItem, ChecklistBase checklist, string dynamicInstanceID = null, bool setDefaultValue = true)
        {
            if (templateItem == null || checklist == null)
                return null;
            checklist.Items = checklist.Items ?? new List<ChecklistItemBase>();
            var item = checklist.Items.FirstOrDefault(x => x.Key == templateItem.Key && SameInstance(x.DynamicInstanceID, dynamicInstanceID));
            if (item != null)
                return item;

            item = CreateNewChecklistItem();
            item.Key = templateItem.Key;
            item.DynamicInstanceID = dynamicInstanceID;
            item.Guid = System.Guid.NewGuid().ToString();
            item.DataTypeEnum = templateItem.Type == TemplateItemType.Header ? ChecklistItemDataType.Header : ChecklistItemDataType.Body;
            if (templateItem.ValueType == TemplateValueType.Signature)
                item.DataTypeEnum = ChecklistItemDataType.Signature;
            if (setDefaultValue && !string.IsNullOrEmpty(templateItem.DefaultValue))
            {
                item.Value = templateItem.DefaultValue;
                if (templateItem.IsMultiSelect())
                    item.ListSelectionValues = templateItem.DefaultValue.Split(',').Select(x => x.Trim()).Where(x => x.Length > 0).ToList();
            }
            checklist.Items.Add(item);
            return item;
        }

        static bool SameInstance(string a, string b)
        {
            return string.IsNullOrEmpty(a) ? string.IsNullOrEmpty(b) : a == b;
        }

        /// <summary>
        /// The value as text for lists and summaries: list keys become their names, dates are
        /// formatted, colours give their name (or the icon file name with colorAsFilename).
        /// </summary>
        public virtual string GetDisplayValue(ChecklistTemplateItemBase templateItem, ChecklistItemBase valueItem, bool colorAsFilename = true)
        {
            if (templateItem == null || valueItem == null)
                return string.Empty;

            switch (templateItem.ValueType)
            {
                case TemplateValueType.List:
                case TemplateValueType.Person:
                case TemplateValueType.Company:
                    return ListValue(templateItem, valueItem.Value);
                case TemplateValueType.MultiSelectList:
                case TemplateValueType.MultiSelectPerson:
                    var keys = valueItem.ListSelectionValues ?? (valueItem.Value?.Split(',').Select(x => x.Trim()).ToList() ?? new List<string>());
                    return string.Join(", ", keys.Where(x => !string.IsNullOrEmpty(x)).Select(x => ListValue(templateItem, x)));
                case TemplateValueType.RGY:
                case TemplateValueType.RG:
                case TemplateValueType.ColorRGYPickerValue:
                    return ColorValue(valueItem.Value, colorAsFilename);
                case TemplateValueType.Date:
                    return valueItem.DateValue?.ToString("d", CultureInfo.CurrentCulture) ?? string.Empty;
                case TemplateValueType.DateTime:
                    return valueItem.DateTimeValue?.ToString("g", CultureInfo.CurrentCulture) ?? string.Empty;
                case TemplateValueType.SafetyCount:
                    return valueItem.SafetyCountValue == null ? string.Empty : valueItem.SafetyCountValue.RedCountValue + " / " + valueItem.SafetyCountValue.GreenCountValue;
                default:
                    return valueItem.Value ?? string.Empty;
            }
        }

        static string ListValue(ChecklistTemplateItemBase templateItem, string key)
        {
            if (string.IsNullOrEmpty(key))
                return string.Empty;
            return templateItem.ListItems?.FirstOrDefault(x => x.Key == key)?.Value ?? key;
        }

        static string ColorValue(string value, bool colorAsFilename)
        {
            var color = ColorRGYUtilities.DataStringToColor(value);
            if (color == ColorRGY.None)
                return string.Empty;
            return colorAsFilename ? ColorRGYUtilities.DataStringToIcon(value) : color.ToString();
        }

        /// <summary>
        /// The choices of a list item as segmented control options (ID and Data are the keys).
        /// </summary>
        public virtual List<SegmentedControlOption> GetSegmentedControlOptions(ChecklistTemplateItemBase templateItem)
        {
            return (templateItem?.ListItems ?? new List<KeyValue>())
                .Select(x => new SegmentedControlOption(x.Key, x.Value) { Data = x.Key })
                .ToList();
        }

        /// <summary>
        /// The text above an item; null when there is none.
        /// </summary>
        public virtual FormattedString GetItemHeader(ChecklistDisplayItem item, ChecklistTemplateBase template, ChecklistBase checklist)
        {
            if (string.IsNullOrEmpty(item?.ChecklistItem?.DynamicInstanceID))
                return null;
            var copies = checklist?.Items?
                .Where(x => x.Key == item.TemplateItem.Key && !string.IsNullOrEmpty(x.DynamicInstanceID) && !x.IsDeletedDynamicInstance)
                .Select(x => x.DynamicInstanceID).Distinct().ToList() ?? new List<string>();
            var number = copies.IndexOf(item.ChecklistItem.DynamicInstanceID) + 1;
            if (number <= 0)
                return null;
            var header = new FormattedString();
            header.Spans.Add(new Span { Text = "#" + number });
            return header;
        }

        /// <summary>
        /// The items shown for the template, in template order.
        /// </summary>
        public List<ChecklistDisplayItem> GetVisibleItems()
        {
            return GetVisibleItems(Template?.Items ?? new List<ChecklistTemplateItemBase>());
        }

        protected virtual List<ChecklistDisplayItem> GetVisibleItems(List<ChecklistTemplateItemBase> templateItems)
        {
            var items = new List<ChecklistDisplayItem>();
            if (templateItems == null)
                return items;
            foreach (var item in templateItems)
                items.AddRange(GetVisibleItems(item));
            return items;
        }

        /// <summary>
        /// The item and what it shows below it: the children whose condition the value meets
        /// (conditional items), or the children once per copy (dynamic items).
        /// </summary>
        protected List<ChecklistDisplayItem> GetVisibleItems(ChecklistTemplateItemBase templateItem, string dynamicInstanceID = null)
        {
            var items = new List<ChecklistDisplayItem>();
            if (templateItem == null || Checklist == null)
                return items;

            var valueItem = GetValueItem(templateItem, Checklist, dynamicInstanceID);
            if (valueItem != null && valueItem.IsDeletedDynamicInstance)
                return items;
            var displayItem = new ChecklistDisplayItem(templateItem, valueItem);
            items.Add(displayItem);

            if (templateItem.ValueType == TemplateValueType.Dynamic)
            {
                foreach (var instanceID in GetDynamicInstanceIDs(templateItem))
                {
                    foreach (var child in templateItem.Children ?? new List<ChecklistTemplateItemBase>())
                        items.AddRange(GetVisibleItems(child, instanceID));
                }
            }
            else if (templateItem.Children?.Any() == true)
            {
                foreach (var child in templateItem.Children)
                {
                    if (child.ConditionValues == null || !child.ConditionValues.Any() || IsConditionalFulfilled(displayItem, child))
                        items.AddRange(GetVisibleItems(child, dynamicInstanceID));
                }
            }
            return items;
        }

        /// <summary>
        /// The copies of a dynamic item made so far, in the order they were added.
        /// </summary>
        List<string> GetDynamicInstanceIDs(ChecklistTemplateItemBase dynamicItem)
        {
            var keys = new HashSet<string>(dynamicItem.Children?.Select(x => x.Key) ?? Enumerable.Empty<string>());
            return (Checklist?.Items ?? new List<ChecklistItemBase>())
                .Where(x => keys.Contains(x.Key) && !string.IsNullOrEmpty(x.DynamicInstanceID))
                .GroupBy(x => x.DynamicInstanceID)
                .Where(g => !g.Any(x => x.IsDeletedDynamicInstance))
                .Select(g => g.Key)
                .ToList();
        }

        /// <summary>
        /// True when the value of item is one of the values conditionalItem is shown for.
        /// </summary>
        public bool IsConditionalFulfilled(ChecklistDisplayItem item, ChecklistTemplateItemBase conditionalItem)
        {
            var conditions = conditionalItem?.ConditionValues;
            if (conditions == null || !conditions.Any())
                return false;
            var valueItem = item?.ChecklistItem;
            if (valueItem == null)
                return false;
            var values = new List<string>();
            if (!string.IsNullOrEmpty(valueItem.Value))
                values.Add(valueItem.Value);
            if (valueItem.ListSelectionValues != null)
                values.AddRange(valueItem.ListSelectionValues);
            return values.Any(v => conditions.Any(c => string.Equals(c, v, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// The attachments of an item (one copy of a dynamic item: dynamicInstanceID) that pass
        /// the filter; removed attachments are left out.
        /// </summary>
        public IEnumerable<ChecklistPhoto> GetDocumentAttachmentsForChecklistItem(string templateItemKey, string dynamicInstanceID, Func<ChecklistPhoto, bool> filter = null)
        {
            return (ChecklistPhotos ?? new List<ChecklistPhoto>())
                .Where(x => x.Key == templateItemKey && SameInstance(x.DynamicInstanceID, dynamicInstanceID) && !x.IsDeletedChecklistAttachment)
                .Where(x => filter == null || filter(x))
                .ToList();
        }

        public virtual bool HasAnyAttachedDocuments(string templateItemKey, string dynamicInstanceID)
        {
            return GetDocumentAttachmentsForChecklistItem(templateItemKey, dynamicInstanceID, x => x.DocumentFile != null && !x.DocumentFile.IsImage).Any();
        }

        public virtual bool HasAnyChecklistPhotos(string templateItemKey, string dynamicInstanceID = null)
        {
            return GetDocumentAttachmentsForChecklistItem(templateItemKey, dynamicInstanceID, x => x.DocumentFile != null && x.DocumentFile.IsImage).Any();
        }
    }
}
