/*
 * Describes one checklist: its IDs and Guid, commit log, closed state, template, type, contract,
 * discipline and control plan links, value items, tasks, last log, hold point data and location.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_ViewChecklist
    {
        public int ID { get; set; }

        public string Guid { get; set; }

        public int CommitLogID { get; set; }

        public string IdentificationField { get; set; }

        public bool Closed { get; set; }

        public int TemplateID { get; set; }

        public int TypeID { get; set; }

        public int ContractID { get; set; }

        public int DisciplineID { get; set; }

        public int ControlPlanItemID { get; set; }

        public List<ViewChecklistItem> ValueItems { get; set; }

        public List<ViewChecklistTask> Tasks { get; set; }

        public ViewCommitLog LogLast { get; set; }

        /// <summary>
        /// This is the only nullable ID here, and the other ID fields default to 0 when unset.
        /// </summary>
        public int? ManagedByCommentID { get; set; }

        public ViewChecklistHoldPointData ViewHoldPointData { get; set; }

        public APP_ViewLocation Location { get; set; }
    }
}
