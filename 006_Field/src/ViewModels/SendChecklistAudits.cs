/*
 * Turns send-checklist task entries into audit rows for a report group, each with the author's
 * name and company, the description and a formatted time.
 */
using Common.Caching;
using Common.Caching.Synchronization;
using Field.Caching;
using Field.Service;
using Field.Utilities;
using Field.Utilities.ExtensionMethods;
using Common.Controls;
using Common.Models;
using Common.Utilities;
using System.Collections.Generic;
using System.Linq;
using static Common.Utilities.DateUtilities;

namespace Field.ViewModels
{
	/// <summary>
	/// Used to show registration audits.
	/// </summary>
	public class SendChecklistAudits : IReportGroupItem
	{
		public class Audit
		{
			public string Author;
			public string Description;
			public string Time;
		}

		public List<Audit> Audits;

		public SendChecklistAudits(List<SendChecklistTaskEntry> audits)
		{
			// Source order is kept. Each timestamp is converted to a DateTime and formatted with
			// FormatDate(true).
			Audits = audits.Select(a => new Audit{ 
				Author = a.Author.NameAndCompany,
				Description = a.Description,
				Time = a.Timestamp.ToDateTime().FormatDate(true),
			}).ToList();
		}
	}

}
