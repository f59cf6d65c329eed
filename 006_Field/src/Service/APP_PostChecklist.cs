/*
 * Checklist post. It carries IDs and Guid, template and commit log IDs, closed state with ignore
 * and delete flags, the item list, and hold point action data. It also has optional contract,
 * discipline and control plan links and a location.
 */
using System.Collections.Generic;
using System;
using System.Reflection;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_PostChecklist
	{
		#region Fields
        public int ID { get; set; }
        public string Guid { get; set; }
        public int? ManagedByCommentID { get; set; }
        public int TemplateID { get; set; }
		public int CommitLogID { get; set; }
		/// <summary>
		/// IgnoreClosed sits beside Closed, and IgnoreLocation and DeleteLocation beside Location,
		/// as independent flags; this class does not check that their combinations make sense.
		/// </summary>
		public bool IgnoreClosed { get; set; }
		public bool Closed { get; set; }
		public bool IgnoreLocation { get; set; }
		public bool DeleteLocation { get; set; }
		public List<PostChecklistItem> Items { get; set; }
        /// <summary>
        /// Hold point IDs are nullable and the texts may be null, but HoldPointAction is an enum,
        /// so it always has a value, the enum default when unset.
        /// </summary>
        public int? HoldPointCurrentRoleID { get; set; }
		public int? HoldPointID { get; set; }
        public HoldPointActionEnum HoldPointAction { get; set; }
        public string HoldPointReturnDescription { get; set; }
        public string HoldPointRevisionGuid { get; set; }
        /// <summary>
        /// Null means no contract, discipline or control plan item is linked.
        /// </summary>
        public int? ContractID { get; set; }
        public int? DisciplineID { get; set; }
        public int? ControlPlanItemID { get; set; }
        /// <summary>
        /// Gets or sets the safety clicked and published check state.
        /// </summary>
        /// <value>The is safety checklist closed and published checked.</value>
        public bool? IsSafetyChecklistClosedAndPublishedChecked { get; set; }
		public APP_PostLocation Location { get; set; }
		#endregion
	}
}
