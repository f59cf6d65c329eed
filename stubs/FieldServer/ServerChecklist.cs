// Stands in for the app's servers: a checklist (form) sent with CommitChecklist7: its template, number, the values of
// its items as last sent, and whether it is completed.
using System;
using System.Collections.Generic;
using Field.Service;

namespace FieldServer
{
	public class ServerChecklist
	{
		public int ID;
		public string Guid;
		public APP_ChecklistTemplate Template;
		public int Number;
		public bool Closed;
		public int? ControlPlanItemID;
		public int? WorkPackageID;
		public int? WorkflowID;
		public List<PostChecklistItem> Items = new List<PostChecklistItem>();
		public ProjectMember Author;
		public ProjectMember LastEditor;
		public int CommitLogID;
		public DateTime Created;
		public DateTime Modified;

		public string Title => Template.Prefix + "-" + Number;
	}
}
