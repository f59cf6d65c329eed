using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Common.Caching.Synchronization;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Service;
using Field.Tests.Server;
using Field.Utilities;
using Field.ViewModels;
using Field.Views;
using Field.Views.Popups;
using FieldServer;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace Field.Tests.DailyLogs
{
	/// <summary>
	/// The forms, plan and daily-log jobs from an opened project against the server replacement.
	/// </summary>
	public class FormJobTests : IDisposable
	{
		readonly LocalServerApp app = new LocalServerApp();
		readonly List<string> pageAlerts = new List<string>();

		public FormJobTests()
		{
			MessagingCenter.Subscribe<Page, Xamarin.Forms.Internals.AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
			{
				lock (pageAlerts)
					pageAlerts.Add(alert.Title + ": " + alert.Message);
				alert.SetResult(true);
			});
		}

		public void Dispose()
		{
			MessagingCenter.Unsubscribe<Page, Xamarin.Forms.Internals.AlertArguments>(this, Page.AlertSignalName);
			while (PopupNavigation.Instance.PopupStack.Count > 0)
				PopupNavigation.Instance.PopAsync(false).Wait();
			app.Dispose();
		}

		static T Shown<T>(T page) where T : Page
		{
			typeof(VisualElement).GetProperty(nameof(VisualElement.IsPlatformEnabled)).SetValue(page, true);
			return page;
		}

		static ComposeChecklistViewModel ViewModelOf(Page page) => (ComposeChecklistViewModel)((ComposeChecklistPage)page).ViewModel;

		/// <summary>
		/// A new Handover form from its list's New button is refused once while its required item is empty, then sent
		/// through the outbox, listed among the completed ones, and opened again from the list with its values.
		/// </summary>
		[Fact]
		public async Task FormIsFilledSentListedAndOpenedAgain()
		{
			await app.OpenProject(1001);
			await LocalServerApp.Until(() => ProjectCache.Instance.ChecklistConfiguration.GetTemplate(ServerData.HandoverTypeID) != null, "the form templates");
			var (checklist, canCreate, _, message) = FieldChecklistUtilities.CanCreateChecklist(ServerData.HandoverTypeID);
			Assert.True(canCreate, message);
			var compose = ViewModelOf(Shown(FieldChecklistUtilities.GetComposeChecklistPage(checklist, new ChecklistTypeIdentifier { TypeID = ServerData.HandoverTypeID })));
			await LocalServerApp.Until(() => compose.IsReady, "the new form");
			void Fill(string key, string value) => compose.UpdateItem(compose.GetValueItem(compose.Template.Items.Single(i => i.Key == key)), value);
			Fill("remarks", "Touch up in room 2");
			compose.Closed = true;

			compose.Save();
			await LocalServerApp.Until(() => pageAlerts.Count > 0, "the refusal");
			Assert.Contains("Doors fitted", Assert.Single(pageAlerts));
			Fill("doors", "Yes");
			compose.Save();

			var stored = app.Server.Data.FindProject(1001).Checklists;
			await LocalServerApp.Until(() => stored.Count == 1 && Outbox<ChecklistAction>.Instance.GetActions().Count == 0, "the form to be sent");
			Assert.Equal(("HO-1", true, "Yes"), (stored[0].Title, stored[0].Closed, stored[0].Items.Single(i => i.Key == "doors").Value));

			var list = new ChecklistListViewModel(new ChecklistTypeIdentifier { TypeID = ServerData.HandoverTypeID }) { Status = ChecklistStatusEnum.Completed };
			await list.Update();
			await LocalServerApp.Until(() => list.SearchedUngroupedItems?.Any(c => c.ID == stored[0].ID) == true, "the form in the list");
			var item = list.SearchedUngroupedItems.Single();
			var again = ViewModelOf(Shown(FieldChecklistUtilities.GetChecklistPageWithOutboxCheck(item.TypeID, item.ID, item.Title, false)));
			await LocalServerApp.Until(() => again.IsReady, "the form opened again");
			Assert.Equal(("Yes", "Touch up in room 2", true), (again.GetValueItem(again.Template.Items.Single(i => i.Key == "doors")).Value,
				again.GetValueItem(again.Template.Items.Single(i => i.Key == "remarks")).Value, again.Closed));
			list.Dispose();
		}

		/// <summary>
		/// School Extension shows its inspection plan; a registration on a point, sent through the outbox, is listed
		/// under that point.
		/// </summary>
		[Fact]
		public async Task InspectionPlanRegistrationIsSentAndListed()
		{
			await app.OpenProject(1002);
			Assert.True(new DashboardViewModel().ShowInspectionPlansCard);
			var folders = new ControlPlanFoldersViewModel(ControlPlanTypeEnum.InspectionPlan);
			folders.Update();
			await LocalServerApp.Until(() => !folders.NoData && !folders.IsBusy, "the inspection plans");
			Assert.Equal(new[] { "Electrical installation: Cable routes" }, folders.GroupedItems.SelectMany(g => g.Select(i => g.Name + ": " + i.Name)));
			var point = app.Server.Data.FindProject(1002).ControlPlans.First().Types[0].Groups[0].Items[0].ID;

			var registration = ControlPlanUtilities.GetNewControlPlanRegistration(point);
			var page = Shown(new ComposeControlPlanRegistrationPage(registration));
			var compose = (ComposeControlPlanRegistrationViewModel)typeof(ComposeControlPlanRegistrationPage).GetField("ViewModel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
			await LocalServerApp.Until(() => !compose.NoData, "the new registration");
			compose.Comment = "Trays fixed on level 1";
			Assert.True(await compose.Save());

			var stored = app.Server.Data.FindProject(1002).ControlPlanRegistrations;
			await LocalServerApp.Until(() => stored.Count == 1 && Outbox<ControlPlanRegistrationAction>.Instance.GetActions().Count == 0, "the registration to be sent");
			var list = new ControlPlanRegistrationListViewModel(point, null, null, null, null, false);
			await list.Update();
			await LocalServerApp.Until(() => list.SearchedItems?.OfType<ControlPlanRegistrationCompactItem>().Any(r => r.ID == stored[0].ID) == true, "the registration in the list");
			Assert.Equal(("IP-1", "Trays fixed on level 1"), (stored[0].Title, list.SearchedItems.OfType<ControlPlanRegistrationCompactItem>().Single().Detail));
			list.Dispose();
			folders.Dispose();
		}

		/// <summary>
		/// A date that already has a daily log for the work package is not offered by the compose page's date picker;
		/// the work package shows by name.
		/// </summary>
		[Fact]
		public async Task DailyLogDateThatIsTakenIsNotOffered()
		{
			await app.OpenProject(1001);
			var project = app.Server.Data.FindProject(1001);
			var taken = DateTime.Today;
			var electric = project.Roles.Single(r => r.Name == "Electrical works");
			project.DailyLogs.Add(new ServerDailyLog { ID = 1, Guid = "other", Author = project.Members[0].User, CreatorRole = project.Members[0].Role, ResponsibleRole = electric, EntryDate = taken, State = DailyLogStateEnum.SubmittedDailyLog });
			var page = Shown(new ComposeDailyLogPage());
			var compose = (ComposeDailyLogViewModel)typeof(ComposeDailyLogPage).GetField("ViewModel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
			await LocalServerApp.Until(() => compose.Template != null && !compose.IsBusy, "the daily log form");
			Assert.Equal("Electrical installation", compose.Responsible?.Role.WorkPackageName);

			// What tapping the date cell does.
			typeof(ComposeDailyLogPage).GetMethod("ShowDateTimePickerClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { taken, (Action<DateTime>)(d => { }) });
			await LocalServerApp.Until(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is DatePickerPopup, "the date picker");
			var calendar = PopupNavigation.Instance.PopupStack.Last().FindByName<XamForms.Controls.Calendar>("CalendarView");
			var days = calendar.DateButtons.Where(b => b.Date?.Month == taken.Month).ToDictionary(b => b.Date.Value.Date);
			Assert.False(days[taken].IsEnabled);
			Assert.Null(calendar.SelectedDate);
			Assert.True(days[taken.AddDays(taken.Day > 1 ? -1 : 0)].IsEnabled || taken.Day == 1);
		}
	}
}
