using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Field.Service;
using Field.Tests.DailyLogs;
using Field.ViewModels;
using Xunit;

namespace Field.Tests.Tasks
{
	public class TaskReminderTests : IDisposable
	{
		readonly FieldTestApp app = new FieldTestApp();

		public TaskReminderTests()
		{
			TaskScreens.Start();
			app.Answers["GetViewTaskReminder"] = request => new ResponseViewTaskReminder
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				Value = new ViewTaskReminder
				{
					TaskNames = new List<string> { "DEF-2 Socket loose" },
					Recipients = new List<RecipientUser>
					{
						new RecipientUser { SiteUserID = 31, Name = "Ada" },
						new RecipientUser { SiteUserID = 32, Name = "Brian" },
					},
					FrontPageTemplateItems = new List<FrontPageTemplateItem>(),
				}
			};
			app.Answers["NotifyTaskUsers"] = request => new RemoteResponse { Result = RemoteResponseExecutionResultEnum.Success };
		}

		public void Dispose()
		{
			TaskScreens.Settle();
			app.Dispose();
			TaskScreens.Stop();
		}

		static async Task Until(Func<bool> condition, string what)
		{
			for (var i = 0; i < 200 && !condition(); i++)
				await Task.Delay(50);
			Assert.True(condition(), what);
		}

		[Fact]
		public async Task ReminderIsSentToTheChosenRecipientsOnlyOnceSomeoneIsChosen()
		{
			var reminder = new TaskReminderViewModel(2);
			(string, string)? failure = null;
			bool? logged = null;
			reminder.Failed += (s, f) => failure = f;
			reminder.TaskReminderSent += (s, l) => logged = l;
			reminder.Update();
			await Until(() => reminder.ShowSendButton, "the reminder did not load");
			Assert.Equal("DEF-2 Socket loose", reminder.TaskName);
			Assert.Equal(new[] { 2 }, FieldTestApp.Argument<List<int>>(app.Sent("GetViewTaskReminder").Single(), "taskIDs"));

			await reminder.Send();
			Assert.Equal("Recipients", failure?.Item2);
			Assert.Empty(app.Sent("NotifyTaskUsers"));

			reminder.SelectedRecipientSiteUserIDs = new List<int> { 32 };
			reminder.Message = "Please fix before Friday";
			await reminder.Send();

			var sent = app.Sent("NotifyTaskUsers").Single();
			Assert.Equal(new[] { 32 }, FieldTestApp.Argument<List<int>>(sent, "siteUserIDs"));
			Assert.Equal("Please fix before Friday", FieldTestApp.Argument<string>(sent, "message"));
			Assert.True(FieldTestApp.Argument<bool>(sent, "logToTask"));
			Assert.True(logged);
		}
	}
}
