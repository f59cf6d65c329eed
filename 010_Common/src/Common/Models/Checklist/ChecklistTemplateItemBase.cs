using System.Collections.Generic;

namespace Common.Models.Checklist
{
    /// <summary>
    /// One item of a checklist template: a header field or a row, with the kind of value it asks
    /// for and, for dynamic items, the items it repeats (Children).
    /// </summary>
    public class ChecklistTemplateItemBase
    {
        public TemplateItemType Type { get; set; }
        public string Key { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string DefaultValue { get; set; }
        public TemplateValueType ValueType { get; set; }
        public List<KeyValue> ListItems { get; set; }
        public bool IsRequired { get; set; }
        public List<DescriptionFileBase> DescriptionFiles { get; set; } = new List<DescriptionFileBase>();
        public List<string> ConditionValues { get; set; }
        public List<ChecklistTemplateItemBase> Children { get; set; } = new List<ChecklistTemplateItemBase>();
        public string BimPropertyName { get; set; }
        public bool ImageIsRequired { get; set; }
        public string CalculationExpression { get; set; }
        public bool AddSubtractButtons { get; set; }

        /// <summary>
        /// True for the items where several values may be picked.
        /// </summary>
        public bool IsMultiSelect()
        {
            return ValueType == TemplateValueType.MultiSelectList || ValueType == TemplateValueType.MultiSelectPerson;
        }
    }
}
