/*
 * Adds optional checklist, checklist type and reflected checklist IDs to a report line.
 */
using Common.Models;

namespace Field.ViewModels
{
	public class TaskReportLine : ReportLine
	{
		public int? ChecklistID { get; set; }

		public int? ChecklistTypeID { get; set; }

		public int? ReflectedChecklistID { get; set; }
	}
}
