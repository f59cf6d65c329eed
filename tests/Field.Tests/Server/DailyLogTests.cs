using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Caching.Synchronization;
using Field.Caching.Synchronization;
using Field.Controls.Cells;
using Field.Service;
using Field.ViewModels;
using Xunit;

namespace Field.Tests.Server
{
	public class DailyLogTests
	{
		const int Project = 1001;

		/// <summary>
		/// The compose view model loads the daily log form from the server, preselects the only work package, and
		/// sends the log through the task outbox; the server stores it and the daily log list shows it as submitted.
		/// </summary>
		[Fact]
		public async Task ComposedDailyLogIsSentThroughTheOutboxAndListed()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project);
			var compose = new ComposeDailyLogViewModel(0, false);
			await LocalServerApp.Until(() => compose.Template != null && !compose.IsBusy, "the daily log form");
			Assert.Equal("Electrical works", compose.Responsible?.Role.DisplayName);
			compose.SubmittedDate = new DateTime(2026, 2, 10);
			compose.NewTask.Description = "Cable pulling on level 2";

			await compose.ValidateAndSend();

			await LocalServerApp.Until(() => Outbox<TaskAction>.Instance.GetActions().Count == 0, "the outbox to send the daily log");
			var stored = Assert.Single(app.Server.Data.FindProject(Project).DailyLogs);
			Assert.Equal((new DateTime(2026, 2, 10), "Electrical works", "Cable pulling on level 2", DailyLogStateEnum.SubmittedDailyLog),
				(stored.EntryDate, stored.ResponsibleRole.Name, stored.Description, stored.State));

			var list = new DailyLogListViewModel();
			await list.Update();
			var group = Assert.Single(list.GroupedItems);
			var item = Assert.IsType<DailyLogListItem>(Assert.Single(group));
			Assert.Equal(("Electrical works", stored.ID), (item.VerticalDetail, ((DailyLogListItemAuxiliaryData)item.Data).DailyLogID));
			list.Dispose();
		}
	}
}
