using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Common.Caching.Synchronization;
using Common.Models;
using Common.Utilities;
using Field.Caching.Synchronization;
using Field.Service;
using Field.Tests.Server;
using Field.Utilities;
using Xunit;

namespace Field.Tests.Tasks
{
	public class OutboxActionTests
	{
		const int Project = 1001;

		static APP_PostTask NewTask(string title) => new APP_PostTask
		{
			Title = title,
			ProjectID = Project,
			SoldUnitID = null,
			TypeID = 1,
			ResponsibleRoleID = 10012,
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
			Assert.Equal(Project, action.ProjectID);
			Assert.Equal(task.Guid, action.ObjectGuid);
			Assert.Equal(L.T("This task can be accessed once it has been sent."), action.ProcessingMessage);
		}

		/// <summary>
		/// The server refuses the task while the user is off the project: it stays failed with the server's message
		/// and is not sent again on its own; once the user is back, a forced send stores it once.
		/// </summary>
		[Fact]
		public async System.Threading.Tasks.Task RefusedTaskStaysWithTheServersMessageAndIsSentOnceWhenForced()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project);
			var project = app.Server.Data.FindProject(Project);
			var members = project.Members.ToList();
			project.Members.Clear();
			Outbox<TaskAction>.Instance.AddAction(new TaskAction(NewTask("Socket loose"), "DEF", null, null, null, false, false));

			FireAndWait();
			var failed = Assert.Single(Outbox<TaskAction>.Instance.GetActions());
			Assert.True(failed.Failed);
			Assert.Equal("no access to project 1001", failed.GetErrorMessage());
			project.Members.AddRange(members);
			FireAndWait();
			Assert.Empty(project.Tasks);

			FireAndWait(force: true);
			FireAndWait(force: true);
			Assert.Empty(Outbox<TaskAction>.Instance.GetActions());
			Assert.Equal("Socket loose", Assert.Single(project.Tasks).Title);
		}
	}
}
