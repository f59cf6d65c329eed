using System;
using System.Collections.Generic;

namespace Common.Models.Checklist
{
    /// <summary>
    /// The value filled in for one template item of a checklist (Key is the template item's key;
    /// DynamicInstanceID tells the copies of a dynamic item apart).
    /// </summary>
    public class ChecklistItemBase
    {
        public int ID { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
        public string PreviewValue { get; set; }
        public DateTime? DateValue { get; set; }
        public DateTime? DateTimeValue { get; set; }
        public string Comment { get; set; }
        public string Guid { get; set; }
        public byte[] Data { get; set; }
        public string FileName { get; set; }
        public string Filetype { get; set; }
        public List<KeyValue> Metadata { get; set; }
        public ChecklistItemDataType DataTypeEnum { get; set; }
        public List<string> ListSelectionValues { get; set; }
        public bool IsDeletedDynamicInstance { get; set; }
        public string DynamicInstanceID { get; set; }
        public RedGreenCounterValue SafetyCountValue { get; set; }
        public bool IsChanged { get; set; }
        public DateTime? CreationDate { get; set; }
        public string CreationDisplayDate { get; set; }
        public bool IsDeletedAttachment { get; set; }

        /// <summary>
        /// True for the value of a copy of a dynamic (repeatable) item.
        /// </summary>
        public bool IsDynamicItem => !string.IsNullOrEmpty(DynamicInstanceID);
    }
}
