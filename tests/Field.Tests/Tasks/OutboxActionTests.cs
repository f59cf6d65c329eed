/*
 * Tests TaskAction and the Outbox<TaskAction> singleton directly against LocalServerApp's server:
 * how a blank title is shown, how a refused action stays failed until a forced send, and how a
 * registration made offline is sent once the connection is back. NewTask builds the post task that
 * each test queues. FireAndWait runs one outbox pass synchronously by blocking on its Finished
 * event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Common.Caching.Synchronization;
using Common.Models;
using Common.Utilities;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Models;
using Field.Service;
using Field.Tests.Server;
using Field.Utilities;
using Field.ViewModels;
using Field.Views;
using Xunit;

namespace Field.Tests.Tasks
{
	public class OutboxActionTests
	{
		const int Project = 1001;

		/// <summary>
		/// Each call gets a fresh Guid, so two tasks with the same title are still separate outbox
		/// actions. The responsible role ID is fixed.
		/// </summary>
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

		/// <summary>
		/// The handler is attached before Fire, so a pass that finishes at once is still seen. The
		/// wait gives up after ten seconds and fails the test.
		/// </summary>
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

		/// <summary>
		/// Null, empty and whitespace titles must all be treated as blank.
		/// </summary>
		[Theory]
		[InlineData(null)]
		[InlineData("")]
		[InlineData("  ")]
		public void BlankTitledTaskIsListedUnderItsIdentificationAndIsNoIssue(string title)
		{
			var task = NewTask(title);

			// "DEF-7" is the identification passed to the action, and it becomes the title when
			// the task has none.
			var action = new TaskAction(task, "DEF-7", null, null, null, false, false);

			Assert.Equal("DEF-7", action.Title);
			// A null SoldUnitID on the task shows as 0 on the action.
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
			// The members are copied before Clear so they can be restored later with AddRange.
			var members = project.Members.ToList();
			project.Members.Clear();
			Outbox<TaskAction>.Instance.AddAction(new TaskAction(NewTask("Socket loose"), "DEF", null, null, null, false, false));

			FireAndWait();
			var failed = Assert.Single(Outbox<TaskAction>.Instance.GetActions());
			Assert.True(failed.Failed);
			Assert.Equal("no access to project 1001", failed.GetErrorMessage());
			project.Members.AddRange(members);
			// A normal pass after the members are back does not retry the failed action, so the
			// project still has no tasks.
			FireAndWait();
			Assert.Empty(project.Tasks);

			FireAndWait(force: true);
			// A second forced pass must not store the task again; Assert.Single below checks that
			// it is stored only once.
			FireAndWait(force: true);
			Assert.Empty(Outbox<TaskAction>.Instance.GetActions());
			Assert.Equal("Socket loose", Assert.Single(project.Tasks).Title);
		}

		/// <summary>
		/// A registration sent from the compose page in airplane mode cannot reach the server and waits in the outbox;
		/// when airplane mode is switched off, the app sends it.
		/// </summary>
		[Fact]
		public async System.Threading.Tasks.Task RegistrationMadeInAirplaneModeWaitsInTheOutboxAndIsSentAfterwards()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project);
			// Airplane mode is a static switch, so it stays on for the app until it is set back
			// below.
			Android.Net.ConnectivityManager.AirplaneMode = true;
			ProjectCache.Instance.Settings.TaskTypeID = 1;
			var page = Assert.IsType<ComposeTaskPage>(await RegistrationUtilities.GetNewRegistrationPage(RegistrationMode.Task));
			app.OnMain(() => LocalServerApp.Shown.Navigation.PushAsync(page, false));
			var compose = (ComposeTaskViewModel)typeof(ComposeTaskPage).GetField("ViewModel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
			await LocalServerApp.Until(() => compose.IsReady, "the compose page");
			compose.Title = "Airplane one";
			compose.Responsible = ProjectCache.Instance.TaskConfiguration.Subordinates.Single();

			var sending = compose.ValidateAndSend();
			// The send either finishes on its own or stops at a dialog; when a dialog is shown, it
			// is answered with "Send without location".
			await LocalServerApp.Until(() => sending.IsCompleted || LocalServerApp.Dialogs.Any(), "the send");
			if (LocalServerApp.Dialogs.Any())
				app.PressDialog("Send without location");
			await sending;

			// SingleOrDefault also fails the wait if more than one action was queued.
			await LocalServerApp.Until(() => Outbox<TaskAction>.Instance.GetActions().SingleOrDefault()?.Failed == true, "the send to fail");
			Assert.Empty(app.Server.Data.FindProject(Project).Tasks);
			Android.Net.ConnectivityManager.AirplaneMode = false;
			// No Fire is called here: switching airplane mode off is enough for the app to send
			// the queued task.
			await LocalServerApp.Until(() => Outbox<TaskAction>.Instance.GetActions().Count == 0, "the outbox to send the task");
			Assert.Equal("Airplane one", Assert.Single(app.Server.Data.FindProject(Project).Tasks).Title);
		}
	}
}
