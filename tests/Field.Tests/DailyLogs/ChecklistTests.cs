/*
 * Exercises checklists, called forms in the app, against the local server replacement: creating,
 * refusing and sending forms through the outbox, listing and reopening them, recovery copies,
 * folder grouping, and the plain rules of templates, identifiers and compact items. The
 * constructor subscribes to page alerts, records each one as "title: message" and answers it with
 * false, so tests can assert on what the user was told. Open, or a test that sets up
 * LocalServerApp itself, clears the recovery copies and sets opened, so Dispose clears them again
 * only then. Pages are built through FieldChecklistUtilities and passed through Shown before their
 * view models are polled with Until.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Common.Caching.Synchronization;
using Common.Models;
using Common.Utilities;
using Common.Views;
using Common.Extensions;
using Common.Models.Checklist;
using Field.Caching.Synchronization;
using Field.Caching;
using Field.Models;
using Field.Models.Checklist;
using Field.Service;
using Field.Utilities;
using Field.ViewModels;
using Field.Tests.Server;
using Field.Tests.Views;
using Field.Views;
using FieldServer;
using Xamarin.Forms;
using Xunit;

namespace Field.Tests.DailyLogs
{
	/// <summary>
	/// xUnit creates one instance per test, so pageAlerts and opened start empty and false for each
	/// test. Dispose runs after the test, also when it fails.
	/// </summary>
	public class ChecklistTests : IDisposable
	{
		/// <summary>
		/// The type every template, checklist and list in these tests uses, so the checklists
		/// created here and the server's seed data share one type.
		/// </summary>
		const int TypeID = ServerData.HandoverTypeID;
		/// <summary>
		/// The project Open opens. A template of this project is expected to have the ID Project *
		/// 10 + 1, that is 10011.
		/// </summary>
		const int Project = 1001;

		/// <summary>
		/// Filled from the alert callback under a lock, then read by the tests after polling.
		/// </summary>
		readonly List<string> pageAlerts = new List<string>();
		/// <summary>
		/// True only once a test has cleared the recovery copies, so tests that never open the app
		/// leave the recovery store alone in Dispose.
		/// </summary>
		bool opened;

		public ChecklistTests()
		{
			// Every alert any page raises while the test runs is caught here, before
			// FormsTestPlatform.Init, so no alert goes unrecorded.
			MessagingCenter.Subscribe<Page, Xamarin.Forms.Internals.AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
			{
				lock (pageAlerts)
					pageAlerts.Add(alert.Title + ": " + alert.Message);
				// Completes the alert's task with false, the answer for cancel, so page code
				// awaiting the alert goes on instead of waiting forever.
				alert.SetResult(false);
			});
			FormsTestPlatform.Init();
			// As the app does at its start.
			CalbedexUtil.AppRater ??= new FieldAppRater(new AppRaterData());
		}

		/// <summary>
		/// Unsubscribes first, so alerts raised by later tests are not added to this instance's
		/// list.
		/// </summary>
		public void Dispose()
		{
			MessagingCenter.Unsubscribe<Page, Xamarin.Forms.Internals.AlertArguments>(this, Page.AlertSignalName);
			if (opened)
				ChecklistDataRecovery.Clear();
		}

		/// <summary>
		/// Builds an active template of TypeID, with ID 110 and one required text item with the key
		/// "painted". Its work packages, plan items and hold points start empty. The optional
		/// change edits the template before it is returned.
		/// </summary>
		static APP_ChecklistTemplate Template(Action<APP_ChecklistTemplate> change = null)
		{
			var template = new APP_ChecklistTemplate
			{
				TypeID = TypeID, ID = 110, Name = "Handover", Prefix = "HO", IsActive = true, IsLocationActive = true, HasWriteChecklistAccess = true,
				Items = new List<APP_ChecklistTemplateItem>
				{
					new APP_ChecklistTemplateItem { Type = TemplateItemTypeEnum.Body, Key = "painted", Name = "Painted", ValueType = TemplateValueTypeEnum.Text, IsRequired = true },
				},
				WorkPackages = new List<APP_WorkPackage>(),
				PlanItemIDs = new List<int>(),
				HoldPoints = new List<APP_ChecklistHoldPoint>(),
			};
			change?.Invoke(template);
			return template;
		}

		/// <summary>
		/// The app against the server replacement with the project open and its form templates loaded; the server's data
		/// can be changed first.
		/// </summary>
		async Task<LocalServerApp> Open(Action<ServerProject> change = null)
		{
			// Each call gets a fresh app and server replacement. The server data can be changed
			// before the project is opened.
			var app = new LocalServerApp();
			// The recovery copies are kept in the files folder the app is given first.
			ChecklistDataRecovery.Clear();
			// Set before anything can fail, so Dispose still clears the recovery copies.
			opened = true;
			// Changes made here are in place before OpenProject, so the app loads the changed
			// data.
			change?.Invoke(app.Server.Data.FindProject(Project));
			await app.OpenProject(Project);
			// NewChecklist and CanCreateChecklist read the template from ProjectCache, so this
			// waits until the cache has it.
			await LocalServerApp.Until(() => ProjectCache.Instance.ChecklistConfiguration.GetTemplate(TypeID) != null, "the form templates");
			return app;
		}

		static T Shown<T>(T page) where T : Page
		{
			// Sets IsPlatformEnabled through reflection, so the page acts as if it were shown
			// though no renderer is attached. Returns the same page, so the call can be chained.
			typeof(VisualElement).GetProperty(nameof(VisualElement.IsPlatformEnabled)).SetValue(page, true);
			return page;
		}

		/// <summary>
		/// Polls at most 200 times, 50 ms apart, which is about 10 seconds. It then checks once
		/// more, so the last result decides the assertion.
		/// </summary>
		static async Task Until(Func<bool> condition, string what)
		{
			// Stops early as soon as the condition holds.
			for (var i = 0; i < 200 && !condition(); i++)
				await Task.Delay(50);
			Assert.True(condition(), what);
		}

		/// <summary>
		/// What the checklist list's New button opens for the list's checklist type.
		/// </summary>
		static async Task<ComposeChecklistViewModel> NewChecklist()
		{
			// The refusal message becomes the assertion text, so a refused creation says why.
			var (checklist, canCreate, title, message) = FieldChecklistUtilities.CanCreateChecklist(TypeID);
			Assert.True(canCreate, message);
			var page = Shown((ComposeChecklistPage)FieldChecklistUtilities.GetComposeChecklistPage(checklist, new ChecklistTypeIdentifier { TypeID = TypeID }));
			var viewModel = (ComposeChecklistViewModel)page.ViewModel;
			// Waits for either outcome, so a load that fails ends the wait early. The next line
			// tells the two outcomes apart.
			await Until(() => viewModel.IsReady || viewModel.NoData, "the checklist did not load");
			Assert.True(viewModel.IsReady, "the checklist could not be loaded");
			return viewModel;
		}

		/// <summary>
		/// Finds the template item by its key (Single throws if the key is missing or appears
		/// twice), takes the form's value item for it and sets the value through the view model.
		/// </summary>
		static void Fill(ComposeChecklistViewModel viewModel, string key, string value) => viewModel.UpdateItem(viewModel.GetValueItem(viewModel.Template.Items.Single(i => i.Key == key)), value);

		/// <summary>
		/// A new Handover form is refused once while its required item is empty, then sent through the outbox, listed
		/// among the completed ones, and opened again from the list with its values.
		/// </summary>
		[Fact]
		public async Task FormIsFilledRefusedOnceSentListedAndOpenedAgain()
		{
			using var app = await Open();
			var compose = await NewChecklist();
			// Only remarks is filled, so the required doors item is still empty at the first save.
			Fill(compose, "remarks", "Touch up in room 2");
			compose.Closed = true;

			// The first save is expected to be refused: exactly one alert must name "Doors fitted"
			// and nothing is sent.
			compose.Save();
			await Until(() => pageAlerts.Any(), "no alert named the missing item");
			Assert.Contains("Doors fitted", Assert.Single(pageAlerts));
			Fill(compose, "doors", "Yes");
			// The second save, with doors filled, queues the form in the outbox.
			compose.Save();

			var stored = app.Server.Data.FindProject(Project).Checklists;
			// Sent means the server holds one form and the outbox is empty again.
			await LocalServerApp.Until(() => stored.Count == 1 && Outbox<ChecklistAction>.Instance.GetActions().Count == 0, "the form to be sent");
			// The server keeps the app's Guid and the closed flag, and gives the form the title
			// HO-1.
			Assert.Equal(("HO-1", compose.Checklist.Guid, true, "Yes"), (stored[0].Title, stored[0].Guid, stored[0].Closed, stored[0].Items.Single(i => i.Key == "doors").Value));

			// The form was saved closed, so it is looked for under Completed.
			var list = new ChecklistListViewModel(new ChecklistTypeIdentifier { TypeID = TypeID }) { Status = ChecklistStatusEnum.Completed };
			await list.Update();
			// Update may fill the items after it returns, so the list is polled for the sent
			// form's ID.
			await Until(() => list.SearchedUngroupedItems?.Any(c => c.ID == stored[0].ID) == true, "the form is not listed");
			var item = list.SearchedUngroupedItems.Single();
			// Opens the listed form the way the list does, through the outbox check, by type, ID
			// and title.
			var again = (ComposeChecklistViewModel)((ComposeChecklistPage)Shown(FieldChecklistUtilities.GetChecklistPageWithOutboxCheck(item.TypeID, item.ID, item.Title, false))).ViewModel;
			await Until(() => again.IsReady, "the form did not open again");
			// The reopened form must show both values that were sent and still be closed.
			Assert.Equal(("Yes", "Touch up in room 2", true), (again.GetValueItem(again.Template.Items.Single(i => i.Key == "doors")).Value,
				again.GetValueItem(again.Template.Items.Single(i => i.Key == "remarks")).Value, again.Closed));
			list.Dispose();
		}

		/// <summary>
		/// A form of a type the user may no longer change opens as the server's print of it: a PDF of its values.
		/// </summary>
		[Fact]
		public async Task FormWithoutWriteAccessOpensAsItsPrint()
		{
			using var app = await Open(project =>
			{
				var template = project.ChecklistTemplates.Single(t => t.TypeID == TypeID);
				template.HasWriteChecklistAccess = false;
				// Added to the server before the project opens. It is a saved form with one value,
				// and its template now has no write access.
				project.Checklists.Add(new ServerChecklist { ID = 901, Guid = "g1", Template = template, Number = 1, Author = project.Members[0], LastEditor = project.Members[0], Items = { new PostChecklistItem { Key = "doors", Value = "Yes" } } });
			});

			// Without write access the page for the form is a PDF viewer and not the compose page.
			// Update starts fetching the print.
			var viewer = Assert.IsType<PDFViewerPage>(FieldChecklistUtilities.GetChecklistPage(TypeID, 901, "HO-1", false)).ViewModel;
			viewer.Update();

			await Until(() => viewer.FilePath != null, "the print did not arrive");
			// The first four bytes of the downloaded file must be the PDF signature.
			Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(System.IO.File.ReadAllBytes(viewer.FilePath), 0, 4));
			// The print must have passed through one of the server's upload slots under this file
			// name.
			Assert.Contains(app.Server.Data.UploadSlots.Values, slot => slot.FileName == "HO-1 Handover.pdf");
		}

		[Fact]
		public async Task UnsavedChecklistIsRecoveredAndSavedFromTheRecoveryCopy()
		{
			using var app = await Open();
			var viewModel = await NewChecklist();
			// No save is called: the recovery copy is expected to be written while the form is
			// edited.
			Fill(viewModel, "remarks", "Half");
			// Waits until a recovery copy exists, then reads it.
			var recovery = await LocalServerApp.Recovered(() => ChecklistDataRecovery.HasData, ChecklistDataRecovery.Get);
			Assert.Contains(recovery.Checklist.Items, i => i.Value == "Half");

			// A compose page built from the recovery copy, as the app offers after an unsaved form
			// was lost.
			var again = (ComposeChecklistViewModel)Shown(new ComposeChecklistPage(recovery)).ViewModel;
			await Until(() => again.IsReady, "the recovered checklist did not load");
			Assert.Equal("Half", again.GetValueItem(again.Template.Items.Single(i => i.Key == "remarks")).Value);
			again.Save();

			var stored = app.Server.Data.FindProject(Project).Checklists;
			await Until(() => stored.Any(), "the recovered checklist was not sent");
			// The server gets the original form's Guid, so the recovered form is the same form and
			// not a copy.
			Assert.Equal((viewModel.Checklist.Guid, "Half"), (Assert.Single(stored).Guid, stored[0].Items.Single(i => i.Key == "remarks").Value));
			// Saving must clear the recovery copy.
			await Until(() => !ChecklistDataRecovery.HasData, "the recovery copy stayed after saving");
		}

		/// <summary>
		/// The list shows the server's checklists of the chosen status, newest first, after the new ones the server has
		/// not taken (here: refused once the user lost write access).
		/// </summary>
		[Fact]
		public async Task ListShowsTheTypesChecklistsOfTheChosenStatusAndTheUnsentNewOnes()
		{
			using var app = await Open();
			var project = app.Server.Data.FindProject(Project);
			var template = project.ChecklistTemplates.Single(t => t.TypeID == TypeID);
			// Three sent forms with IDs 901 to 903 and numbers 1 to 3. Only 902 is closed. They
			// were created on the first, second and third day of a month.
			var sent = Enumerable.Range(1, 3).Select(n => new ServerChecklist { ID = 900 + n, Guid = "g" + n, Template = template, Number = n, Closed = n == 2, Author = project.Members[0], LastEditor = project.Members[0], Created = new DateTime(2026, 3, n), Modified = new DateTime(2026, 3, n) }).ToList();
			project.Checklists.AddRange(sent);
			// Write access is removed after the project is open, so the app may still create the
			// form but the server refuses it.
			template.HasWriteChecklistAccess = false;
			var unsent = await NewChecklist();
			Fill(unsent, "remarks", "Yes");
			unsent.Save();
			// A refused form stays in the outbox, marked as failed.
			await Until(() => Outbox<ChecklistAction>.Instance.GetActions().Any(a => a.Failed), "the new checklist did not stay in the outbox");
			var list = new ChecklistListViewModel(new ChecklistTypeIdentifier { TypeID = TypeID }) { Status = ChecklistStatusEnum.Started };

			await list.Update();
			// Waits for at least three items: the unsent form and the two open sent forms.
			await Until(() => list.SearchedUngroupedItems?.Count >= 3, "the checklists did not load");

			// The unsent form, which has no server ID and so shows 0, comes first. Then 903 and
			// 901 follow, newest first. 902 is left out because it is closed.
			Assert.Equal(new[] { 0, 903, 901 }, list.SearchedUngroupedItems.Select(c => c.ID));
			// Changing Status filters the list again without another Update. Under Completed only
			// 902 is left, and the unsent open form is not there.
			list.Status = ChecklistStatusEnum.Completed;
			Assert.Equal(new[] { 902 }, list.SearchedUngroupedItems.Select(c => c.ID));
			list.Dispose();
		}

		/// <summary>
		/// The forms list of a door's landing page shows, of the unsent forms at the door, only the new ones of the
		/// chosen status: an unsent change to a form the server has is not listed again as a new form.
		/// </summary>
		[Fact]
		public async Task LandingPageListShowsTheUnsentNewFormsButNotAnUnsentChangeToASentOne()
		{
			// Sets the app up by hand, because this test uses project 1002 and adds a form before
			// that project is opened.
			const int school = 1002;
			using var app = new LocalServerApp();
			// Clears the recovery copies as Open does, so Dispose clears them again.
			ChecklistDataRecovery.Clear();
			opened = true;
			var project = app.Server.Data.FindProject(school);
			var template = project.ChecklistTemplates.Single(t => t.TypeID == TypeID);
			// A saved form with ID 901 that the door's unsent change will refer to.
			project.Checklists.Add(new ServerChecklist { ID = 901, Guid = "g1", Template = template, Number = 1, Author = project.Members[0], LastEditor = project.Members[0] });
			await app.OpenProject(school);
			await LocalServerApp.Until(() => ProjectCache.Instance.ChecklistConfiguration.GetTemplate(TypeID) != null, "the form templates");
			// The server refuses them from now on, so both stay in the outbox.
			template.HasWriteChecklistAccess = false;
			// Each call builds a new location on the drawing "A-100-1002", at map position (8, 7),
			// on the door element with that ID.
			BimSelection AtTheDoor()
			{
				var place = BimSelection.From(ProjectCache.Instance.Bim.GetDrawing("A-100-" + school));
				place.MapPosition = new RalsaRo.Geometry2D.Double2(8, 7);
				place.ElementUniqueID = "door-D01-" + school;
				return place;
			}
			// Opens the saved form 901 and saves a change to it at the door. The server refuses
			// the change, so it stays in the outbox as a failed change to a sent form.
			var changed = (ComposeChecklistViewModel)((ComposeChecklistPage)Shown(FieldChecklistUtilities.GetChecklistPageWithOutboxCheck(TypeID, 901, "HO-1", false))).ViewModel;
			await Until(() => changed.IsReady, "the form did not open");
			changed.Location = AtTheDoor();
			Fill(changed, "remarks", "Door frame scratched");
			changed.Save();
			// A second, new form at the same door, which also stays in the outbox.
			var added = await NewChecklist();
			added.Location = AtTheDoor();
			Fill(added, "remarks", "Door handle loose");
			added.Save();
			await Until(() => Outbox<ChecklistAction>.Instance.GetActions().Count(a => a.Failed) == 2, "the forms did not stay in the outbox");

			// The list of forms at the door element, built as the door's landing page builds it.
			var list = ChecklistListViewModel.CreateForElement3D(school, "Door D-01", "door-D01-" + school, school * 10);
			list.Status = ChecklistStatusEnum.Started;
			await list.Update();
			await Until(() => list.SearchedUngroupedItems?.Any() == true, "the door's forms did not load");

			// The cast gives a null Guid for a form that is not in the outbox, so a listed change
			// or server form would show up here as (901, null).
			Assert.Equal(new[] { (0, added.Checklist.Guid) }, list.SearchedUngroupedItems.Select(c => (c.ID, (c as OutboxChecklistCompactItem)?.Guid)));
			list.Dispose();
		}

		/// <summary>
		/// With the first folder there, the forms are grouped into "Quality" and "Other
		/// checklists". With it removed, a single ungrouped form type is expected.
		/// </summary>
		[Theory]
		[InlineData(true, new[] { "Quality", "Other checklists" })]
		[InlineData(false, new string[] { null })]
		public async Task FoldersWithTypesUnderThemAreGroupsAndTheRestIsListedAsOther(bool withGroup, string[] groups)
		{
			using var app = await Open(project =>
			{
				// Removes the project's first folder before the app loads the folders.
				if (!withGroup)
					project.ChecklistFolders.RemoveAt(0);
			});
			var viewModel = new ChecklistFoldersViewModel(null);

			viewModel.Update();
			// Waits until loading has finished and produced data.
			await Until(() => !viewModel.NoData && !viewModel.IsBusy, "the folders did not load");

			if (withGroup)
			{
				Assert.Equal(groups, viewModel.GroupedItems.Select(g => g.Name));
				// The first group holds only the Handover type.
				Assert.Equal(new[] { "Handover" }, viewModel.GroupedItems[0].Select(i => i.Name));
			}
			else
			{
				var item = Assert.Single(viewModel.UngroupedItems);
				// The ungrouped item carries the type's name, its type ID and an empty detail.
				Assert.Equal(("Safety walk", ServerData.SafetyWalkTypeID, ""), (item.Name, item.ID, item.Detail));
			}
			viewModel.Dispose();
		}

		/// <summary>
		/// Which list of checklists (type, work package and workflow, or inspection point) may get a
		/// new checklist of a template.
		/// </summary>
		[Theory]
		[InlineData("plain", null, null, null, true)]
		[InlineData("plain", 4, null, null, false)]
		[InlineData("packages", 4, 9, null, true)]
		[InlineData("packages", 4, 8, null, false)]
		[InlineData("packages", null, null, null, false)]
		[InlineData("plan", null, null, 501, true)]
		[InlineData("plan", null, null, 502, false)]
		[InlineData("no access", null, null, null, false)]
		public void NewChecklistFitsOnlyTheListsOfItsTemplate(string kind, int? workPackageID, int? workflowID, int? controlPlanItemID, bool canCreate)
		{
			// Each kind edits the shared template: "packages" adds package 4 with workflow 9,
			// "plan" links inspection point 501, and "no access" removes write access. Plain lists
			// fit only a plain template. A package list fits only its package and workflow. A
			// point list fits only a linked point.
			var template = ChecklistTemplate.From(Template(t =>
			{
				t.HasWriteChecklistAccess = kind != "no access";
				if (kind == "packages")
					t.WorkPackages.Add(new APP_WorkPackage { ID = 4, Name = "Concrete", Workflows = new List<APP_Workflow> { new APP_Workflow { ID = 9, Name = "Pour" } } });
				if (kind == "plan")
					t.PlanItemIDs.Add(501);
			}));
			// A list identifier that names no package, workflow or point stands for the type's
			// plain list.
			var identifier = new ChecklistTypeIdentifier { TypeID = TypeID, WorkPackageID = workPackageID, WorkFlowID = workflowID, ControlPlanItemID = controlPlanItemID };

			Assert.Equal(canCreate, template.CanCreateNewChecklists(identifier));
			// The same kinds also decide whether the template reports work packages or a control
			// plan.
			Assert.Equal(kind == "packages", template.HasWorkPackages());
			Assert.Equal(kind == "plan", template.IsAttachedToControlPlan());
		}

		[Theory]
		[InlineData(5, 4, 9, null, 5, 4, 9, 77, true)]
		[InlineData(5, 4, 9, null, 5, 4, 8, null, false)]
		[InlineData(5, 4, 9, 77, 6, 1, 1, 77, true)]
		[InlineData(5, 4, 9, 77, 5, 4, 9, 78, false)]
		public void ListOfAnInspectionPointMatchesByThePointAloneOthersByTypePackageAndWorkflow(int type, int? package, int? workflow, int? point, int otherType, int? otherPackage, int? otherWorkflow, int? otherPoint, bool equal)
		{
			// Row 1: the first identifier has no point, so it is compared by type, package and
			// workflow, and all three match. Row 3: both have point 77, so they are equal even
			// though their types differ. Row 4: type, package and workflow match, but the points
			// 77 and 78 do not.
			var identifier = new ChecklistTypeIdentifier { TypeID = type, WorkPackageID = package, WorkFlowID = workflow, ControlPlanItemID = point };
			var other = new ChecklistTypeIdentifier { TypeID = otherType, WorkPackageID = otherPackage, WorkFlowID = otherWorkflow, ControlPlanItemID = otherPoint };

			Assert.Equal(equal, identifier.IsEqual(other));
			// ContainsIdentifier applies the same rule when it searches a list.
			Assert.Equal(equal, new List<ChecklistTypeIdentifier> { identifier }.ContainsIdentifier(other));
		}

		[Theory]
		[InlineData(new[] { 77 }, 77)]
		[InlineData(new[] { 0 }, null)]
		[InlineData(new[] { 77, 78 }, null)]
		public void ChecklistOfOneInspectionPointIsListedUnderThatPoint(int[] pointIDs, int? point)
		{
			// A checklist with one real point (77) is listed under that point. A single 0 or two
			// points give no point, and the checklist stays under its type and package.
			var item = new ChecklistCompactItem { TypeID = TypeID, WorkPackageID = 4, ControlPlanItemIDs = pointIDs.ToList() };

			var identifier = item.GetIdentifier();

			Assert.Equal((TypeID, 4, point), (identifier.TypeID, identifier.WorkPackageID, identifier.ControlPlanItemID));
		}

		[Theory]
		[InlineData(true, true, null)]
		[InlineData(false, true, "deactivated")]
		[InlineData(true, false, "permission")]
		public async Task OnlyAnActiveTemplateWithWriteAccessMakesAChecklist(bool active, bool writeAccess, string refusal)
		{
			using var app = await Open(project =>
			{
				var template = project.ChecklistTemplates.Single(t => t.TypeID == TypeID);
				// Each row turns off one condition. The refusal message must contain the given
				// word.
				template.IsActive = active;
				template.HasWriteChecklistAccess = writeAccess;
			});

			var (checklist, canCreate, title, message) = FieldChecklistUtilities.CanCreateChecklist(TypeID);

			Assert.Equal(refusal == null, canCreate);
			if (refusal == null)
				Assert.Equal(Project * 10 + 1, checklist.TemplateID);
			else
				Assert.Contains(refusal, message);
		}

		/// <summary>
		/// A sent form opened from its link shows its values unchanged: back closes it without asking to save.
		/// </summary>
		[Fact]
		public async Task SentFormOpenedFromItsLinkIsClosedWithoutAskingToSave()
		{
			using var app = await Open(project =>
			{
				var template = project.ChecklistTemplates.Single(t => t.TypeID == TypeID);
				// A saved form with ID 901 and one value, which the link below opens.
				project.Checklists.Add(new ServerChecklist { ID = 901, Guid = "g1", Template = template, Number = 1, Author = project.Members[0], LastEditor = project.Members[0], Items = { new PostChecklistItem { Key = "remarks", Value = "North corridor" } } });
			});
			// Starts the app with a view intent for checklist 901 in the project, as if a link had
			// been tapped.
			app.StartIntent(new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse($"calbedex:openchecklist/901/{Project}")));
			await LocalServerApp.Until(() => LocalServerApp.Top is ComposeChecklistPage page && page.ViewModel.IsReady, "the form");
			var form = (ComposeChecklistPage)LocalServerApp.Top;
			// Gives the page a second to settle before IsChanged is read, so a late change flag
			// would be caught.
			await Task.Delay(1000);

			Assert.False(form.ViewModel.IsChanged);
			// Presses back on the main thread. Any dialog asking to save would show up in Dialogs.
			app.OnMain(() => app.Activity.OnBackPressed());
			await LocalServerApp.Until(() => LocalServerApp.Top != form, "the form to close");
			Assert.Empty(LocalServerApp.Dialogs);
		}

		/// <summary>
		/// More › Forms › + › Quality › Handover: the new form's title switches its type (the type picker opens again).
		/// </summary>
		[Fact]
		public async Task NewFormsTitleOpensTheTypePicker()
		{
			using var app = await Open();
			app.PressTab("More");
			app.Tap("Forms");
			await LocalServerApp.Until(() => LocalServerApp.Top is ChecklistFoldersPage page && page.ToolbarItems.Any(), "the forms page");
			app.PressToolbar("Plus.png");
			await LocalServerApp.Until(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.OfType<SelectRegistrationTypePage>().Any(), "the type picker");
			var picker = Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.OfType<SelectRegistrationTypePage>().Single();
			// Searches the type picker's tree depth first for the node titled "(HO) Handover". It
			// returns null when no node in a branch has that title.
			ExtendedTreeNode Node(ExtendedTreeNode node) => node.Title == "(HO) Handover" ? node : node.Children.Cast<ExtendedTreeNode>().Select(Node).FirstOrDefault(n => n != null);
			// Tapping the node is done on the main thread, like a user's tap.
			app.OnMain(() => Node(picker.ViewModel.RegistrationTypesTreeRoot).OnClicked());
			// The new form counts as open only when its page is ready and the picker popup has
			// closed.
			await LocalServerApp.Until(() => LocalServerApp.Top is ComposeChecklistPage page && page.ViewModel.IsReady && !Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Any(), "the new form");

			// The toolbar title must carry a command, and running it must open the type picker
			// again.
			var title = LocalServerApp.Top.GetToolbarTitleCommand();
			Assert.NotNull(title);
			app.OnMain(() => title.Execute(null));
			await LocalServerApp.Until(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.OfType<SelectRegistrationTypePage>().Any(), "the type picker from the title");
		}
	}
}
