namespace Common.Models.Checklist
{
    /// <summary>
    /// A template item shown in a checklist together with the value filled in for it (null when
    /// none yet).
    /// </summary>
    public class ChecklistDisplayItem
    {
        public ChecklistTemplateItemBase TemplateItem { get; set; }
        public ChecklistItemBase ChecklistItem { get; set; }

        public ChecklistDisplayItem(ChecklistTemplateItemBase templateItem, ChecklistItemBase checklistItem)
        {
            TemplateItem = templateItem;
            ChecklistItem = checklistItem;
        }
    }
}
