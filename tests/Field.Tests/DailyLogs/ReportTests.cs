/*
 * Tests the task report view model. Send composes and validates a task through
 * ComposeTaskViewModel, waits for the task outbox to empty, and returns the server's copy found by
 * its title. The test sends two tasks, builds a ReportViewModel for the first, and catches the
 * report through the ReportReady event, because Update does not return it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Caching.Synchronization;
using Common.Models;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Models;
using Field.Service;
using Field.Tests.Server;
using Field.ViewModels;
using Xunit;

namespace Field.Tests.DailyLogs
{
	/// <summary>
	/// The task page's report of a task sent to the server replacement (Harbour Offices).
	/// </summary>
	public class ReportTests
	{
		const int Project = 1001;

		static async Task<FieldServer.ServerTask> Send(LocalServerApp app, string title)
		{
			// The task is created without a BIM selection. TypeID 1 is the type the report later
			// names "Defect".
			var compose = new ComposeTaskViewModel((BimSelection)null);
			compose.NewTask.TypeID = 1;
			compose.Title = title;
			compose.Description = "Seen at the door";
			// Single requires the seed to give exactly one subordinate; it throws otherwise.
			compose.Responsible = ProjectCache.Instance.TaskConfiguration.Subordinates.Single();
			await compose.ValidateAndSend();
			await LocalServerApp.Until(() => Outbox<TaskAction>.Instance.GetActions().Count == 0, "the outbox to send the task");
			return app.Server.Data.FindProject(Project).Tasks.Single(t => t.Title == title);
		}

		/// <summary>
		/// The report is built from the server's task into its two columns and its entries; the task may be linked to
		/// another task but not to itself.
		/// </summary>
		[Fact]
		public async Task TaskReportIsFetchedAndBuiltIntoColumnsAndEntries()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project);
			var task = await Send(app, "Crack in wall");
			var other = await Send(app, "Loose tile");
			var viewModel = new ReportViewModel(task.ID);
			var ready = new TaskCompletionSource<Report>();
			// TrySetResult keeps a second ReportReady from throwing.
			viewModel.ReportReady += (s, r) => ready.TrySetResult(r);

			viewModel.Update();

			// The 20-second bound makes a missing event fail instead of hanging the run.
			var report = await ready.Task.WaitAsync(TimeSpan.FromSeconds(20));
			Assert.Equal(("DEF1", "Crack in wall", "Defect"), (report.Number, report.Title, report.TypeName));
			var columns = report.Groups.OfType<ReportColumn>().Single();
			Assert.Equal(new[] { "Responsible", "Created for" }, columns.ColumnA.OfType<TaskReportLine>().Select(l => l.Key));
			Assert.All(columns.ColumnA.OfType<TaskReportLine>(), l => Assert.False(l.IsLink));
			var entry = report.Groups.OfType<ReportEntry>().Single();
			Assert.Equal("Seen at the door", entry.Lines.Single().Value);
			Assert.False(viewModel.NoData);
			// CanLinkToTask returns whether a link is allowed, plus a message that is empty when
			// it is allowed.
			Assert.Equal((false, "The task cannot be linked to itself."), viewModel.CanLinkToTask(new TaskCompactItem { TaskID = task.ID }));
			Assert.Equal((true, ""), viewModel.CanLinkToTask(new TaskCompactItem { TaskID = other.ID }));
		}
	}
}
