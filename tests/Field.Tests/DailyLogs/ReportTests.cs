using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Models;
using Field.Service;
using Field.ViewModels;
using Xamarin.Forms;
using Xunit;

namespace Field.Tests.DailyLogs
{
	public class ReportTests : IDisposable
	{
		readonly FieldTestApp app = new FieldTestApp();

		public void Dispose() => app.Dispose();

		static APP_TaskReport Report() => new APP_TaskReport
		{
			IdentificationField = "T-77", Title = "Crack in wall", TypeName = "Defect", LastRevisionID = 3,
			ColumnA = new List<APP_TaskReportProperty>
			{
				new APP_TaskReportProperty { Key = "Status", Value = "Open", Color = 0x00FF00 },
				new APP_TaskReportProperty { Key = "Form", Value = "HO-1", ChecklistID = 5, ChecklistTypeID = 11, Color = 0x0000FF },
			},
			ColumnB = new List<APP_TaskReportProperty> { new APP_TaskReportProperty { Key = "Inspection", Value = "IP-2", ReflectedChecklistID = 8, Color = 0xFF0000 } },
			Entries = new List<APP_TaskReportEntry>
			{
				new APP_TaskReportEntry { DateString = "4 Mar", Title = "Created", Lines = new List<APP_TaskReportEntryLine> { new APP_TaskReportEntryLine { Key = "Note", Value = "Seen at door" } } }
			},
			LinkedTasks = new List<APP_TaskReportLinkedTaskItem>()
		};

		[Fact]
		public async Task TaskReportIsFetchedAndBuiltIntoColumnsAndEntries()
		{
			app.Answers["GetTasks"] = request => new ResponseListAPP_Task { Result = RemoteResponseExecutionResultEnum.Success, Value = new List<APP_Task> { new APP_Task { Report = Report() } } };
			var viewModel = new ReportViewModel(77);
			var ready = new TaskCompletionSource<Report>();
			viewModel.ReportReady += (s, r) => ready.TrySetResult(r);

			viewModel.Update();

			var report = await ready.Task.WaitAsync(TimeSpan.FromSeconds(10));
			Assert.Equal(new List<int> { 77 }, FieldTestApp.Argument<List<int>>(app.Sent("GetTasks").Single(), "taskIDs"));
			Assert.Equal(("T-77", "Crack in wall", "Defect"), (report.Number, report.Title, report.TypeName));
			var columns = report.Groups.OfType<ReportColumn>().Single();
			var status = Assert.IsType<TaskReportLine>(columns.ColumnA[0]);
			var form = Assert.IsType<TaskReportLine>(columns.ColumnA[1]);
			var inspection = Assert.IsType<TaskReportLine>(columns.ColumnB[0]);
			Assert.Equal((false, Color.FromUint(0xFF00FF00)), (status.IsLink, status.CircleColor.Value));
			Assert.Equal((true, (Color?)null, 5, 11), (form.IsLink, form.CircleColor, form.ChecklistID, form.ChecklistTypeID));
			Assert.Equal((true, Color.FromUint(0xFFFF0000), 8), (inspection.IsLink, inspection.CircleColor.Value, inspection.ReflectedChecklistID));
			var entry = report.Groups.OfType<ReportEntry>().Single();
			Assert.Equal(("4 Mar", "Created", "Seen at door"), (entry.Header1, entry.Header2, entry.Lines.Single().Value));
			Assert.False(viewModel.NoData);
		}

		[Theory]
		[InlineData(CommentTypeUsageEnum.SafetyObservation, CommentTypeUsageEnum.Normal, 2, "Safety observations can only be linked to safety issues.")]
		[InlineData(CommentTypeUsageEnum.Normal, CommentTypeUsageEnum.SafetyObservation, 2, "Only safety issues can be linked to safety observations.")]
		[InlineData(CommentTypeUsageEnum.Normal, CommentTypeUsageEnum.Normal, 77, "The task cannot be linked to itself.")]
		[InlineData(CommentTypeUsageEnum.Normal, CommentTypeUsageEnum.Normal, 9, "This task is already linked.")]
		[InlineData(CommentTypeUsageEnum.SafetyObservation, CommentTypeUsageEnum.SafetyIssue, 2, "")]
		public async Task LinkingFollowsTheTaskKinds(CommentTypeUsageEnum usage, CommentTypeUsageEnum otherUsage, int otherID, string refusal)
		{
			var report = Report();
			report.LinkedTasks.Add(new APP_TaskReportLinkedTaskItem { TaskID = 9, IdentificationField = "T-9" });
			var item = new TaskCompactItem { TaskID = 77, TypeUsage = usage, IdentificationField = "T-77" };
			app.Answers["GetTasks"] = request => new ResponseListAPP_Task { Result = RemoteResponseExecutionResultEnum.Success, Value = new List<APP_Task> { new APP_Task { Report = report, Item = item } } };
			var viewModel = new ReportViewModel(item);
			var ready = new TaskCompletionSource<Report>();
			viewModel.ReportReady += (s, r) => ready.TrySetResult(r);
			viewModel.Update();
			await ready.Task.WaitAsync(TimeSpan.FromSeconds(10));
			Assert.Equal(usage, viewModel.Task.TypeUsage);

			var (allowed, message) = viewModel.CanLinkToTask(new TaskCompactItem { TaskID = otherID, TypeUsage = otherUsage });

			Assert.Equal(refusal == "", allowed);
			Assert.Equal(refusal, message);
		}
	}
}
