using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Common.Caching.Synchronization;
using Common.Models;
using Common.Utilities;
using Field.Caching.Synchronization;
using Field.Service;
using Field.Tests.DailyLogs;
using Field.Utilities;
using Xunit;

namespace Field.Tests.Tasks
{
	public class OutboxActionTests : IDisposable
	{
		readonly FieldTestApp app = new FieldTestApp();

		public OutboxActionTests()
		{
			TaskScreens.Start();
		}

		public void Dispose()
		{
			TaskScreens.Settle();
			app.Dispose();
			TaskScreens.Stop();
		}

		static APP_PostTask NewTask(string title) => new APP_PostTask
		{
			Title = title,
			ProjectID = FieldTestApp.ProjectID,
			SoldUnitID = null,
			TypeID = 3,
			Guid = Guid.NewGuid().ToString(),
			Properties = new List<PropertyValue>(),
			Photos = new List<PostTaskPhoto>(),
		};

		static void FireAndWait(bool force = false)
		{
			var outbox = Outbox<TaskAction>.Instance;
			using var finished = new ManualResetEventSlim();
			EventHandler handler = (s, e) => finished.Set();
			outbox.Finished += handler;
			outbox.Fire(force);
			Assert.True(finished.Wait(TimeSpan.FromSeconds(10)), "the outbox did not finish");
			outbox.Finished -= handler;
		}

		[Theory]
		[InlineData(null)]
		[InlineData("")]
		[InlineData("  ")]
		public void BlankTitledTaskIsListedUnderItsIdentificationAndIsNoIssue(string title)
		{
			var task = NewTask(title);

			var action = new TaskAction(task, "DEF-7", null, null, null, false, false);

			Assert.Equal("DEF-7", action.Title);
			Assert.Equal(0, action.SoldUnitID);
			Assert.Equal(FieldTestApp.ProjectID, action.ProjectID);
			Assert.Equal(task.Guid, action.ObjectGuid);
			Assert.Equal(L.T("This task can be accessed once it has been sent."), action.ProcessingMessage);
		}

		[Fact]
		public void RefusedTaskStaysWithTheServersWholeMessageAndIsSentOnceWhenForced()
		{
			var refusal = "The responsible role was removed from the project. Please choose another responsible and send the task again.";
			var refuse = true;
			app.Answers["CommitTask5"] = request => new ResponseAPP_Task { Result = RemoteResponseExecutionResultEnum.Success };
			var answer = app.Server.Reply;
			app.Server.Reply = request => refuse && (string)request.Attribute("Name") == "CommitTask5"
				? "<Response Result=\"InvalidInput\" Message=\"" + refusal + "\"/>"
				: answer(request);
			Outbox<TaskAction>.Instance.AddAction(new TaskAction(NewTask("Socket loose"), "DEF", null, null, null, false, false));

			FireAndWait();
			var failed = Assert.Single(Outbox<TaskAction>.Instance.GetActions());
			Assert.True(failed.Failed);
			Assert.Equal(refusal, failed.GetErrorMessage());
			FireAndWait();
			Assert.Single(app.Sent("CommitTask5"));

			refuse = false;
			FireAndWait(force: true);
			FireAndWait(force: true);
			Assert.Empty(Outbox<TaskAction>.Instance.GetActions());
			Assert.Equal(2, app.Sent("CommitTask5").Count);
			Assert.Equal("Socket loose", FieldTestApp.Argument<APP_PostTask>(app.Sent("CommitTask5").Last(), "task").Title);
		}
	}
}
