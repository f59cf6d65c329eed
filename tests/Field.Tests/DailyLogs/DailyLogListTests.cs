/*
 * Tests the daily log list, the dashboard's daily log card and the instance ID helpers. The first
 * two tests add ServerDailyLog records to project 1001 before OpenProject, so the app loads them
 * on opening. They then poll with LocalServerApp.Until until the view model has items. The last
 * two tests call DailyLogUtilities directly without an app.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Field.Service;
using Field.Tests.Server;
using FieldServer;
using Field.Utilities;
using Field.ViewModels;
using Xunit;

namespace Field.Tests.DailyLogs
{
	public class DailyLogListTests
	{
		const int Project = 1001;

		/// <summary>
		/// The server's logs grouped by state (rejected, drafts, approved; none submitted), the newest first in each.
		/// </summary>
		[Fact]
		public async Task LogsAreGroupedByStateWithTheNewestFirst()
		{
			using var app = new LocalServerApp();
			var project = app.Server.Data.FindProject(Project);
			var jane = project.Members[0];
			// Log adds one log written by the first member, with a given ID, day of the month and
			// state. Using different IDs and days lets ordering by date be told apart from
			// ordering by ID.
			void Log(int id, int day, DailyLogStateEnum state) => project.DailyLogs.Add(new ServerDailyLog
			{
				ID = id, Guid = "log" + id, Author = jane.User, CreatorRole = jane.Role, ResponsibleRole = project.Roles[1], EntryDate = new DateTime(2026, 3, day), State = state,
			});
			// The approved logs have IDs 1, 2 and 3 on days 1, 3 and 2, so newest first gives 2,
			// 3, 1.
			Log(1, 1, DailyLogStateEnum.ApprovedDailyLog);
			Log(2, 3, DailyLogStateEnum.ApprovedDailyLog);
			Log(3, 2, DailyLogStateEnum.ApprovedDailyLog);
			Log(4, 5, DailyLogStateEnum.RejectedDailyLog);
			Log(5, 6, DailyLogStateEnum.DraftDailyLog);
			await app.OpenProject(Project);

			var viewModel = new DailyLogListViewModel();
			// Waits for three groups, since no log is submitted and no fourth group should appear.
			await LocalServerApp.Until(() => viewModel.SearchedGroupedItems?.Count == 3, "the daily logs");

			var groups = viewModel.SearchedGroupedItems;
			Assert.Equal(new[] { "Rejected", "Drafts", "Approved" }, groups.Select(g => g.Name));
			Assert.Equal(new[] { 2, 3, 1 }, groups[2].Select(item => ((DailyLogListItemAuxiliaryData)item.Data).DailyLogID));
			Assert.False(viewModel.NoData);
			viewModel.Dispose();
		}

		/// <summary>
		/// The dashboard's daily log card shows a sent log's work package and its state in words.
		/// </summary>
		[Fact]
		public async Task TheDashboardCardShowsASentLogsStateInWords()
		{
			using var app = new LocalServerApp();
			var project = app.Server.Data.FindProject(Project);
			var jane = project.Members[0];
			project.DailyLogs.Add(new ServerDailyLog { ID = 1, Guid = "log1", Author = jane.User, CreatorRole = jane.Role, ResponsibleRole = project.Roles[1], EntryDate = new DateTime(2026, 3, 2), State = DailyLogStateEnum.SubmittedDailyLog });
			var tabs = await app.OpenProject(Project);

			// The first tab is a navigation page whose root is the dashboard. The card is found by
			// its view type, and its view model is cast from it.
			var dashboard = ((Xamarin.Forms.NavigationPage)tabs.Children[0]).RootPage;
			var card = (DashboardDailyLogCardViewModel)Views.FormsTestPlatform.Find<global::Field.Controls.Dashboard.DashboardDailyLogCardView>(dashboard).ViewModel;
			await LocalServerApp.Until(() => card.Items?.Any() == true, "the daily log card");

			var log = Assert.Single(card.Items);
			Assert.Equal(("Electrical works", "Submitted"), (log.Detail, log.StatusText));
		}

		[Theory]
		[InlineData("5|30|20260302080000-0a0b0c0d", true)]
		[InlineData("5|30", false)]
		[InlineData("x|30|20260302080000-0a0b0c0d", false)]
		[InlineData(null, false)]
		public void InstanceIDNamesTypePropertyAndEntry(string instanceID, bool valid)
		{
			Assert.Equal(valid, DailyLogUtilities.IsValidInstanceID(instanceID));
		}

		[Fact]
		public void EntriesAreOrderedByTheTimeTheirIDWasMade()
		{
			// A generated entry goes into GetInstanceID with type 5 and master 30. Parsing it back
			// must give the same three parts.
			var typeInstanceID = DailyLogUtilities.GenerateTypeInstanceID();
			var instanceID = DailyLogUtilities.GetInstanceID(5, 30, typeInstanceID);

			var (typeID, masterID, entry) = DailyLogUtilities.ParseInstanceID(instanceID);
			// The entry splits into an 8-character guid and a creation time, which must fall
			// within the last minute.
			var (guid, created) = DailyLogUtilities.ParseTypeInstanceID(entry);

			Assert.Equal((5, 30, typeInstanceID), (typeID, masterID, entry));
			Assert.Equal(8, guid.Length);
			Assert.InRange(created, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow.AddSeconds(1));
			// A value that is not in the generated entry format is rejected.
			Assert.False(DailyLogUtilities.IsValidTypeInstanceID("2026-0a0b0c0d"));
		}
	}
}
