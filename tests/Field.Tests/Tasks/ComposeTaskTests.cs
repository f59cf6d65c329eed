using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Common.Caching.Synchronization;
using Common.Models;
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
	public class ComposeTaskTests : IDisposable
	{
		const int MyRoleID = 10;
		const int ContractorRoleID = 11;
		const int DefectTypeID = 3;

		readonly FieldTestApp app = new FieldTestApp(p => p.CanCreateTasks = true);
		readonly List<string> pageAlerts = new List<string>();
		readonly List<string> alertMessages = new List<string>();

		public ComposeTaskTests()
		{
			TaskScreens.Start();
			app.Answers["GetTaskConfiguration"] = request => new ResponseAPP_TaskConfiguration { Result = RemoteResponseExecutionResultEnum.Success, Value = configuration };
			app.Answers["GetProjectConfiguration"] = request => new ResponseAPP_ProjectConfiguration { Result = RemoteResponseExecutionResultEnum.Success, Value = new APP_ProjectConfiguration { AddressBook2 = new APP_AddressBook(), UserProfileData = new UserProfileData { FirstName = "Ada" } } };
			app.Answers["CommitTask5"] = request => new ResponseAPP_Task { Result = RemoteResponseExecutionResultEnum.Success };
			MessagingCenter.Subscribe<Page, Xamarin.Forms.Internals.AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
			{
				lock (pageAlerts)
				{
					pageAlerts.Add(alert.Title);
					alertMessages.Add(alert.Message);
				}
				// The one question a new task without a location asks is answered "send anyway".
				alert.SetResult(alert.Accept == "Send without location");
			});
			app.Answers["SaveDraft3"] = request => new ResponseAPP_Draft { Result = RemoteResponseExecutionResultEnum.Success, Value = Saved(FieldTestApp.Argument<APP_PostTask>(request, "draft")) };
			TaskDataRecovery.Clear();
		}

		public void Dispose()
		{
			MessagingCenter.Unsubscribe<Page, Xamarin.Forms.Internals.AlertArguments>(this, Page.AlertSignalName);
			TaskDataRecovery.Clear();
			TaskScreens.Settle();
			app.Dispose();
			TaskScreens.Stop();
		}

		/// <summary>
		/// One creating role with one contractor below it; one active defect type the user may
		/// create.
		/// </summary>
		readonly APP_TaskConfiguration configuration = Configuration();

		static APP_TaskConfiguration Configuration() => new APP_TaskConfiguration
		{
			Roles = new List<APP_Role>
			{
				new APP_Role { RoleID = MyRoleID, AllowCreateTask = true, RoleType = RoleTypeEnum.Task, UserOnRole = true },
				new APP_Role { RoleID = ContractorRoleID, ParentID = MyRoleID, RoleType = RoleTypeEnum.Task, WorkPackageName = "Electrician" },
			},
			Subordinates = new List<APP_Subordinate>
			{
				new APP_Subordinate { Role = new APP_Role { RoleID = ContractorRoleID, ParentID = MyRoleID, RoleType = RoleTypeEnum.Task, WorkPackageName = "Electrician" } },
			},
			Templates = new List<APP_TaskTemplate>
			{
				new APP_TaskTemplate { TypeID = DefectTypeID, Name = "Defect", Prefix = "DEF", IsActive = true },
			},
			TaskTypePermissionsList = new List<TaskTypePermissions> { new TaskTypePermissions { TaskTypeID = DefectTypeID, SiteUserCreateAllowed = true } },
		};

		/// <summary>
		/// The server's copy of a saved draft: numbered, the user's own.
		/// </summary>
		static APP_Draft Saved(APP_PostTask draft) => new APP_Draft { DraftID = 5, DraftGuid = draft.DraftGuid, Title = draft.Title, TypeID = draft.TypeID, IsPersonal = true };

		static string Refuse(string message)
		{
			System.Threading.Thread.Sleep(300);
			return "<Response Result=\"InvalidInput\" Message=\"" + message + "\"/>";
		}

		static ComposeTaskViewModel ViewModelOf(ComposeTaskPage page) =>
			(ComposeTaskViewModel)typeof(ComposeTaskPage).GetField("ViewModel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);

		static async Task Until(Func<bool> condition, string what)
		{
			for (var i = 0; i < 200 && !condition(); i++)
				await Task.Delay(50);
			Assert.True(condition(), what);
		}

		/// <summary>
		/// Waits until the page has built its form from the loaded data.
		/// </summary>
		static Task Ready(ComposeTaskPage page, ComposeTaskViewModel viewModel) =>
			Until(() => viewModel.IsReady && NavigationPage.GetBackButtonTitle(page) != null, "the compose page did not load");

		/// <summary>
		/// The page the task list's "new" button opens, once the project's last used type is the
		/// defect type and the task configuration has loaded.
		/// </summary>
		async Task<(ComposeTaskPage, ComposeTaskViewModel)> OpenNewTask()
		{
			Assert.True(await ProjectCache.Instance.TaskConfiguration.IsCacheDataReady());
			ProjectCache.Instance.Settings.TaskTypeID = DefectTypeID;
			ProjectCache.Instance.Settings.ResponsibleRoleID = 0;
			ProjectCache.Instance.Settings.Deadline = null;
			var page = Assert.IsType<ComposeTaskPage>(await RegistrationUtilities.GetNewRegistrationPage(RegistrationMode.Task));
			var viewModel = ViewModelOf(page);
			// As on screen: the page's alerts are shown (and answered above) instead of waiting.
			typeof(VisualElement).GetProperty(nameof(VisualElement.IsPlatformEnabled)).SetValue(page, true);
			await Ready(page, viewModel);
			return (page, viewModel);
		}

		[Fact]
		public async Task NewTaskIsQueuedAndPostedWithItsTypeTitleAndResponsible()
		{
			var (page, viewModel) = await OpenNewTask();
			Assert.Equal("Defect", viewModel.TemplateName);
			Assert.Equal(ContractorRoleID, viewModel.Responsible?.Role.RoleID);

			viewModel.Title = "Socket loose";
			viewModel.Description = "Kitchen, left of the window";
			viewModel.SendCommand.Execute(null);
			await Until(() => app.Sent("CommitTask5").Any(), "the task was not posted");
			await Until(() => !Outbox<TaskAction>.Instance.GetActions().Any(), "the sent task stayed in the outbox");

			var task = FieldTestApp.Argument<APP_PostTask>(app.Sent("CommitTask5").Single(), "task");
			Assert.Equal(TaskActionEnum.New, task.Action);
			Assert.Equal(DefectTypeID, task.TypeID);
			Assert.Equal("Socket loose", task.Title);
			Assert.Equal("Kitchen, left of the window", task.Description);
			Assert.Equal(ContractorRoleID, task.ResponsibleRoleID);
			Assert.Equal(FieldTestApp.ProjectID, task.ProjectID);
			Assert.False(task.SaveAsDraft);
			Assert.Equal(new[] { "No location" }, pageAlerts);
			Assert.Equal(ContractorRoleID, ProjectCache.Instance.Settings.ResponsibleRoleID);
		}

		[Theory]
		[InlineData("  ", false, "Missing fields", "Subject")]
		[InlineData("Socket loose", true, "Missing fields", "Responsible")]
		[InlineData("0123456789012345678901234567890123456789012345678901234567890123456789012345678901234567890123456789X", false, "Title too long", null)]
		public async Task IncompleteTaskIsRefusedAndNothingIsQueued(string title, bool clearResponsible, string alert, string missing)
		{
			var (page, viewModel) = await OpenNewTask();
			viewModel.Title = title;
			if (clearResponsible)
				viewModel.Responsible = null;

			await viewModel.ValidateAndSend();

			Assert.Equal(new[] { alert }, pageAlerts);
			if (missing != null)
				Assert.EndsWith("• " + missing, alertMessages.Single());
			Assert.Empty(Outbox<TaskAction>.Instance.GetActions());
			Assert.Empty(app.Sent("CommitTask5"));
		}

		[Fact]
		public async Task DraftIsSavedThroughTheDraftServiceWithoutTheRequiredFields()
		{
			var (page, viewModel) = await OpenNewTask();
			viewModel.Title = "Socket loose";
			viewModel.Responsible = null;

			viewModel.SaveAsDraft();
			await Until(() => app.Sent("SaveDraft3").Any(), "the draft was not saved");
			await Until(() => !Outbox<TaskAction>.Instance.GetActions().Any(), "the saved draft stayed in the outbox");

			var draft = FieldTestApp.Argument<APP_PostTask>(app.Sent("SaveDraft3").Single(), "draft");
			Assert.True(draft.SaveAsDraft);
			Assert.Equal(DefectTypeID, draft.TypeID);
			Assert.Empty(app.Sent("CommitTask5"));
			Assert.Empty(pageAlerts);

			var drafts = new DraftsViewModel();
			drafts.Update(loadFromCache: true);
			await Until(() => drafts.SearchedGroupedItems?.SelectMany(g => g).Any() == true, "the drafts page does not list the draft");
			var listed = drafts.SearchedGroupedItems.SelectMany(g => g).Single();
			Assert.Equal(5, listed.Draft.DraftID);
			Assert.Equal("Socket loose", listed.Title);
		}

		[Fact]
		public async Task RefusedTaskShowsAsFailedInTheOutboxAndReopensWithTheServersWholeMessage()
		{
			var refusal = "The responsible role was removed from the project. Please choose another responsible and send the task again.";
			var answer = app.Server.Reply;
			// The refusal takes a moment, as over the network: the outbox page sends again when it
			// opens and shows the answer once it comes.
			app.Server.Reply = request => (string)request.Attribute("Name") == "CommitTask5"
				? Refuse(refusal)
				: answer(request);
			var (page, viewModel) = await OpenNewTask();
			viewModel.Title = "Socket loose";
			viewModel.SendCommand.Execute(null);
			await Until(() => Outbox<TaskAction>.Instance.GetActions().Any(a => a.Failed), "the refusal was not kept");

			var outbox = new OutboxViewModel();
			// The page sends the failed task once more when it opens; it is refused again.
			await Until(() => app.Sent("CommitTask5").Count == 2 && !Outbox<TaskAction>.Instance.Updating
				&& outbox.SearchedGroupedItems?.SelectMany(g => g).Any(i => i.Status == L.T("Failed to send")) == true, "the outbox does not show the failed task");
			var item = outbox.SearchedGroupedItems.SelectMany(g => g).Single();
			Assert.Equal("DEF Socket loose", item.Name);
			Assert.Equal(refusal, item.Error);

			var (reopened, title, message) = outbox.GetPage(item);
			var reopenedModel = ViewModelOf(Assert.IsType<ComposeTaskPage>(reopened));
			await Ready((ComposeTaskPage)reopened, reopenedModel);
			Assert.Equal(refusal, reopenedModel.CommitMessage);
			Assert.Equal("Socket loose", reopenedModel.Title);
		}

		[Fact]
		public async Task ResponsiblePickerOffersTheTypesAllowedRolesWithTheCurrentOneMarked()
		{
			configuration.Subordinates.Add(new APP_Subordinate { Role = new APP_Role { RoleID = 12, ParentID = MyRoleID, RoleType = RoleTypeEnum.Task, WorkPackageName = "Plumbing", DisplayName = "Plumber", DisciplineID = 7 } });
			configuration.Subordinates.Add(new APP_Subordinate { Role = new APP_Role { RoleID = 13, ParentID = MyRoleID, RoleType = RoleTypeEnum.Task, WorkPackageName = "Painting", DisplayName = "Painter", DisciplineID = 8 } });
			configuration.TaskTypePermissionsList[0].ProjectWideDisabledDisciplines = new List<int> { 8 };
			var (page, viewModel) = await OpenNewTask();
			var navigation = new Common.Controls.ExtendedNavigationPage(page);
			Assert.Equal(ContractorRoleID, viewModel.Responsible?.Role.RoleID);

			typeof(ComposeTaskPage).GetMethod("Responsible_Tapped", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, null);
			await Until(() => navigation.CurrentPage is SelectResponsiblePage, "the responsible picker did not open");
			var picker = (SelectResponsiblePage)navigation.CurrentPage;
			var choices = (SelectResponsibleViewModel)picker.BindingContext;

			Assert.Equal(new[] { "Electrician", "Plumbing" }, choices.GroupedItems.Select(g => g.Name));
			var rows = choices.GroupedItems.SelectMany(g => g).Cast<ResponsibleItem>().ToList();
			Assert.Equal(new[] { ContractorRoleID }, rows.Where(r => r.Checked).Select(r => r.Subordinate.Role.RoleID));

			Views.FormsTestPlatform.Find<ListView>(picker).NotifyRowTapped(1, 0);
			Assert.Equal(12, viewModel.NewTask.ResponsibleRoleID);
			Assert.Equal("Plumbing", viewModel.Responsible.Role.WorkPackageName);
		}

		[Fact]
		public async Task TypePickerListsTheCreatableTypesSafetyObservationsFirstWithTheCurrentOneSelected()
		{
			configuration.Templates.Add(new APP_TaskTemplate { TypeID = 5, Name = "Observation", Prefix = "SO", IsActive = true, IsSafetyObservation = true });
			configuration.Templates.Add(new APP_TaskTemplate { TypeID = 6, Name = "Crack", Prefix = "CRK", IsActive = true });
			configuration.Templates.Add(new APP_TaskTemplate { TypeID = 7, Name = "Audit", Prefix = "AUD", IsActive = true });
			configuration.Templates.Add(new APP_TaskTemplate { TypeID = 8, Name = "Old", Prefix = "ALT", IsActive = false });
			configuration.TaskTypePermissionsList.AddRange(new[]
			{
				new TaskTypePermissions { TaskTypeID = 5, SiteUserCreateAllowed = true },
				new TaskTypePermissions { TaskTypeID = 6, SiteUserCreateAllowed = true },
				new TaskTypePermissions { TaskTypeID = 7, SiteUserCreateAllowed = false },
				new TaskTypePermissions { TaskTypeID = 8, SiteUserCreateAllowed = true },
			});
			var (page, viewModel) = await OpenNewTask();

			typeof(ComposeTaskPage).GetMethod("ToolbarTitleClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, null);
			await Until(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.OfType<SelectRegistrationTypePage>().Any(), "the type picker did not open");
			var picker = Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.OfType<SelectRegistrationTypePage>().Last();
			await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(false);

			var types = picker.ViewModel.RegistrationTypesTreeRoot.Children.Cast<Common.Models.ExtendedTreeNode>().ToList();
			Assert.Equal(new[] { "(SO) Observation", "(CRK) Crack", "(DEF) Defect" }, types.Select(t => t.Title));
			Assert.Equal(new[] { "(DEF) Defect" }, types.Where(t => t.IsSelected).Select(t => t.Title));
		}
	}
}
