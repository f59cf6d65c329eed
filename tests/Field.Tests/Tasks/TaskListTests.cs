using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Caching.Synchronization;
using Common.Utilities;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Models;
using Field.Service;
using Field.Tests.DailyLogs;
using Field.Utilities;
using Field.ViewModels;
using Field.Views;
using Xamarin.Forms;
using Xunit;

namespace Field.Tests.Tasks
{
	public class TaskListTests : IDisposable
	{
		const int DefectTypeID = 3;
		const int SafetyTypeID = 4;

		readonly FieldTestApp app = new FieldTestApp(p => p.CanCreateTasks = true);

		static readonly DateTime s_monday = new DateTime(2026, 3, 2);

		public TaskListTests()
		{
			TaskScreens.Start();
			app.Answers["GetTaskFolders2"] = request => new ResponseAPP_TaskFolderResult
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				Value = new APP_TaskFolderResult
				{
					Folders = new List<APP_TaskFolder>
					{
						new APP_TaskFolder { Name = "Inbox", FolderType = APP_TaskFolderTypeEnum.Inbox, Count = 3, Filters = new List<FolderFilterKindEnum> { FolderFilterKindEnum.Inbox, FolderFilterKindEnum.Rejected } },
						new APP_TaskFolder { Name = "All", FolderType = APP_TaskFolderTypeEnum.All, Count = 9, Filters = new List<FolderFilterKindEnum> { FolderFilterKindEnum.All } },
					},
					DraftCount = 2,
					HasDrafts = true,
					CustomFilterFolders = new List<APP_CustomTaskFilterFolder>
					{
						new APP_CustomTaskFilterFolder { Name = "Mine", Filters = new List<APP_CustomTaskFilter> { new APP_CustomTaskFilter { Name = "Electrical this week", ViewID = 77 } } },
					},
				}
			};
			app.Answers["GetTaskCompactItems4"] = request => new ResponseListTaskCompactItem
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				Value = new List<TaskCompactItem>
				{
					Item(1, "DEF-1", "No deadline", DefectTypeID, null, FolderFilterKindEnum.Inbox),
					Item(2, "DEF-2", "Friday", DefectTypeID, s_monday.AddDays(4), FolderFilterKindEnum.Rejected),
					Item(3, "SAF-3", "Tuesday", SafetyTypeID, s_monday.AddDays(1), FolderFilterKindEnum.Inbox),
				}
			};
		}

		public void Dispose()
		{
			TaskScreens.Settle();
			app.Dispose();
			TaskScreens.Stop();
		}

		static TaskCompactItem Item(int id, string identification, string title, int typeID, DateTime? deadline, FolderFilterKindEnum folder) => new TaskCompactItem
		{
			TaskID = id,
			IdentificationField = identification,
			TaskTitle = title,
			TypeID = typeID,
			Deadline = deadline,
			Folder = folder,
			ModifiedDate = s_monday,
			StatusColor = 1,
		};

		static async Task Until(Func<bool> condition, string what)
		{
			for (var i = 0; i < 200 && !condition(); i++)
				await Task.Delay(50);
			Assert.True(condition(), what);
		}

		/// <summary>
		/// The inbox list as the task folders page opens it, once its tasks have loaded.
		/// </summary>
		async Task<TaskListViewModel> OpenInbox()
		{
			var folders = new TaskFoldersViewModel();
			var changed = false;
			folders.ItemsChanged += (s, e) => changed = true;
			folders.Update();
			await Until(() => changed, "the task folders did not load");
			Assert.Equal(2, folders.GetFolderItems().Count);
			Assert.Equal("2", folders.DraftNumber);
			Assert.True(folders.ShowDrafts);

			var page = new TaskListPage(ProjectCache.Instance.TaskFolder.GetTaskFolder(APP_TaskFolderTypeEnum.Inbox));
			await Until(() => page.ViewModel.SearchedUngroupedItems?.Count == 3, "the inbox tasks did not load");
			return page.ViewModel;
		}

		static string[] Listed(TaskListViewModel list) => list.SearchedUngroupedItems.Select(t => t.IdentificationField).ToArray();

		[Fact]
		public async Task InboxListsTheFoldersTasksByDeadlineWithUndatedOnesLast()
		{
			var list = await OpenInbox();

			var request = app.Sent("GetTaskCompactItems4").Single();
			Assert.Equal(new[] { FolderFilterKindEnum.Inbox, FolderFilterKindEnum.Rejected }, FieldTestApp.Argument<List<FolderFilterKindEnum>>(request, "filters"));
			Assert.Equal(new[] { "SAF-3", "DEF-2", "DEF-1" }, Listed(list));
			Assert.StartsWith(Language.TranslateNumber(3, "1 task", "{0} tasks"), list.FooterText);
			Assert.Equal("Filter.png", list.RegistrationFilterButtonIcon);
		}

		[Fact]
		public async Task TypeFolderAndSearchFiltersNarrowTheList()
		{
			var list = await OpenInbox();
			var defect = new APP_TaskTemplate { TypeID = DefectTypeID, Name = "Defect" };

			list.TaskFilter.Templates = new List<FilterTaskTemplate> { FilterTaskTemplate.From(defect) };
			list.PerformFilter();
			Assert.Equal(new[] { "DEF-2", "DEF-1" }, Listed(list));
			Assert.Equal("FilterSelected.png", list.RegistrationFilterButtonIcon);

			list.TaskFilter.RemoveFilter(FolderFilterKindEnum.Rejected);
			list.PerformFilter();
			Assert.Equal(new[] { "DEF-1" }, Listed(list));

			list.TaskFilter.Templates = null;
			list.SetSearchText("tuesday");
			Assert.Equal(new[] { "SAF-3" }, Listed(list));
		}

		[Fact]
		public async Task TaskWithAQueuedActionIsMarkedAsUnsent()
		{
			var list = await OpenInbox();

			var update = new APP_PostTask { TaskID = 2, ProjectID = FieldTestApp.ProjectID, Title = "Friday", TypeID = DefectTypeID, Action = TaskActionEnum.Update };
			update.SetGuids();
			Outbox<TaskAction>.Instance.AddAction(new TaskAction(update, "DEF-2", null, null, null, false, false));
			list.Update(loadFromCache: true);

			await Until(() => list.SearchedUngroupedItems.Single(t => t.TaskID == 2).StatusColor == CalbedexColors.ColorToUInt(CalbedexColors.BlueDark), "the queued task is not marked");
			Assert.Equal(1u, list.SearchedUngroupedItems.Single(t => t.TaskID == 1).StatusColor);
		}

		[Fact]
		public async Task SavedFilterOpensTheServersListForItsView()
		{
			await OpenInbox();
			app.Answers["GetTaskCompactItemsByViewID"] = request => new ResponseListTaskCompactItem
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				Value = new List<TaskCompactItem> { Item(8, "DEF-8", "Cable tray", DefectTypeID, null, FolderFilterKindEnum.Ongoing) },
			};

			var filters = new CustomTaskFiltersPage();
			var navigation = new Common.Controls.ExtendedNavigationPage(filters);
			var saved = (CustomTaskFiltersViewModel)filters.BindingContext;
			Assert.Equal("Mine", saved.GroupedItems.Single().Name);
			Views.FormsTestPlatform.Find<ListView>(filters).NotifyRowTapped(0, 0);
			await Until(() => navigation.CurrentPage is TaskListPage, "the saved filter did not open");

			var list = ((TaskListPage)navigation.CurrentPage).ViewModel;
			await Until(() => list.SearchedUngroupedItems?.Any() == true, "the saved filter's tasks did not load");
			Assert.Equal(77, FieldTestApp.Argument<int>(app.Sent("GetTaskCompactItemsByViewID").Single(), "viewID"));
			Assert.Equal(new[] { "DEF-8" }, Listed(list));
			Assert.Equal("Electrical this week", list.PageTitle);
		}
	}
}
