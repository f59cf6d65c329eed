// Stands in for the app's servers: a task on a project, as posted (CommitTask5) and then changed by later posts.
// Each post is a revision; the task stays with the role it was last given to.
using System;
using System.Collections.Generic;
using Field.Service;

namespace FieldServer
{
	public class ServerTask
	{
		public int ID;
		public ServerProject Project;
		public string Guid;
		public string Prefix;
		public int Number;
		public APP_TaskTemplate Template;
		public string Title;
		public string Description;
		public DateTime? Deadline;
		public ServerRole CreatedForRole;
		public ServerRole ResponsibleRole;
		public TaskActionEnum LastAction;
		public int RevisionID;
		public DateTime Created;
		public DateTime Modified;
		public int? SoldUnitID;
		public List<APP_PostLocation> Locations = new List<APP_PostLocation>();
		public List<PropertyValue> Properties = new List<PropertyValue>();
		/// <summary>One line per revision: who did what, when, and what they wrote.</summary>
		public List<APP_TaskReportEntry> Entries = new List<APP_TaskReportEntry>();

		public string IdentificationField => Prefix + Number;

		/// <summary>
		/// Closed once approved or discontinued.
		/// </summary>
		public bool IsClosed => LastAction == TaskActionEnum.ApproveClose || LastAction == TaskActionEnum.DiscontinuedClose;
	}
}
