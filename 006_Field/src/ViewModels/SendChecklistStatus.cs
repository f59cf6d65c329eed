/*
 * Summarizes a send-checklist task for a report group by its creator, its deadline text and its
 * responsible person.
 */
using System;
using Common.Caching;
using Common.Caching.Synchronization;
using Field.Caching;
using Field.Service;
using Field.Utilities;
using Field.Utilities.ExtensionMethods;
using Common.Models;
using Common.Controls;
using Common.Utilities;
using static Common.Utilities.DateUtilities;

namespace Field.ViewModels
{
	/// <summary>
	/// Used to show a registration instance.
	/// </summary>
	public class SendChecklistStatus : IReportGroupItem
	{
		public string CreatedBy { get; set; }

		public DateTime Created { get; set; }

		public string Deadline { get; set; }

		public string Responsible { get; set; }

		public SendChecklistStatus(APP_SendChecklistTask task)
		{
			CreatedBy = task.Creator.NameAndCompany;
			// This uses FormatDate(false), while audit times use FormatDate(true).
			Deadline = task.Deadline.ToDateTime().FormatDate(false);
			// Null when the task has no assignee or the assignee has no responsible person.
			Responsible = task.AssignedTo?.Responsible?.NameAndCompany;
		}
	}

}
