/*
 * Holds one checklist entry as a flat data object: its raw Value, typed alternatives (DateValue,
 * DateTimeValue, ListSelectionValues, SafetyCountValue), photo and attachment data, and
 * file-version flags. It has no logic, and which of these fields get filled is up to the code that
 * builds or reads the object.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ViewChecklistItem 
    {
        /// <summary>
        /// Only ID carries the DataMember attribute, marked optional; the other properties have
        /// none.
        /// </summary>
        [DataMember(IsRequired = false)]
        public int ID { get; set; }
        public int? ChecklistItemWeatherID { get; set; }
        public int CommitLogID { get; set; }
        /// <summary>
        /// Both a raw integer DataType and the enum DataTypeEnum are kept, and nothing here keeps
        /// the two in step.
        /// </summary>
        public int DataType { get; set; }
        public ChecklistItemDataTypeEnum DataTypeEnum { get; set; }
        public String Key { get; set; }
        public String Value { get; set; }
        public String PreviewValue { get; set; }
        public String Comment { get; set; }
        public String ChangelogText { get; set; }
        public String Guid { get; set; }
        public DateTime? CreationDate { get; set; }
        public String CreationDisplayDate { get; set; }
        public String FileName { get; set; }
        public SimpleDate DateValue { get; set; }
        public SimpleDateTime DateTimeValue { get; set; }
        public List<KeyValueShared> ListSelectionValues { get; set; }
        public String DynamicInstanceID { get; set; }
        public String RemoteUrl { get; set; }
        public String OriginalURL { get; set; }
        public List<PhotoAnnotation> photoAnnotation { get; set; }
        public int degreesRotated { get; set; }
        public bool HasAttachedChecklist { get; set; }
        public SafetyCount SafetyCountValue { get; set; }
        public int? FileUploadID { get; set; }
        public int? AreaFileRevisionID { get; set; }
        public string NewVersionFileUrl { get; set; }
        public bool NewVersionAvailable { get; set; }
    }
}
