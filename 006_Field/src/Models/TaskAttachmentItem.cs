/*
 * Pairs a checklist display item with the ID of the task template it links to, so an attachment
 * row keeps its template reference.
 */
using Common.Models.Checklist;

namespace Field.Models
{
    public class TaskAttachmentItem : ChecklistDisplayItem
    {
        public int LinkedTaskTemplateID;

        /// <summary>
        /// Takes the template and checklist items out of an existing display item, then adds the
        /// link.
        /// </summary>
        public TaskAttachmentItem(ChecklistDisplayItem checklistDisplayItem, int linkedTaskTemplateID) : this(checklistDisplayItem.TemplateItem, checklistDisplayItem.ChecklistItem, linkedTaskTemplateID)
        {
        }

        public TaskAttachmentItem(ChecklistTemplateItemBase templateItem, ChecklistItemBase checklistItem, int linkedTaskTemplateID) : base(templateItem, checklistItem)
        {
            LinkedTaskTemplateID = linkedTaskTemplateID;
        }
    }
}
