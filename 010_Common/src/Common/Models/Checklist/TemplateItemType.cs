namespace Common.Models.Checklist
{
    /// <summary>
    /// A template item is a header or a row that holds a value; the numbers match the server's
    /// TemplateItemTypeEnum (Header 0, Body 1).
    /// </summary>
    public enum TemplateItemType
    {
        Header = 0,
        Value = 1,
        Body = Value
    }
}
