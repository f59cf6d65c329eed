namespace Common.Models.Checklist
{
    /// <summary>
    /// What a checklist item holds. The first values match the server's
    /// ChecklistItemDataTypeEnum number for number; Photo marks an item holding a photo.
    /// </summary>
    public enum ChecklistItemDataType
    {
        Unknown,
        Header,
        Body,
        Attachment,
        Signature,
        Photo,
        Image = Photo
    }
}
