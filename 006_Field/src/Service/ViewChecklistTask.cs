/*
 * Plain data object for one task row in a checklist view: identifiers, title, status, attachment
 * flag, and two integer colours (FillColor, TaskStatusColor) whose encoding is not defined here.
 */
using System.Reflection;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ViewChecklistTask
    {
        public int TaskID { get; set; }
        public string Key { get; set; }
        public string IdentificationField { get; set; }
        public int FillColor { get; set; }
        public string Title { get; set; }
        public int ChecklistID { get; set; }
        public int StatusID { get; set; }
        public bool HasAttachments { get; set; }
        public string DynamicInstanceID { get; set; }
        public int TaskStatusColor { get; set; }
    }
}
