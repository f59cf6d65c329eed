using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Field.Caching;
using Field.Service;
using Field.Utilities;
using Field.ViewModels;
using Field.Views;
using Xamarin.Forms;
using Xunit;

namespace Field.Tests.DailyLogs
{
	public class ControlPlanTests : IDisposable
	{
		const int ItemID = 501;

		readonly FieldTestApp app = new FieldTestApp();
		readonly List<string> pageAlerts = new List<string>();
		bool accept;

		public ControlPlanTests()
		{
			MessagingCenter.Subscribe<Page, Xamarin.Forms.Internals.AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
			{
				lock (pageAlerts)
					pageAlerts.Add(alert.Title);
				alert.SetResult(accept);
			});
			app.Answers["GetControlPlanConfiguration"] = request => new ResponseAPP_ControlPlanConfiguration
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				Value = new APP_ControlPlanConfiguration { ControlPlans = new List<APP_ControlPlan> { Plan(61, ControlPlanTypeEnum.InspectionPlan, ItemID, 502), Plan(62, ControlPlanTypeEnum.TestPlan, 503) } }
			};
			app.Answers["CommitControlPlanRegistration"] = request => new RemoteResponse { Result = RemoteResponseExecutionResultEnum.Success };
			ControlPlanDataRecovery.Clear();
		}

		public void Dispose()
		{
			MessagingCenter.Unsubscribe<Page, Xamarin.Forms.Internals.AlertArguments>(this, Page.AlertSignalName);
			ControlPlanDataRecovery.Clear();
			app.Dispose();
		}

		static APP_ControlPlan Plan(int id, ControlPlanTypeEnum type, params int[] itemIDs) => new APP_ControlPlan
		{
			ID = id, Name = "Plan " + id, PlanType = type, IsActive = true, CanCreateRegistrations = true,
			ReflectedChecklistTypeID = 70 + id, ReflectedChecklistTemplateID = 700 + id, ReflectedChecklistPrefix = "IP",
			WorkPackageID = 4, WorkPackageName = "Concrete",
			Types = new List<APP_ControlPlanType>
			{
				new APP_ControlPlanType
				{
					Name = "Pour",
					Groups = new List<APP_ControlPlanGroup>
					{
						new APP_ControlPlanGroup { Name = "Slab", Items = itemIDs.Select(i => new APP_ControlPlanItem { ID = i, ItemNumber = "1." + i, Subject = "Check " + i, Zones = new List<APP_ControlPlanItemZone> { new APP_ControlPlanItemZone { Name = "Z" + i } } }).ToList() }
					}
				}
			}
		};

		static async Task Until(Func<bool> condition, string what)
		{
			for (var i = 0; i < 200 && !condition(); i++)
				await Task.Delay(50);
			Assert.True(condition(), what);
		}

		/// <summary>
		/// What the registration list opens for a tapped inspection point.
		/// </summary>
		async Task<ComposeControlPlanRegistrationViewModel> NewRegistration(int itemID)
		{
			await ProjectCache.Instance.ControlPlanConfiguration.Update(false, true, true);
			var registration = ControlPlanUtilities.GetNewControlPlanRegistration(itemID);
			var (hasPlan, canCreate, reason, detail) = ControlPlanUtilities.CanEditControlPlanRegistration(new List<int> { itemID });
			Assert.True(hasPlan && canCreate, reason);
			var page = app.Build(() => new ComposeControlPlanRegistrationPage(registration));
			var viewModel = (ComposeControlPlanRegistrationViewModel)typeof(ComposeControlPlanRegistrationPage).GetField("ViewModel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
			await Until(() => !viewModel.NoData, "the registration did not load");
			return viewModel;
		}

		[Fact]
		public async Task RegistrationOfAnInspectionPointIsPostedForItsPlan()
		{
			var viewModel = await NewRegistration(ItemID);
			Assert.Equal(new[] { ItemID }, viewModel.SelectedItemIDs);
			viewModel.Comment = "Rebar checked";
			accept = true;

			Assert.True(await viewModel.Save());

			await Until(() => app.Sent("CommitControlPlanRegistration").Any(), "the registration was not posted");
			var posted = FieldTestApp.Argument<APP_PostControlPlanRegistration>(app.Sent("CommitControlPlanRegistration").Single(), "controlPlanRegistration");
			Assert.Equal(61, posted.ControlPlanID);
			Assert.Equal(131, posted.ChecklistTypeID);
			Assert.Equal(761, posted.ChecklistTemplateID);
			Assert.Equal("Pour", posted.ControlPlanType);
			Assert.Equal(new[] { ItemID }, posted.ItemIDs);
			Assert.Equal("Rebar checked", posted.Comment);
			Assert.Equal(new[] { "No location" }, pageAlerts);
		}

		[Fact]
		public async Task UnsavedRegistrationIsRecoveredAndSavedFromTheRecoveryCopy()
		{
			var viewModel = await NewRegistration(ItemID);
			viewModel.Comment = "Half poured";
			viewModel.SaveRecoveryData();
			var recovery = await FieldTestApp.Recovered(() => ControlPlanDataRecovery.HasData, ControlPlanDataRecovery.Get);
			Assert.Equal("Half poured", recovery.PostControlPlan.Comment);

			var page = app.Build(() => new ComposeControlPlanRegistrationPage(recovery));
			var again = (ComposeControlPlanRegistrationViewModel)typeof(ComposeControlPlanRegistrationPage).GetField("ViewModel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
			await Until(() => !again.NoData, "the recovered registration did not load");
			Assert.True(again.Recovered);
			Assert.Equal(new[] { ItemID }, again.SelectedItemIDs);
			accept = true;

			Assert.True(await again.Save());

			await Until(() => app.Sent("CommitControlPlanRegistration").Any(), "the recovered registration was not posted");
			var posted = FieldTestApp.Argument<APP_PostControlPlanRegistration>(app.Sent("CommitControlPlanRegistration").Single(), "controlPlanRegistration");
			Assert.Equal("Half poured", posted.Comment);
			Assert.Equal(61, posted.ControlPlanID);
			await Until(() => !ControlPlanDataRecovery.HasData, "the recovery copy stayed after saving");
		}

		[Theory]
		[InlineData("", true, "Photo or comment is required")]
		[InlineData("Rebar checked", false, "No location")]
		public async Task RegistrationNeedsACommentAndAConfirmedMissingLocation(string comment, bool confirm, string refusal)
		{
			var viewModel = await NewRegistration(ItemID);
			viewModel.Comment = comment;
			accept = confirm;

			Assert.False(await viewModel.Save());

			Assert.Equal(refusal, Assert.Single(pageAlerts));
			await Task.Delay(300);
			Assert.Empty(app.Sent("CommitControlPlanRegistration"));
		}

		[Theory]
		[InlineData(ControlPlanTypeEnum.InspectionPlan, new[] { "Concrete: Plan 61", "Steel: Plan 64" })]
		[InlineData(ControlPlanTypeEnum.TestPlan, new[] { "Concrete: Plan 62" })]
		public async Task FoldersListTheActivePlansOfTheirTypeByWorkPackage(ControlPlanTypeEnum type, string[] plans)
		{
			var steel = Plan(64, ControlPlanTypeEnum.InspectionPlan, 504);
			steel.WorkPackageID = 5;
			steel.WorkPackageName = "Steel";
			var inactive = Plan(65, ControlPlanTypeEnum.InspectionPlan, 505);
			inactive.IsActive = false;
			app.Answers["GetControlPlanConfiguration"] = request => new ResponseAPP_ControlPlanConfiguration
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				Value = new APP_ControlPlanConfiguration { ControlPlans = new List<APP_ControlPlan> { steel, Plan(61, ControlPlanTypeEnum.InspectionPlan, ItemID), Plan(62, ControlPlanTypeEnum.TestPlan, 503), inactive } }
			};
			var viewModel = new ControlPlanFoldersViewModel(type);

			viewModel.Update();
			await Until(() => !viewModel.NoData && !viewModel.IsBusy, "the plans did not load");

			Assert.Equal(plans, viewModel.GroupedItems.SelectMany(g => g.Select(i => g.Name + ": " + i.Name)));
		}

		[Fact]
		public async Task UnknownItemMakesNoRegistration()
		{
			await ProjectCache.Instance.ControlPlanConfiguration.Update(false, true, true);

			Assert.Null(ControlPlanUtilities.GetNewControlPlanRegistration(999));
			Assert.Equal(ControlPlanTypeEnum.TestPlan, ProjectCache.Instance.ControlPlanConfiguration.GetControlPlanFromItemID(503).PlanType);
		}

		[Theory]
		[InlineData(new[] { 1, 12, 3 }, "|1|12|3|", 12, true)]
		[InlineData(new[] { 12 }, "|12|", 1, false)]
		[InlineData(new int[0], null, 1, false)]
		public void ItemIDsAreStoredWrappedSoOneIDNeverMatchesInsideAnother(int[] ids, string stored, int probe, bool found)
		{
			var text = ControlPlanUtilities.GetStringItemIDs(ids.ToList());

			Assert.Equal(stored, text);
			Assert.Equal(found, ControlPlanUtilities.HasItemID(text, probe));
			if (text != null)
				Assert.Equal(ids, ControlPlanUtilities.GetItemIDs(text));
		}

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
			var shown = new List<APP_ExtentDonutSegment> { new APP_ExtentDonutSegment { Percentage = percentage, Color = color, IsClosedSegment = closed } };

			Assert.Equal(changed, ControlPlanItemExtentDataUtilities.HasDonutDataChanged(shown, text, Extents()));
		}
	}
}
