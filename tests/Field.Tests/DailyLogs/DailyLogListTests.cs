using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Field.Service;
using Field.Utilities;
using Field.ViewModels;
using Xunit;

namespace Field.Tests.DailyLogs
{
	public class DailyLogListTests : IDisposable
	{
		readonly FieldTestApp app = new FieldTestApp();

		public void Dispose() => app.Dispose();

		static APP_CompactDailyLog Log(int id, int day) => new APP_CompactDailyLog { ID = id, EntryDate = new DateTime(2026, 3, day), StatusText = "s", WorkPackageText = "Concrete" };

		[Fact]
		public async Task LogsAreGroupedByStateWithTheNewestFirst()
		{
			app.Answers["GetDailyLogList"] = request => new ResponseAPP_DailyLogList
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				Value = new APP_DailyLogList
				{
					ApprovedDailyLogs = new List<APP_CompactDailyLog> { Log(1, 1), Log(2, 3), Log(3, 2) },
					SubmittedDailyLogs = new List<APP_CompactDailyLog>(),
					RejectedDailyLogs = new List<APP_CompactDailyLog> { Log(4, 5) },
					DraftDailyLogs = new List<APP_CompactDailyLog> { Log(5, 6) },
				}
			};

			var viewModel = new DailyLogListViewModel();
			for (var i = 0; i < 200 && viewModel.SearchedGroupedItems?.Any() != true; i++)
				await Task.Delay(50);

			var groups = viewModel.SearchedGroupedItems;
			Assert.Equal(new[] { "Rejected", "Drafts", "Approved" }, groups.Select(g => g.Name));
			Assert.Equal(new[] { 2, 3, 1 }, groups[2].Select(item => ((DailyLogListItemAuxiliaryData)item.Data).DailyLogID));
			Assert.False(viewModel.NoData);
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
			var typeInstanceID = DailyLogUtilities.GenerateTypeInstanceID();
			var instanceID = DailyLogUtilities.GetInstanceID(5, 30, typeInstanceID);

			var (typeID, masterID, entry) = DailyLogUtilities.ParseInstanceID(instanceID);
			var (guid, created) = DailyLogUtilities.ParseTypeInstanceID(entry);

			Assert.Equal((5, 30, typeInstanceID), (typeID, masterID, entry));
			Assert.Equal(8, guid.Length);
			Assert.InRange(created, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow.AddSeconds(1));
			Assert.False(DailyLogUtilities.IsValidTypeInstanceID("2026-0a0b0c0d"));
		}
	}
}
