// Stands in for the app's service: task reminders (the reminder page's GetViewTaskReminder and NotifyTaskUsers). The
// recipients are the project's members; a reminder logged to the task becomes an entry of its report. No front
// page templates are served (the print service is not here).
using System;
using System.Collections.Generic;
using System.Linq;
using Field.Service;

namespace FieldServer
{
	public partial class FieldService
	{
		public ResponseViewTaskReminder GetViewTaskReminder(List<int> taskIDs)
		{
			var tasks = ReminderTasks(taskIDs);
			return new ResponseViewTaskReminder
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				TimeStamp = DateTime.UtcNow,
				Value = new ViewTaskReminder
				{
					TaskNames = tasks.Select(t => t.IdentificationField + " " + t.Title).ToList(),
					Recipients = ReminderRecipients().Select(m => new RecipientUser
					{
						SiteUserID = m.SiteUserID,
						Name = m.User.DisplayName,
						Email = m.User.Email,
						Company = m.User.Company?.Name,
					}).ToList(),
					FrontPageTemplateItems = new List<FrontPageTemplateItem>(),
				},
			};
		}

		public RemoteResponse NotifyTaskUsers(List<int> taskIDs, List<int> siteUserIDs, string message, bool logToTask, bool useFrontPageTemplate)
		{
			var tasks = ReminderTasks(taskIDs);
			if (useFrontPageTemplate)
				throw new CommandFailure(InvalidInput, "no front page templates");
			var recipients = ReminderRecipients().Where(m => siteUserIDs?.Contains(m.SiteUserID) == true).ToList();
			if (recipients.Count == 0 || recipients.Count != siteUserIDs.Distinct().Count())
				throw new CommandFailure(InvalidInput, "unknown recipients");
			var now = DateTime.UtcNow;
			if (logToTask)
				foreach (var task in tasks)
				{
					task.Modified = now;
					task.Entries.Add(new APP_TaskReportEntry
					{
						Title = "Reminder by " + user.DisplayName + " (" + member.Role.Name + ")",
						DateString = now.ToString("yyyy-MM-dd HH:mm"),
						Lines = new List<APP_TaskReportEntryLine>
						{
							new APP_TaskReportEntryLine { Key = "Recipients", Value = string.Join(", ", recipients.Select(m => m.User.DisplayName)) },
							new APP_TaskReportEntryLine { Key = "Message", Value = message ?? "", IsDescription = true },
						},
						Attachments = new List<APP_TaskReportEntryAttachment>(),
					});
				}
			return new RemoteResponse { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = now };
		}

		List<ServerTask> ReminderTasks(List<int> taskIDs)
		{
			var tasks = VisibleTasks().Where(t => taskIDs?.Contains(t.ID) == true).ToList();
			if (tasks.Count == 0 || tasks.Count != taskIDs.Distinct().Count())
				throw new CommandFailure(InvalidInput, "unknown tasks");
			return tasks;
		}

		IEnumerable<ProjectMember> ReminderRecipients() => project.Members;
	}
}
