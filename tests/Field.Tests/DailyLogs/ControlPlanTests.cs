/*
 * Tests inspection and test plan registrations against the local server replacement with project
 * 1002: creating, sending through the outbox, listing and reopening them, recovery copies, the
 * need for a comment or photo, folder grouping, filter copies, and helpers for stored item IDs,
 * zone extents and donut changes. The constructor records the title of every page alert and
 * answers each one with accept, which stays false until a test sets it to confirm prompts before
 * saving. Open clears the recovery copies, applies any change to the server data, opens the
 * project and refreshes the control plan configuration. View models are read from the registration
 * page's non-public ViewModel field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Common.Caching.Synchronization;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Models;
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
	public class ControlPlanTests : IDisposable
	{
		const int Project = 1002;
		/// <summary>
		/// 1002 * 100 + 1 = 100201, an inspection point of the project's inspection plan.
		/// </summary>
		const int ItemID = Project * 100 + 1;

		readonly List<string> pageAlerts = new List<string>();
		bool opened;
		/// <summary>
		/// How every alert is answered. False means cancel, so prompts refuse until a test sets
		/// this to true.
		/// </summary>
		bool accept;

		public ControlPlanTests()
		{
			MessagingCenter.Subscribe<Page, Xamarin.Forms.Internals.AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
			{
				lock (pageAlerts)
					pageAlerts.Add(alert.Title);
				// Completes the alert's task so the page code awaiting it goes on.
				alert.SetResult(accept);
			});
			FormsTestPlatform.Init();
		}

		public void Dispose()
		{
			MessagingCenter.Unsubscribe<Page, Xamarin.Forms.Internals.AlertArguments>(this, Page.AlertSignalName);
			// Clears only if a test cleared the recovery copies first through Open.
			if (opened)
				ControlPlanDataRecovery.Clear();
		}

		/// <summary>
		/// The app against the server replacement with School Extension open and its plans loaded; the server's data can
		/// be changed first.
		/// </summary>
		async Task<LocalServerApp> Open(Action<ServerProject> change = null)
		{
			var app = new LocalServerApp();
			// The recovery copies are kept in the files folder the app is given first.
			ControlPlanDataRecovery.Clear();
			// Set before anything can fail, so Dispose still clears the recovery copies.
			opened = true;
			change?.Invoke(app.Server.Data.FindProject(Project));
			await app.OpenProject(Project);
			// Refreshes the control plan configuration after the project opens, so point IDs such
			// as ItemID can be resolved.
			await ProjectCache.Instance.ControlPlanConfiguration.Update(false, true, true);
			return app;
		}

		static async Task Until(Func<bool> condition, string what)
		{
			// Polls at most 200 times, 50 ms apart, which is about 10 seconds, then asserts on one
			// last check.
			for (var i = 0; i < 200 && !condition(); i++)
				await Task.Delay(50);
			Assert.True(condition(), what);
		}

		static ComposeControlPlanRegistrationViewModel ViewModelOf(ComposeControlPlanRegistrationPage page)
		{
			typeof(VisualElement).GetProperty(nameof(VisualElement.IsPlatformEnabled)).SetValue(page, true);
			// The page keeps its view model in a non-public instance field, so it is read through
			// reflection.
			return (ComposeControlPlanRegistrationViewModel)typeof(ComposeControlPlanRegistrationPage).GetField("ViewModel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
		}

		/// <summary>
		/// What the registration list opens for a tapped inspection point.
		/// </summary>
		static async Task<ComposeControlPlanRegistrationViewModel> NewRegistration(int itemID)
		{
			var registration = ControlPlanUtilities.GetNewControlPlanRegistration(itemID);
			// The check takes a list of point IDs. The reason it returns becomes the assertion
			// text.
			var (hasPlan, canCreate, reason, detail) = ControlPlanUtilities.CanEditControlPlanRegistration(new List<int> { itemID });
			Assert.True(hasPlan && canCreate, reason);
			var viewModel = ViewModelOf(new ComposeControlPlanRegistrationPage(registration));
			// Waits until the registration has data. A load that never succeeds fails here after
			// the time limit.
			await Until(() => !viewModel.NoData, "the registration did not load");
			return viewModel;
		}

		/// <summary>
		/// School Extension shows its inspection plan on the dashboard; a registration on a point is sent through the
		/// outbox for its plan and listed under the point.
		/// </summary>
		[Fact]
		public async Task InspectionPlanRegistrationIsSentAndListed()
		{
			using var app = await Open();
			// The dashboard must offer the inspection plan card for this project.
			Assert.True(new DashboardViewModel().ShowInspectionPlansCard);
			var viewModel = await NewRegistration(ItemID);
			Assert.Equal(new[] { ItemID }, viewModel.SelectedItemIDs);
			viewModel.Comment = "Trays fixed on level 1";
			// Set before saving, so the location prompt is confirmed and the save goes on.
			accept = true;

			// Save returns whether the registration was accepted for sending.
			Assert.True(await viewModel.Save());

			var stored = app.Server.Data.FindProject(Project).ControlPlanRegistrations;
			// Sent means the server holds a registration and the outbox is empty again.
			await Until(() => stored.Any() && Outbox<ControlPlanRegistrationAction>.Instance.GetActions().Count == 0, "the registration was not sent");
			var posted = Assert.Single(stored);
			// The server must link the registration to the "Cable routes" plan and get the
			// inspection plan's checklist type, template 1002 * 10 + 3 = 10023 and the plan type.
			Assert.Equal(("Cable routes", ServerData.InspectionPlanChecklistTypeID, Project * 10 + 3, "Electrical installation"), (posted.Plan.Name, posted.Post.ChecklistTypeID, posted.Post.ChecklistTemplateID, posted.Post.ControlPlanType));
			// The site has buildings, so a registration without a location is asked about once.
			Assert.Equal(new[] { "No location" }, pageAlerts);
			// The registration list of ItemID alone, with no further limits.
			var list = new ControlPlanRegistrationListViewModel(ItemID, null, null, null, null, false);
			await list.Update();
			await Until(() => list.SearchedItems?.OfType<ControlPlanRegistrationCompactItem>().Any(r => r.ID == posted.ID) == true, "the registration is not listed");
			// The server titles the registration IP-1, and the list shows its comment as the
			// detail.
			Assert.Equal(("IP-1", "Trays fixed on level 1"), (posted.Title, list.SearchedItems.OfType<ControlPlanRegistrationCompactItem>().Single().Detail));
			list.Dispose();
		}

		/// <summary>
		/// A sent test plan registration opens again from its point's list, reached from the dashboard's card, with what
		/// was sent.
		/// </summary>
		[Fact]
		public async Task ASentTestPlanRegistrationOpensAgainWithItsComment()
		{
			using var app = await Open(project =>
			{
				var plan = project.ControlPlans.Single(p => p.PlanType == ControlPlanTypeEnum.TestPlan);
				// A registration already on the server, on the first point of the test plan, with
				// a comment to find again.
				var post = new APP_PostControlPlanRegistration { ID = 5901, Guid = Guid.NewGuid().ToString(), ControlPlanID = plan.ID, ItemIDs = new List<int> { project.PlanItems(plan).First().ID }, Comment = "Insulation above 200 MOhm" };
				project.ControlPlanRegistrations.Add(new ServerControlPlanRegistration { ID = 5901, Plan = plan, Number = 1, Post = post, Author = project.Members[0], Created = DateTime.UtcNow, Modified = DateTime.UtcNow });
			});

			// Goes from the dashboard card to the test plans, then taps the first plan and its
			// first point, then the row titled TP-1. Each step waits for rows to appear.
			app.Tap("Test plans");
			await Until(() => LocalServerApp.Top is ControlPlanFoldersPage && LocalServerApp.Rows().Any(), "the test plans");
			app.TapRow(plan => true);
			await Until(() => LocalServerApp.Top is ControlPlanPage && LocalServerApp.Rows().Any(), "the plan's points");
			app.TapRow(point => true);
			await Until(() => LocalServerApp.Top is ControlPlanRegistrationListPage && LocalServerApp.Rows().Any(), "the point's registrations");
			app.TapRow(row => ((ControlPlanRegistrationCompactItem)row).Title == "TP-1");

			await Until(() => LocalServerApp.Top is ComposeControlPlanRegistrationPage, "the registration did not open");
			// The opened page's view model is read through its non-public field, as in
			// ViewModelOf.
			var registration = (ComposeControlPlanRegistrationViewModel)typeof(ComposeControlPlanRegistrationPage).GetField("ViewModel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(LocalServerApp.Top);
			await Until(() => !registration.NoData, "the registration's data");
			Assert.Equal("Insulation above 200 MOhm", registration.Comment);
		}

		[Fact]
		public async Task UnsavedRegistrationIsRecoveredAndSavedFromTheRecoveryCopy()
		{
			using var app = await Open();
			var viewModel = await NewRegistration(ItemID);
			viewModel.Comment = "Half poured";
			// Writes the recovery copy directly, with the comment typed so far.
			viewModel.SaveRecoveryData();
			var recovery = await LocalServerApp.Recovered(() => ControlPlanDataRecovery.HasData, ControlPlanDataRecovery.Get);
			Assert.Equal("Half poured", recovery.PostControlPlan.Comment);

			var again = ViewModelOf(new ComposeControlPlanRegistrationPage(recovery));
			await Until(() => !again.NoData, "the recovered registration did not load");
			// The view model built from the copy must know it was recovered and keep the point it
			// was made for.
			Assert.True(again.Recovered);
			Assert.Equal(new[] { ItemID }, again.SelectedItemIDs);
			// Set so the location prompt is confirmed when saving.
			accept = true;

			Assert.True(await again.Save());

			var stored = app.Server.Data.FindProject(Project).ControlPlanRegistrations;
			await Until(() => stored.Any(), "the recovered registration was not sent");
			// The registration sent from the copy must carry its comment and belong to plan 1002 *
			// 10 + 1.
			Assert.Equal(("Half poured", Project * 10 + 1), (Assert.Single(stored).Post.Comment, stored[0].Plan.ID));
			// Saving must clear the recovery copy.
			await Until(() => !ControlPlanDataRecovery.HasData, "the recovery copy stayed after saving");
		}

		/// <summary>
		/// (The seed's site has no buildings, so a registration without a location is not questioned.)
		/// </summary>
		[Fact]
		public async Task RegistrationNeedsACommentOrAPhoto()
		{
			using var app = await Open();
			var viewModel = await NewRegistration(ItemID);
			// No photo and an empty comment, so the registration has neither.
			viewModel.Comment = "";

			// Save must refuse, with exactly one alert naming what is missing.
			Assert.False(await viewModel.Save());

			Assert.Equal("Photo or comment is required", Assert.Single(pageAlerts));
			// Waits a short time so a wrongly queued send would have reached the outbox or the
			// server before both are checked.
			await Task.Delay(300);
			Assert.Empty(app.Server.Data.FindProject(Project).ControlPlanRegistrations);
			Assert.Empty(Outbox<ControlPlanRegistrationAction>.Instance.GetActions());
		}

		[Theory]
		[InlineData(ControlPlanTypeEnum.InspectionPlan, new[] { "Electrical installation: Cable routes", "Steel: Beams" })]
		[InlineData(ControlPlanTypeEnum.TestPlan, new[] { "Electrical installation: Circuit tests" })]
		public async Task FoldersListTheActivePlansOfTheirTypeByWorkPackage(ControlPlanTypeEnum type, string[] plans)
		{
			using var app = await Open(project =>
			{
				// Builds an inspection plan in work package 5, "Steel", with one group named after
				// the plan and one point whose ID is id * 10.
				APP_ControlPlan Copy(int id, string name, bool active) => new APP_ControlPlan
				{
					ID = id, Name = name, PlanType = ControlPlanTypeEnum.InspectionPlan, IsActive = active, CanCreateRegistrations = true, WorkPackageID = 5, WorkPackageName = "Steel",
					Types = new List<APP_ControlPlanType> { new APP_ControlPlanType { Name = "Steel", Groups = new List<APP_ControlPlanGroup> { new APP_ControlPlanGroup { Name = name, Items = new List<APP_ControlPlanItem> { new APP_ControlPlanItem { ID = id * 10, ItemNumber = "3.1", Subject = "Bolts", Zones = new List<APP_ControlPlanItemZone>() } } } } } },
				};
				// The active "Beams" plan is added first. The inactive "Columns" plan is added
				// last and must not be listed.
				project.ControlPlans.Insert(0, Copy(64, "Beams", true));
				project.ControlPlans.Add(Copy(65, "Columns", false));
			});
			var viewModel = new ControlPlanFoldersViewModel(type);

			viewModel.Update();
			await Until(() => !viewModel.NoData && !viewModel.IsBusy, "the plans did not load");

			// Every listed plan shows up as "work package: plan", group by group. Test plans and
			// inspection plans are kept apart.
			Assert.Equal(plans, viewModel.GroupedItems.SelectMany(g => g.Select(i => g.Name + ": " + i.Name)));
			viewModel.Dispose();
		}

		[Fact]
		public async Task UnknownItemMakesNoRegistration()
		{
			using var app = await Open();

			// An ID that is not a point of any plan gives no registration.
			Assert.Null(ControlPlanUtilities.GetNewControlPlanRegistration(999));
			// 1002 * 100 + 3 = 100203 is a point of the test plan.
			Assert.Equal(ControlPlanTypeEnum.TestPlan, ProjectCache.Instance.ControlPlanConfiguration.GetControlPlanFromItemID(Project * 100 + 3).PlanType);
		}

		/// <summary>
		/// The filter page edits a copy of the point's list's filter: a status unticked there, then cancelled, leaves the
		/// list's filter with the statuses chosen before.
		/// </summary>
		[Fact]
		public async Task StatusUntickedOnTheFiltersCopyLeavesTheListsFilterAsItWas()
		{
			using var app = await Open();
			var list = new ControlPlanRegistrationListViewModel(ItemID, null, null, null, null, false);
			// A copy of the list's filter with Discontinued unticked becomes the list's filter.
			var chosen = (ControlPlanRegistrationFilter)list.ControlPlanRegistrationFilter.Clone();
			chosen.UpdateFilter(false, CombinedCheckStatusEnum.Discontinued);
			list.Filter = chosen;
			// A second copy, as the filter page edits one.
			var edited = (ControlPlanRegistrationFilter)list.ControlPlanRegistrationFilter.Clone();

			// Unticking Closed on the copy must leave the list's filter unchanged.
			edited.UpdateFilter(false, CombinedCheckStatusEnum.Closed);

			Assert.Equal(new[] { CombinedCheckStatusEnum.Open, CombinedCheckStatusEnum.Closed, CombinedCheckStatusEnum.Planned }, list.ControlPlanRegistrationFilter.SelectedStatus);
			Assert.Equal(new[] { CombinedCheckStatusEnum.Open, CombinedCheckStatusEnum.Planned }, edited.SelectedStatus);
			list.Dispose();
		}

		[Theory]
		[InlineData(new[] { 1, 12, 3 }, "|1|12|3|", 12, true)]
		[InlineData(new[] { 12 }, "|12|", 1, false)]
		[InlineData(new int[0], null, 1, false)]
		public void ItemIDsAreStoredWrappedSoOneIDNeverMatchesInsideAnother(int[] ids, string stored, int probe, bool found)
		{
			// Every ID is wrapped in bars, so "|1|" cannot be found inside "|12|". No IDs give
			// null, and a null text contains no ID.
			var text = ControlPlanUtilities.GetStringItemIDs(ids.ToList());

			Assert.Equal(stored, text);
			Assert.Equal(found, ControlPlanUtilities.HasItemID(text, probe));
			// Reading the text back must give the IDs in the same order.
			if (text != null)
				Assert.Equal(ids, ControlPlanUtilities.GetItemIDs(text));
		}

		/// <summary>
		/// Zone A has one registration and zone B two. The merged donut has one closed segment of
		/// 50 % in colour "#1" and the text "50 %".
		/// </summary>
		static APP_ControlPlanItemExtentData Extents() => new APP_ControlPlanItemExtentData
		{
			ControlPlanItemID = ItemID,
			MergedExtent = new APP_ControlPlanItemExtent { PercentageText = "50 %", DonutSegments = new List<APP_ExtentDonutSegment> { new APP_ExtentDonutSegment { Percentage = 50, Color = "#1", IsClosedSegment = true } } },
			Extents = new List<APP_ControlPlanItemExtent>
			{
				new APP_ControlPlanItemExtent { ZoneName = "A", TotalCount = 1 },
				new APP_ControlPlanItemExtent { ZoneName = "B", TotalCount = 2 },
			}
		};

		[Theory]
		[InlineData(new[] { "C", "B", "A" }, 2)]
		[InlineData(new[] { "C" }, 0)]
		public void ExtentOfTheFirstZoneThatHasOne(string[] zones, int totalCount)
		{
			// Row 1: C has no extent, so B, the next zone that has one, gives 2. Row 2: no extent
			// is found, which the test counts as 0.
			var extent = Extents().GetExtentForZones(zones.ToList());

			Assert.Equal(totalCount, extent?.TotalCount ?? 0);
		}

		[Theory]
		[InlineData(50, "#1", true, "50 %", false)]
		[InlineData(60, "#1", true, "50 %", true)]
		[InlineData(50, "#2", true, "50 %", true)]
		[InlineData(50, "#1", false, "50 %", true)]
		[InlineData(50, "#1", true, "60 %", true)]
		public void DonutHasChangedWhenASegmentOrTheTextDiffers(int percentage, string color, bool closed, string text, bool changed)
		{
			// The shown donut differs from the stored merged extent (50, "#1", closed, "50 %") in
			// one field per row, except the first row, which matches it fully and so counts as
			// unchanged.
			var shown = new List<APP_ExtentDonutSegment> { new APP_ExtentDonutSegment { Percentage = percentage, Color = color, IsClosedSegment = closed } };

			Assert.Equal(changed, ControlPlanItemExtentDataUtilities.HasDonutDataChanged(shown, text, Extents()));
		}
	}
}
