using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Common.Models;
using Field.Caching;
using Field.Controls.Dashboard;
using Field.Service;
using Field.Tests.Views;
using Field.ViewModels;
using Field.Views;
using Xamarin.Forms;
using Xunit;
using static Field.Tests.Files.FileStoreTests;

namespace Field.Tests.Files
{
	public class DashboardTests
	{
		bool serverDown;
		int cardRequests;

		string Answer(XElement command)
		{
			if ((string)command.Attribute("Name") != "GetDashboardAnnouncementCard")
				return Unknown;
			cardRequests++;
			if (serverDown)
				return "<Response Result=\"Error\" Message=\"down\"/>";
			return Reply(new ResponseAPP_DashboardAnnouncementCard { Value = new APP_DashboardAnnouncementCard
			{
				// Each answer has one more unread than the one before: 2, then 3.
				BadgeCount = 1 + cardRequests,
				Announcements = new List<APP_Announcement>
				{
					new APP_Announcement { ID = 5, Title = "Site closed Friday", CreatedDate = DateTime.UtcNow.AddHours(-3) },
					new APP_Announcement { ID = 6, Title = "New crane", CreatedDate = DateTime.UtcNow.AddDays(-1) },
				},
			} });
		}

		static DashboardAnnouncementCardViewModel Announcements(Page tabs) =>
			(DashboardAnnouncementCardViewModel)FormsTestPlatform.Find<DashboardAnnouncementCardView>(((NavigationPage)((TabbedPage)tabs).Children[0]).RootPage).ViewModel;

		[Theory]
		[InlineData(false, "Announcements")]
		[InlineData(true, "Messages")]
		public void AnnouncementCardShowsTheServersCardAndKeepsItWhenTheServerFailsLater(bool soldUnit, string title)
		{
			using var project = new TestProject(Answer, p => { p.HasAnnouncements = true; p.IsSoldUnitProject = soldUnit; });

			var tabs = new ModulesTabbedPage(ModulesTabbedPage.FieldTab.Dashboard, project.Project, null);
			Application.Current.MainPage = tabs;
			var card = Announcements(tabs);
			WaitFor(() => card.Items?.Count() == 2 && !card.IsBusy);

			Assert.Equal(title, card.Title);
			Assert.True(card.ShowCard);
			Assert.Equal(new[] { "Site closed Friday", "New crane" }, card.Items.Select(i => i.Title));
			Assert.Equal(5, card.Items.First().AnnouncementID);
			Assert.Equal(2, card.BadgeValue);
			// Pulled to refresh once the tabs are shown: the dashboard tab's badge sums the cards'
			// new counts.
			var dashboard = (DashboardViewModel)((NavigationPage)tabs.Children[0]).RootPage.BindingContext;
			dashboard.Update();
			WaitFor(() => !card.IsBusy && cardRequests == 2);
			Assert.Equal("3", tabs.GetBadge(0));

			// The app starts again with the server failing: the card comes from the project's cache
			// and stays when a refresh fails.
			serverDown = true;
			cardRequests = 0;
			ProjectCache.SetProject(UserData.Email, project.Project.ID, project.Project.SoldUnitID, project.Project.SiteRightsID, UserData.EndPoint, project.Project.ServiceBaseUrl);
			var restarted = new ModulesTabbedPage(ModulesTabbedPage.FieldTab.Dashboard, project.Project, null);
			card = Announcements(restarted);
			WaitFor(() => card.Items?.Count() == 2 && !card.IsBusy);
			((DashboardViewModel)((NavigationPage)restarted.Children[0]).RootPage.BindingContext).Update();
			WaitFor(() => cardRequests > 0 && !card.IsBusy);

			Assert.Equal(new[] { "Site closed Friday", "New crane" }, card.Items.Select(i => i.Title));
			Assert.False(card.NoData);
		}
	}
}
