namespace Common.Models.Checklist
{
    /// <summary>
    /// A photo or file attached to a checklist item, as shown while the checklist is edited.
    /// </summary>
    public class ChecklistPhoto
    {
        public DocumentFile DocumentFile { get; set; }
        public int ID { get; set; }
        public string Key { get; set; }
        public string DynamicInstanceID { get; set; }

        /// <summary>
        /// Set when the user removed the attachment; it is then posted as deleted.
        /// </summary>
        public bool IsDeletedChecklistAttachment { get; set; }

        public ChecklistPhoto(DocumentFile documentFile, ChecklistItemBase item)
        {
            DocumentFile = documentFile;
            ID = item?.ID ?? 0;
            Key = item?.Key;
            DynamicInstanceID = item?.DynamicInstanceID;
            IsDeletedChecklistAttachment = item?.IsDeletedAttachment ?? false;
        }
    }
}
