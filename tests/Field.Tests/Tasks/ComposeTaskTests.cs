/*
 * Drives the compose page of a new task against LocalServerApp's in-process server: validation
 * alerts, a refused send that shows in the outbox and reopens, the responsible and type pickers,
 * and the crash recovery copy. OpenNewTask sets the task type, builds the page through
 * RegistrationUtilities and waits on Ready. ViewModelOf then reaches the page's private view model
 * by reflection, so tests can set fields and call ValidateAndSend directly. Each test owns a
 * LocalServerApp in a using block. The outbox, ProjectCache and PopupNavigation are singletons
 * shared across the app, so a test's assertions read that global state.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Common.Caching.Synchronization;
using Common.Utilities;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Models;
using Field.Service;
using Field.Tests.Server;
using Field.Utilities;
using Field.ViewModels;
using Field.Views;
using FieldServer;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace Field.Tests.Tasks
{
	/// <summary>
	/// The compose page of a new task in Harbour Offices (one Defect type, the electrical role below the user's), against
	/// the server replacement.
	/// </summary>
	public class ComposeTaskTests
	{
		const int Project = 1001;

		/// <summary>
		/// Reflection on the non-public ViewModel field; if that field is renamed, GetField returns
		/// null and GetValue throws a NullReferenceException.
		/// </summary>
		static ComposeTaskViewModel ViewModelOf(ComposeTaskPage page) =>
			(ComposeTaskViewModel)typeof(ComposeTaskPage).GetField("ViewModel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);

		/// <summary>
		/// Ready needs both conditions: the view model must be loaded, and the back button title
		/// must be set on the page.
		/// </summary>
		static Task Ready(ComposeTaskPage page) =>
			LocalServerApp.Until(() => ViewModelOf(page).IsReady && NavigationPage.GetBackButtonTitle(page) != null, "the compose page");

		/// <summary>
		/// The page the task list's "new" button opens, the Defect type last used, shown so that its alerts are.
		/// </summary>
		static async Task<(ComposeTaskPage, ComposeTaskViewModel)> OpenNewTask()
		{
			// The type ID is stored in the settings before the page is built, so the new page
			// opens with that type selected.
			ProjectCache.Instance.Settings.TaskTypeID = 1;
			var page = Assert.IsType<ComposeTaskPage>(await RegistrationUtilities.GetNewRegistrationPage(RegistrationMode.Task));
			// IsPlatformEnabled is set by reflection on VisualElement instead of rendering the
			// page.
			typeof(VisualElement).GetProperty(nameof(VisualElement.IsPlatformEnabled)).SetValue(page, true);
			await Ready(page);
			return (page, ViewModelOf(page));
		}

		/// <summary>
		/// The first case has a blank title, so Subject is missing. The second has a valid title
		/// but no responsible. The third is a 101-character title (ten copies of the ten digits
		/// plus X), which gives its own alert and no missing-field line.
		/// </summary>
		[Theory]
		[InlineData("  ", false, "Missing fields", "Subject")]
		[InlineData("Socket loose", true, "Missing fields", "Responsible")]
		[InlineData("0123456789012345678901234567890123456789012345678901234567890123456789012345678901234567890123456789X", false, "Title too long", null)]
		public async Task IncompleteTaskIsRefusedAndNothingIsQueued(string title, bool clearResponsible, string alert, string missing)
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project);
			var (page, viewModel) = await OpenNewTask();
			viewModel.Title = title;
			// Single() assumes the project offers exactly one subordinate role; it throws
			// otherwise.
			viewModel.Responsible = clearResponsible ? null : ProjectCache.Instance.TaskConfiguration.Subordinates.Single();

			// Not awaited yet, because the send waits on the alert and only finishes after the
			// alert's button is pressed below.
			var sending = viewModel.ValidateAndSend();

			await LocalServerApp.Until(() => LocalServerApp.Dialogs.Any(), "the alert");
			var shown = Assert.Single(LocalServerApp.Dialogs);
			Assert.Equal(alert, shown.Title);
			if (missing != null)
				Assert.EndsWith("• " + missing, shown.Message);
			// The alert has exactly one button, and pressing it lets the pending send finish.
			app.PressDialog(shown.ButtonTexts.Values.Single());
			await sending;
			// A refused task must leave the outbox empty and the server project with no tasks.
			Assert.Empty(Outbox<TaskAction>.Instance.GetActions());
			Assert.Empty(app.Server.Data.FindProject(Project).Tasks);
		}

		/// <summary>
		/// A task the server refuses (the user left the project) shows as failed on the outbox page, which reopens it
		/// with the server's message.
		/// </summary>
		[Fact]
		public async Task RefusedTaskShowsAsFailedInTheOutboxAndReopensWithTheServersWholeMessage()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project);
			var (page, viewModel) = await OpenNewTask();
			viewModel.Title = "Socket loose";
			viewModel.Responsible = ProjectCache.Instance.TaskConfiguration.Subordinates.Single();
			// With the members gone, the server refuses the task with "no access to project 1001".
			app.Server.Data.FindProject(Project).Members.Clear();
			await viewModel.ValidateAndSend();
			await LocalServerApp.Until(() => Outbox<TaskAction>.Instance.GetActions().Any(a => a.Failed), "the refusal");

			// Subscribing only after the first send is over keeps that send's Finished event from
			// setting resent.
			await LocalServerApp.Until(() => !Outbox<TaskAction>.Instance.Updating, "the first send");
			var resent = false;
			Outbox<TaskAction>.Instance.Finished += (s, e) => resent = true;
			var outbox = new OutboxViewModel();
			// The page sends the refused task again; it is opened once that send is done.
			await LocalServerApp.Until(() => resent
				&& outbox.SearchedGroupedItems?.SelectMany(g => g).Any(i => i.Status == L.T("Failed to send")) == true, "the outbox page's failed task");
			// Single() checks that the outbox page lists exactly one item across all groups.
			var item = outbox.SearchedGroupedItems.SelectMany(g => g).Single();
			// The outbox item's name is the type prefix followed by the title, and its error is
			// the server's text unchanged.
			Assert.Equal(("DEF Socket loose", "no access to project 1001"), (item.Name, item.Error));

			// Only the page is used here; the title and message from the tuple are not checked.
			var (reopened, title, message) = outbox.GetPage(item);
			await Ready(Assert.IsType<ComposeTaskPage>(reopened));
			// The reopened page carries the server's refusal in CommitMessage and keeps the title
			// that was typed.
			Assert.Equal(("no access to project 1001", "Socket loose"), (ViewModelOf((ComposeTaskPage)reopened).CommitMessage, ViewModelOf((ComposeTaskPage)reopened).Title));
			Assert.Empty(app.Server.Data.FindProject(Project).Tasks);
		}

		/// <summary>
		/// The responsible picker offers the roles below the user's by work package, the current one checked; a tap
		/// makes another the task's responsible.
		/// </summary>
		[Fact]
		public async Task ResponsiblePickerOffersTheRolesBelowTheUsersWithTheCurrentOneMarked()
		{
			using var app = new LocalServerApp();
			var project = app.Server.Data.FindProject(Project);
			// The new role takes the company of Roles[1], so it is offered next to the electrical
			// role.
			var plumbing = new ServerRole { ID = 10019, Name = "Plumbing works", Company = project.Roles[1].Company };
			project.Roles.Add(plumbing);
			// Mapping the role to its own work package is what gives the picker a second group
			// named Plumbing.
			project.RoleWorkPackages[plumbing] = new APP_WorkPackage { ID = 10019, Name = "Plumbing", Workflows = new System.Collections.Generic.List<APP_Workflow>() };
			await app.OpenProject(Project);
			var (page, viewModel) = await OpenNewTask();
			// The navigation page wraps the compose page so that Responsible_Tapped has somewhere
			// to push the picker, and CurrentPage shows when the push has happened.
			var navigation = new Common.Controls.ExtendedNavigationPage(page);
			viewModel.Responsible = ProjectCache.Instance.TaskConfiguration.Subordinates.First(r => r.Role.DisplayName == "Electrical works");

			// The private tap handler is invoked by reflection with no arguments, in place of a
			// real tap on the field.
			typeof(ComposeTaskPage).GetMethod("Responsible_Tapped", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, null);
			await LocalServerApp.Until(() => navigation.CurrentPage is SelectResponsiblePage, "the responsible picker");
			var picker = (SelectResponsiblePage)navigation.CurrentPage;
			var choices = (SelectResponsibleViewModel)picker.BindingContext;

			// Groups are named after the roles' work packages, in this order.
			Assert.Equal(new[] { "Electrical installation", "Plumbing" }, choices.GroupedItems.Select(g => g.Name));
			var rows = choices.GroupedItems.SelectMany(g => g).Cast<ResponsibleItem>().ToList();
			// Only the current responsible, Electrical works, is checked.
			Assert.Equal(new[] { "Electrical works" }, rows.Where(r => r.Checked).Select(r => r.Subordinate.Role.DisplayName));
			// Row 0 of group 1 is the only row in the Plumbing group, so the tap selects the new
			// role.
			app.OnMain(() => Views.FormsTestPlatform.Find<ListView>(picker).NotifyRowTapped(1, 0));
			// Checked right after OnMain returns, so the tap must update NewTask before then.
			Assert.Equal(plumbing.ID, viewModel.NewTask.ResponsibleRoleID);
		}

		/// <summary>
		/// A new Defect's responsible role, from the dashboard's New registration: its more button's Show details lists
		/// the people of the role the app offers (Electrical works).
		/// </summary>
		[Fact]
		public async Task ShowDetailsOfTheOfferedResponsibleListsItsPeople()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project);
			app.PressTab("Home");
			await LocalServerApp.Until(() => LocalServerApp.Top is DashboardPage, "the dashboard");
			app.OnMain(() => ((IMenuItemController)LocalServerApp.Top.ToolbarItems.Single(t => t.Text == "New registration")).Activate());
			// Matches the registration type row by its tree node title; rows of any other kind
			// give null and do not match.
			bool Defect(object row) => (row as Common.Controls.Tree.TreeNode)?.Title == "(DEF) Defect";
			// Waits for both the picker page and its Defect row, since the rows load after the
			// page is shown.
			await LocalServerApp.Until(() => LocalServerApp.Top is SelectRegistrationTypePage && LocalServerApp.Rows().Any(Defect), "the registration types");
			app.TapRow(Defect);
			await LocalServerApp.Until(() => LocalServerApp.Top is ComposeTaskPage, "the new Defect");
			await Ready((ComposeTaskPage)LocalServerApp.Top);

			app.Tap("Responsible");
			await LocalServerApp.Until(() => LocalServerApp.Top is SelectResponsiblePage && LocalServerApp.Rows().Any(), "the responsible picker");
			var offered = LocalServerApp.Rows().Cast<ResponsibleItem>().Single(r => r.Subordinate.Role.DisplayName == "Electrical works");
			// Runs the row's more button on the main thread, which opens a menu dialog.
			app.OnMain(offered.InvokeMoreButtonClicked);
			// Waits for the dialog whose items include "Show details"; dialogs without items are
			// skipped by the null check.
			await LocalServerApp.Until(() => LocalServerApp.Dialogs.Any(d => d.Items?.Contains("Show details") == true), "the role's menu");
			app.PressDialog("Show details");

			await LocalServerApp.Until(() => LocalServerApp.Top is ResponsibleDetailsPage && LocalServerApp.Rows().Any(), "the role's people");
			// The details page lists exactly one person for the offered role.
			Assert.Equal(new[] { "Erik Volt" }, LocalServerApp.Rows().Cast<Common.Controls.ListItem>().Select(p => p.Name));
		}

		/// <summary>
		/// The type picker lists the active types, safety observations first, the current one selected.
		/// </summary>
		[Fact]
		public async Task TypePickerListsTheActiveTypesSafetyObservationsFirstWithTheCurrentOneSelected()
		{
			using var app = new LocalServerApp();
			var templates = app.Server.Data.FindProject(Project).TaskTemplates;
			// An active safety observation type, which the picker must list first.
			templates.Add(new APP_TaskTemplate { ID = 10012, TypeID = 5, Name = "Observation", Prefix = "SO", IsActive = true, IsSafetyObservation = true });
			templates.Add(new APP_TaskTemplate { ID = 10013, TypeID = 6, Name = "Crack", Prefix = "CRK", IsActive = true });
			// An inactive type, which must not appear in the picker at all.
			templates.Add(new APP_TaskTemplate { ID = 10014, TypeID = 8, Name = "Old", Prefix = "ALT", IsActive = false });
			await app.OpenProject(Project);
			var (page, viewModel) = await OpenNewTask();

			// The private title handler is invoked by reflection, as a tap on the toolbar title
			// would be.
			typeof(ComposeTaskPage).GetMethod("ToolbarTitleClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, null);
			await LocalServerApp.Until(() => PopupNavigation.Instance.PopupStack.OfType<SelectRegistrationTypePage>().Any(), "the type picker");
			// Last() takes the most recently pushed picker in case an earlier one is still on the
			// stack.
			var picker = PopupNavigation.Instance.PopupStack.OfType<SelectRegistrationTypePage>().Last();

			var types = picker.ViewModel.RegistrationTypesTreeRoot.Children.Cast<Common.Models.ExtendedTreeNode>().ToList();
			// The order SO, CRK, DEF shows the safety observation first and the inactive ALT type
			// left out.
			Assert.Equal(new[] { "(SO) Observation", "(CRK) Crack", "(DEF) Defect" }, types.Select(t => t.Title));
			Assert.Equal(new[] { "(DEF) Defect" }, types.Where(t => t.IsSelected).Select(t => t.Title));
		}

		/// <summary>
		/// More › Tasks › New registration: a photo from the gallery on a new Defect is in the recovery copy (the app
		/// restores the photo from it after a crash).
		/// </summary>
		[Fact]
		public async Task PhotoOfANewTaskIsKeptForRecovery()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project);
			// Recovery data is cleared first, so that data from an earlier test cannot satisfy
			// HasData.
			TaskDataRecovery.Clear();
			app.PressTab("More");
			app.Tap("Tasks");
			await LocalServerApp.Until(() => LocalServerApp.Top is TaskFoldersPage page && page.ToolbarItems.Any(), "the task folders page");
			app.PressToolbar("Plus.png");
			// The plus button either shows the type picker or goes straight to a ready compose
			// page, so both outcomes are accepted.
			await LocalServerApp.Until(() => PopupNavigation.Instance.PopupStack.OfType<SelectRegistrationTypePage>().Any()
				|| LocalServerApp.Top is ComposeTaskPage page && ViewModelOf(page).IsReady, "the new registration");
			// Defect is picked only when the picker appeared.
			if (PopupNavigation.Instance.PopupStack.OfType<SelectRegistrationTypePage>().LastOrDefault() is SelectRegistrationTypePage picker)
				app.OnMain(() => picker.ViewModel.RegistrationTypesTreeRoot.Children.Cast<Common.Models.ExtendedTreeNode>().Single(t => t.Title == "(DEF) Defect").OnClicked());
			// Waits until no popup is left, the compose page is ready, and its form holds a photo
			// entry.
			await LocalServerApp.Until(() => !PopupNavigation.Instance.PopupStack.Any() && LocalServerApp.Top is ComposeTaskPage page && ViewModelOf(page).IsReady
				&& ((Common.Controls.Form.FormView)page.FindByName("EditView")).Items?.SelectMany(x => x.Children).OfType<Common.Controls.Form.Entries.PhotoFormEntry>().Any() == true, "the Defect's compose page");
			var compose = (ComposeTaskPage)LocalServerApp.Top;
			var photos = ((Common.Controls.Form.FormView)compose.FindByName("EditView")).Items.SelectMany(x => x.Children).OfType<Common.Controls.Form.Entries.PhotoFormEntry>().Single();
			app.OnMain(() => ViewModelOf(compose).Title = "Recovered after crash");
			// Adds one image through the photo entry; the wait below confirms that Photos has
			// reached one.
			app.OnMain(() => photos.AddImage(false));
			await LocalServerApp.Until(() => ViewModelOf(compose).Photos?.Count == 1, "the photo from the gallery");

			// Waits until HasData is true and then reads the recovery copy through Get.
			var recovery = await LocalServerApp.Recovered(() => TaskDataRecovery.HasData, TaskDataRecovery.Get);
			Assert.Equal("Recovered after crash", recovery.Task.Title);
			// The recovery copy holds exactly one document file, the added photo.
			Assert.Single(recovery.GetDocumentFiles());
			// Cleared again so that later tests do not find this recovery copy.
			TaskDataRecovery.Clear();
		}
	}
}
