/*
 * Builds project 1001 on LocalServerApp's server with four tasks of known types, deadlines and
 * roles, then opens the app. The tests walk the real navigation to the task folders and the inbox,
 * check sorting, filters, search, the mark on a task with an unsent outbox action, the folder
 * page's Android views, and sending a reminder from a task opened by link. Open adds the server
 * data before OpenProject, so the app's first load already sees it. OpenInbox waits for exactly
 * three tasks before returning.
 */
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
using Field.Tests.Server;
using Field.Tests.Views;
using Field.Utilities;
using Field.ViewModels;
using Field.Views;
using Xamarin.Forms;
using Xunit;

namespace Field.Tests.Tasks
{
	/// <summary>
	/// The task folders and lists of Harbour Offices with three tasks in the user's inbox (two Defects and a Safety
	/// issue) and one with the electrical role, on the server replacement.
	/// </summary>
	public class TaskListTests
	{
		const int Project = 1001;
		const int DefectTypeID = 1;
		const int SafetyTypeID = 4;

		/// <summary>
		/// A fixed day that serves as the creation and modification time of every task and as the
		/// base for the deadlines.
		/// </summary>
		static readonly DateTime s_monday = new DateTime(2026, 3, 2);

		static async Task<LocalServerApp> Open()
		{
			var app = new LocalServerApp();
			var project = app.Server.Data.FindProject(Project);
			// Adds the Safety type with deadlines enabled, so that Add can find a template for
			// SafetyTypeID.
			project.TaskTemplates.Add(new APP_TaskTemplate { ID = 10014, TypeID = SafetyTypeID, Name = "Safety", Prefix = "SAF", IsActive = true, HasDeadline = true });
			// Numbers follow the order of the calls (count + 1), so the four tasks below become
			// DEF1, DEF2, SAF3 and DEF4.
			void Add(string title, int typeID, DateTime? deadline, FieldServer.ServerRole responsible)
			{
				var template = project.TaskTemplates.Single(t => t.TypeID == typeID);
				project.Tasks.Add(new FieldServer.ServerTask
				{
					ID = app.Server.Data.NextTaskID(), Project = project, Guid = Guid.NewGuid().ToString(), Template = template, Prefix = template.Prefix,
					Number = project.Tasks.Count + 1, Title = title, Deadline = deadline, CreatedForRole = project.Roles[0], ResponsibleRole = responsible,
					RevisionID = 1, Created = s_monday, Modified = s_monday,
				});
			}
			// The first three tasks have Roles[0] as responsible; Cable tray goes to Roles[1],
			// which keeps it out of the three inbox tasks.
			Add("No deadline", DefectTypeID, null, project.Roles[0]);
			// Four days after the base day, and for Tuesday below one day after it.
			Add("Friday", DefectTypeID, s_monday.AddDays(4), project.Roles[0]);
			Add("Tuesday", SafetyTypeID, s_monday.AddDays(1), project.Roles[0]);
			Add("Cable tray", DefectTypeID, s_monday, project.Roles[1]);
			await app.OpenProject(Project);
			return app;
		}

		/// <summary>
		/// The inbox list as the user opens it: Tasks on the More tab (pressed on the bottom bar), then its Inbox row
		/// tapped, once its tasks have loaded.
		/// </summary>
		static async Task<TaskListViewModel> OpenInbox(LocalServerApp app)
		{
			app.PressTab("More");
			var more = (MorePage)LocalServerApp.Shown;
			// The More tab's entries load after the page is shown, so they are awaited before
			// Tasks is clicked.
			await LocalServerApp.Until(() => more.Table.Items?.Any() == true, "the More tab's entries");
			app.OnMain(() => Row(more, "Tasks").Clicked());
			await LocalServerApp.Until(() => LocalServerApp.Shown is TaskFoldersPage, "the task folders");
			var folders = (TaskFoldersPage)LocalServerApp.Shown;
			await LocalServerApp.Until(() => Row(folders, "Inbox")?.Visible == true, "the inbox row");
			app.OnMain(() => Row(folders, "Inbox").Clicked());
			await LocalServerApp.Until(() => LocalServerApp.Shown is TaskListPage, "the inbox");
			var page = (TaskListPage)LocalServerApp.Shown;
			// Returns only when all three inbox tasks are listed, so tests can read the list at
			// once.
			await LocalServerApp.Until(() => page.ViewModel.SearchedUngroupedItems?.Count == 3, "the inbox tasks");
			return page.ViewModel;
		}

		/// <summary>
		/// Gives the first navigation entry with that label in any section, or null while the table
		/// is not loaded yet.
		/// </summary>
		static Common.Controls.Form.NavigateFormEntry Row(Common.Controls.Form.TablePage page, string label) =>
			page.Table.Items?.SelectMany(s => s.Children).OfType<Common.Controls.Form.NavigateFormEntry>().FirstOrDefault(e => e.Label == label);

		/// <summary>
		/// The identification of each listed task, in the order shown.
		/// </summary>
		static string[] Listed(TaskListViewModel list) => list.SearchedUngroupedItems.Select(t => t.IdentificationField).ToArray();

		[Fact]
		public async Task InboxListsTheFoldersTasksByDeadlineWithUndatedOnesLast()
		{
			using var app = await Open();
			var list = await OpenInbox(app);

			// SAF3, due Tuesday, comes before DEF2, due Friday, and the undated DEF1 comes last;
			// DEF4 is absent because it belongs to the other role.
			Assert.Equal(new[] { "SAF3", "DEF2", "DEF1" }, Listed(list));
			Assert.StartsWith(Language.TranslateNumber(3, "1 task", "{0} tasks"), list.FooterText);
			Assert.Equal("Filter.png", list.RegistrationFilterButtonIcon);
		}

		[Fact]
		public async Task TypeFolderAndSearchFiltersNarrowTheList()
		{
			using var app = await Open();
			var list = await OpenInbox(app);
			var defect = ProjectCache.Instance.TaskConfiguration.Templates.Single(t => t.TypeID == DefectTypeID);

			// Filtering on the Defect template keeps DEF2 and DEF1 in deadline order and switches
			// the icon to the selected one.
			list.TaskFilter.Templates = new List<FilterTaskTemplate> { FilterTaskTemplate.From(defect) };
			list.PerformFilter();
			Assert.Equal(new[] { "DEF2", "DEF1" }, Listed(list));
			Assert.Equal("FilterSelected.png", list.RegistrationFilterButtonIcon);

			// The template filter is dropped first, so the search alone decides the list;
			// "tuesday" matches the title Tuesday despite the case.
			list.TaskFilter.Templates = null;
			list.SetSearchText("tuesday");
			Assert.Equal(new[] { "SAF3" }, Listed(list));
		}

		[Fact]
		public async Task TaskWithAQueuedActionIsMarkedAsUnsent()
		{
			using var app = await Open();
			var list = await OpenInbox(app);
			var friday = list.SearchedUngroupedItems.Single(t => t.TaskTitle == "Friday");
			var other = list.SearchedUngroupedItems.Single(t => t.TaskTitle == "No deadline");
			var color = other.StatusColor;
			// The server is disposed before the update is queued, so that action cannot be sent
			// and stays in the outbox.
			app.Server.Dispose();

			var update = new APP_PostTask { TaskID = friday.TaskID, ProjectID = Project, Title = "Friday", TypeID = DefectTypeID, Action = TaskActionEnum.Update };
			update.SetGuids();
			Outbox<TaskAction>.Instance.AddAction(new TaskAction(update, "DEF2", null, null, null, false, false));
			// The list reloads from the cache and marks the task that has an action waiting in the
			// outbox.
			list.Update(loadFromCache: true);

			// Only the task with the queued update turns BlueDark; the color of the other task is
			// checked to be unchanged.
			await LocalServerApp.Until(() => list.SearchedUngroupedItems.Single(t => t.TaskID == friday.TaskID).StatusColor == CalbedexColors.ColorToUInt(CalbedexColors.BlueDark), "the queued task's mark");
			Assert.Equal(color, list.SearchedUngroupedItems.Single(t => t.TaskID == other.TaskID).StatusColor);
		}

		/// <summary>
		/// More › Tasks: the task folders page lists the server's folders with their counts (its footer follows the
		/// folder cache, whose updates end on a pool thread).
		/// </summary>
		[Fact]
		public async Task TaskFoldersFromTheMorePageListTheFoldersWithTheirCounts()
		{
			using var app = await Open();
			app.PressTab("More");
			app.Tap("Tasks");
			await LocalServerApp.Until(() => LocalServerApp.Top is TaskFoldersPage, "the task folders page");
			var form = FormsTestPlatform.Find<Common.Controls.Form.FormView>(LocalServerApp.Top);

			await LocalServerApp.Until(() => form.Items?.SelectMany(s => s.Children).OfType<Common.Controls.Form.NavigateFormEntry>()
				.Any(e => e.Label == "Inbox" && e.Value == "3") == true, "the Inbox folder with its 3 tasks");
			// The second's wait leaves time for a late folder cache update before the views are
			// counted.
			await Task.Delay(1000);
			// Its Android view holds a view for each shown section, then the footer.
			var (sections, views) = (0, new List<Android.Views.View>());
			app.OnMain(() =>
			{
				// A section counts only when it is visible and has at least one visible child, as
				// only those are expected to get a section view.
				sections = form.Items.Count(s => s.Visible && s.Children.Any(c => c.Visible));
				// The renderer's control holds a single container, whose children are read on the
				// main thread.
				var container = (Android.Views.ViewGroup)((Common.Droid.CustomRenderers.FormViewRenderer)Xamarin.Forms.Platform.Android.Platform.GetRenderer(form)).Control.GetChildAt(0);
				views = Enumerable.Range(0, container.ChildCount).Select(container.GetChildAt).ToList();
			});
			// Each shown section has exactly one section view, and the last view is not a section,
			// as the footer comes last.
			Assert.Equal(sections, views.OfType<Common.Droid.Controls.FormEntries.FormSection_Android>().Count());
			Assert.IsNotType<Common.Droid.Controls.FormEntries.FormSection_Android>(views.Last());
		}

		/// <summary>
		/// A task's link opens its page; Send reminder there gives the reminder page, whose Send button is enabled once
		/// the recipients are in; sent to a member, the reminder is logged to the task.
		/// </summary>
		[Fact]
		public async Task ReminderFromTheTaskPageIsSentWithItsSendButton()
		{
			using var app = await Open();
			var task = app.Server.Data.FindProject(Project).Tasks.Single(t => t.Title == "Friday");
			// The link gives the task ID and then the project ID, and opens the task page from an
			// intent the way an outside link would.
			app.StartIntent(new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse($"calbedex:opentask/{task.ID}/{Project}")));
			await LocalServerApp.Until(() => LocalServerApp.Top is ReportPage page && page.ToolbarItems.Any(t => t.Text == "Send reminder"), "the task's page");
			app.PressToolbar("Send reminder");
			// Waits until the view model shows its Send button, which happens after the recipients
			// have loaded.
			await LocalServerApp.Until(() => LocalServerApp.Top is TaskReminderPage page && ((TaskReminderViewModel)page.BindingContext).ShowSendButton, "the reminder page");
			var reminder = (TaskReminderViewModel)LocalServerApp.Top.BindingContext;
			var send = LocalServerApp.Top.ToolbarItems.Single(t => t.Text == "Send");

			Assert.True(send.IsEnabled);
			// Selects the first recipient by site user ID and adds the message before Send is
			// pressed.
			reminder.SelectedRecipientSiteUserIDs = new List<int> { reminder.Recipients.First().SiteUserID };
			reminder.Message = "Please fix before Friday";
			app.PressToolbar("Send");
			// Waits for the server to log an entry on the task; the entry's description line must
			// hold the message.
			await LocalServerApp.Until(() => task.Entries.Any(), "the reminder logged to the task");
			Assert.Equal("Please fix before Friday", task.Entries.Last().Lines.Single(l => l.IsDescription).Value);
		}
	}
}
