using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Common.Caching.Synchronization;
using Common.Models.Checklist;
using Field.Caching.Synchronization;
using Field.Caching;
using Field.Models.Checklist;
using Field.Service;
using Field.Utilities;
using Field.ViewModels;
using Field.Views;
using Xamarin.Forms;
using Xunit;

namespace Field.Tests.DailyLogs
{
	public class ChecklistTests : IDisposable
	{
		const int TypeID = 11;

		readonly FieldTestApp app = new FieldTestApp();
		readonly List<string> pageAlerts = new List<string>();

		public ChecklistTests()
		{
			MessagingCenter.Subscribe<Page, Xamarin.Forms.Internals.AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
			{
				lock (pageAlerts)
					pageAlerts.Add(alert.Title + ": " + alert.Message);
				alert.SetResult(false);
			});
			app.Answers["GetProjectConfiguration"] = request => new ResponseAPP_ProjectConfiguration
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				Value = new APP_ProjectConfiguration
				{
					AddressBook2 = new APP_AddressBook { Users = new List<APP_AddressBookUser> { new APP_AddressBookUser { SiteUserID = 3, Name = "Ada" } }, Companies = new List<APP_AddressBookCompany>() },
					UserProfileData = new UserProfileData { FirstName = "Ada" },
					ZoneLayers = new List<APP_ZoneLayer>()
				}
			};
			app.Answers["CommitChecklist7"] = request => new ResponseChecklistCompactItem { Result = RemoteResponseExecutionResultEnum.Success };
			ChecklistDataRecovery.Clear();
		}

		public void Dispose()
		{
			MessagingCenter.Unsubscribe<Page, Xamarin.Forms.Internals.AlertArguments>(this, Page.AlertSignalName);
			ChecklistDataRecovery.Clear();
			app.Dispose();
		}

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

		async Task Configure(APP_ChecklistTemplate template)
		{
			app.Answers["GetChecklistConfiguration"] = request => new ResponseAPP_ChecklistConfiguration
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				Value = new APP_ChecklistConfiguration { Templates = new List<APP_ChecklistTemplate> { template }, WorkDescriptions = new List<ViewWorkDescription>(), HoldPointRoles = new List<APP_ChecklistHoldPointRole>() }
			};
			await ProjectCache.Instance.ChecklistConfiguration.Update(false, true, true);
		}

		static async Task Until(Func<bool> condition, string what)
		{
			for (var i = 0; i < 200 && !condition(); i++)
				await Task.Delay(50);
			Assert.True(condition(), what);
		}

		/// <summary>
		/// What the checklist list's New button opens for the list's checklist type.
		/// </summary>
		async Task<ComposeChecklistViewModel> NewChecklist()
		{
			var (checklist, canCreate, title, message) = FieldChecklistUtilities.CanCreateChecklist(TypeID);
			Assert.True(canCreate, message);
			var page = app.Build(() => (ComposeChecklistPage)FieldChecklistUtilities.GetComposeChecklistPage(checklist, new ChecklistTypeIdentifier { TypeID = TypeID }));
			var viewModel = (ComposeChecklistViewModel)page.ViewModel;
			await Until(() => viewModel.IsReady || viewModel.NoData, "the checklist did not load");
			Assert.True(viewModel.IsReady, "the checklist could not be loaded");
			return viewModel;
		}

		[Fact]
		public async Task NewChecklistIsPostedWithItsValues()
		{
			await Configure(Template());
			var viewModel = await NewChecklist();

			var painted = viewModel.Template.Items.Single(i => i.Key == "painted");
			viewModel.UpdateItem(viewModel.GetValueItem(painted), "Yes");
			viewModel.Save();

			await Until(() => app.Sent("CommitChecklist7").Any(), "the checklist was not posted");
			var posted = FieldTestApp.Argument<APP_PostChecklist>(app.Sent("CommitChecklist7").Single(), "checklist");
			Assert.Equal(110, posted.TemplateID);
			Assert.Equal(viewModel.Checklist.Guid, posted.Guid);
			Assert.False(posted.Closed);
			Assert.Equal("Yes", posted.Items.Single(i => i.Key == "painted").Value);
			Assert.Empty(pageAlerts);
		}

		[Fact]
		public async Task UnsavedChecklistIsRecoveredAndSavedFromTheRecoveryCopy()
		{
			await Configure(Template());
			var viewModel = await NewChecklist();
			var painted = viewModel.Template.Items.Single(i => i.Key == "painted");
			viewModel.UpdateItem(viewModel.GetValueItem(painted), "Half");
			var recovery = await FieldTestApp.Recovered(() => ChecklistDataRecovery.HasData, ChecklistDataRecovery.Get);
			Assert.Contains(recovery.Checklist.Items, i => i.Value == "Half");

			var page = app.Build(() => new ComposeChecklistPage(recovery));
			var again = (ComposeChecklistViewModel)page.ViewModel;
			await Until(() => again.IsReady, "the recovered checklist did not load");
			Assert.Equal("Half", again.GetValueItem(again.Template.Items.Single(i => i.Key == "painted")).Value);
			again.Save();

			await Until(() => app.Sent("CommitChecklist7").Any(), "the recovered checklist was not posted");
			var posted = FieldTestApp.Argument<APP_PostChecklist>(app.Sent("CommitChecklist7").Single(), "checklist");
			Assert.Equal(viewModel.Checklist.Guid, posted.Guid);
			Assert.Equal("Half", posted.Items.Single(i => i.Key == "painted").Value);
			await Until(() => !ChecklistDataRecovery.HasData, "the recovery copy stayed after saving");
		}

		[Fact]
		public async Task ListShowsTheTypesChecklistsOfTheChosenStatusAndTheUnsentNewOnes()
		{
			await Configure(Template());
			app.Answers["CommitChecklist7"] = request => null;
			var unsent = await NewChecklist();
			unsent.UpdateItem(unsent.GetValueItem(unsent.Template.Items.Single(i => i.Key == "painted")), "Yes");
			unsent.Save();
			await Until(() => Outbox<ChecklistAction>.Instance.GetActions().Any(a => a.Failed), "the new checklist did not stay in the outbox");
			app.Answers["GetChecklistCompactItems5"] = request => new ResponseListChecklistCompactItem
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				Value = new List<ChecklistCompactItem>
				{
					new ChecklistCompactItem { ID = 1, TypeID = TypeID, Title = "HO-1", Status = ChecklistStatusEnum.Started, Modified = new DateTime(2026, 3, 1), ControlPlanItemIDs = new List<int>() },
					new ChecklistCompactItem { ID = 2, TypeID = TypeID, Title = "HO-2", Status = ChecklistStatusEnum.Completed, Modified = new DateTime(2026, 3, 2), ControlPlanItemIDs = new List<int>() },
					new ChecklistCompactItem { ID = 3, TypeID = TypeID, Title = "HO-3", Status = ChecklistStatusEnum.Started, Modified = new DateTime(2026, 3, 3), ControlPlanItemIDs = new List<int>() },
				}
			};
			var list = new ChecklistListViewModel(new ChecklistTypeIdentifier { TypeID = TypeID }) { Status = ChecklistStatusEnum.Started };

			await list.Update();
			await Until(() => list.SearchedUngroupedItems?.Count >= 3, "the checklists did not load");

			Assert.Equal(new[] { 0, 3, 1 }, list.SearchedUngroupedItems.Select(c => c.ID));
			Assert.Equal(FieldTestApp.Argument<List<ChecklistTypeIdentifier>>(app.Sent("GetChecklistCompactItems5").Last(), "identifiers").Single().TypeID, TypeID);
			list.Status = ChecklistStatusEnum.Completed;
			Assert.Equal(new[] { 2 }, list.SearchedUngroupedItems.Select(c => c.ID));
		}

		[Fact]
		public async Task CompletedChecklistNeedsItsRequiredItems()
		{
			await Configure(Template());
			var viewModel = await NewChecklist();

			viewModel.Closed = true;
			viewModel.Save();

			await Until(() => pageAlerts.Any(), "no alert named the missing item");
			Assert.Contains("Painted", Assert.Single(pageAlerts));
			await Task.Delay(300);
			Assert.Empty(app.Sent("CommitChecklist7"));
		}

		static APP_ChecklistFolder Folder(string name, int? typeID, params APP_ChecklistFolder[] children) =>
			new APP_ChecklistFolder { Name = name, ChecklistTypeID = typeID, Count = 3, Completed = 1, Children = children.ToList() };

		[Theory]
		[InlineData(true, new[] { "Structure", "Other checklists" })]
		[InlineData(false, new string[] { null })]
		public async Task FoldersWithTypesUnderThemAreGroupsAndTheRestIsListedAsOther(bool withGroup, string[] groups)
		{
			var folders = new List<APP_ChecklistFolder> { Folder("Handover", TypeID) };
			if (withGroup)
				folders.Insert(0, Folder("Structure", null, Folder("Beams", 12), Folder("Slabs", 13)));
			app.Answers["GetChecklistFolders3"] = request => new ResponseAPP_ChecklistFolderResult
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				Value = new APP_ChecklistFolderResult { Folders = folders, CustomFilterFolders = new List<APP_CustomChecklistFilterFolder>() }
			};
			var viewModel = new ChecklistFoldersViewModel(null);

			viewModel.Update();
			await Until(() => !viewModel.NoData && !viewModel.IsBusy, "the folders did not load");

			if (withGroup)
			{
				Assert.Equal(groups, viewModel.GroupedItems.Select(g => g.Name));
				Assert.Equal(new[] { "Beams", "Slabs" }, viewModel.GroupedItems[0].Select(i => i.Name));
			}
			else
			{
				var item = Assert.Single(viewModel.UngroupedItems);
				Assert.Equal(("Handover", TypeID, "1/3"), (item.Name, item.ID, item.Detail));
			}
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
			var template = ChecklistTemplate.From(Template(t =>
			{
				t.HasWriteChecklistAccess = kind != "no access";
				if (kind == "packages")
					t.WorkPackages.Add(new APP_WorkPackage { ID = 4, Name = "Concrete", Workflows = new List<APP_Workflow> { new APP_Workflow { ID = 9, Name = "Pour" } } });
				if (kind == "plan")
					t.PlanItemIDs.Add(501);
			}));
			var identifier = new ChecklistTypeIdentifier { TypeID = TypeID, WorkPackageID = workPackageID, WorkFlowID = workflowID, ControlPlanItemID = controlPlanItemID };

			Assert.Equal(canCreate, template.CanCreateNewChecklists(identifier));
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
			var identifier = new ChecklistTypeIdentifier { TypeID = type, WorkPackageID = package, WorkFlowID = workflow, ControlPlanItemID = point };
			var other = new ChecklistTypeIdentifier { TypeID = otherType, WorkPackageID = otherPackage, WorkFlowID = otherWorkflow, ControlPlanItemID = otherPoint };

			Assert.Equal(equal, identifier.IsEqual(other));
			Assert.Equal(equal, new List<ChecklistTypeIdentifier> { identifier }.ContainsIdentifier(other));
		}

		[Theory]
		[InlineData(new[] { 77 }, 77)]
		[InlineData(new[] { 0 }, null)]
		[InlineData(new[] { 77, 78 }, null)]
		public void ChecklistOfOneInspectionPointIsListedUnderThatPoint(int[] pointIDs, int? point)
		{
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
			await Configure(Template(t => { t.IsActive = active; t.HasWriteChecklistAccess = writeAccess; }));

			var (checklist, canCreate, title, message) = FieldChecklistUtilities.CanCreateChecklist(TypeID);

			Assert.Equal(refusal == null, canCreate);
			if (refusal == null)
				Assert.Equal(110, checklist.TemplateID);
			else
				Assert.Contains(refusal, message);
		}
	}
}
