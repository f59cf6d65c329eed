/*
 * Holds a checklist task to send: its checklist type ID and name, creator, assigned role,
 * deadline, audit trail and the checklists involved.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_SendChecklistTask
    {
        public int ChecklistTypeID { get; set; }

        public string ChecklistTypeName { get; set; }

        public SendChecklistTaskPerson Creator { get; set; }

        public SendChecklistTaskRole AssignedTo { get; set; }

        public SimpleDate Deadline { get; set; }

        public List<SendChecklistTaskEntry> AuditTrail { get; set; }

        /// <summary>
        /// Each entry pairs a HasWriteAccess flag with the Instance and Outline references of one
        /// checklist.
        /// </summary>
        public List<APP_SendChecklistTaskChecklist> Checklists { get; set; }
    }
}
