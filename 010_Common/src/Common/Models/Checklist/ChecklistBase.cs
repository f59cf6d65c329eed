using System.Collections.Generic;

namespace Common.Models.Checklist
{
    /// <summary>
    /// A checklist: its template, its filled-in items, where it is placed and the tasks made from
    /// it. ID is 0 until the server has it.
    /// </summary>
    public class ChecklistBase
    {
        public int ID { get; set; }
        public string Guid { get; set; }
        public string IdentificationField { get; set; }
        public int? TypeID { get; set; }
        public int TemplateID { get; set; }
        public bool Closed { get; set; }
        public bool IgnoreClosed { get; set; }
        public bool IgnoreLocation { get; set; }
        public bool DeleteLocation { get; set; }
        public bool LocationChanged { get; set; }
        public BimSelectionBase Location { get; set; }
        public List<ChecklistItemBase> Items { get; set; } = new List<ChecklistItemBase>();
        public List<ChecklistTask> Tasks { get; set; } = new List<ChecklistTask>();

        /// <summary>
        /// True while the checklist has not been sent yet.
        /// </summary>
        public bool IsNew()
        {
            return ID == 0;
        }
    }
}
