using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Models;
using Field.Caching;
using Field.Controls.Dashboard;
using Field.Service;
using Field.Tests.Server;
using Field.Tests.Views;
using Field.ViewModels;
using Field.Views;
using Xamarin.Forms;
using Xunit;

namespace Field.Tests.Files
{
	public class DashboardTests
	{
		const int Project = 1001;

		static DashboardAnnouncementCardViewModel Announcements(Page tabs) =>
			(DashboardAnnouncementCardViewModel)FormsTestPlatform.Find<DashboardAnnouncementCardView>(((NavigationPage)((TabbedPage)tabs).Children[0]).RootPage).ViewModel;

		/// <summary>
		/// The dashboard's announcement card shows the project's announcements, newest first, and a pull to refresh
		/// brings one added on the server; with the server down, the modules page opened again shows the card from the
		/// project's cache and keeps it when the refresh fails.
		/// </summary>
		[Fact]
		public async Task AnnouncementCardShowsTheServersCardAndKeepsItWhenTheServerFailsLater()
		{
			using var app = new LocalServerApp();
			var tabs = await app.OpenProject(Project);
			var card = Announcements(tabs);
			await LocalServerApp.Until(() => card.Items?.Count() == 1 && !card.IsBusy, "the announcement card");
			Assert.Equal(("Announcements", true, "Welcome to Harbour Offices"), (card.Title, card.ShowCard, card.Items.Single().Title));

			app.Server.Data.FindProject(Project).Announcements.Add(new APP_Announcement { ID = 10019, Title = "Site closed Friday", CreatedDate = DateTime.UtcNow, IsActive = true });
			app.OnMain(() => ((DashboardViewModel)((NavigationPage)tabs.Children[0]).RootPage.BindingContext).Update());
			await LocalServerApp.Until(() => card.Items?.Count() == 2 && !card.IsBusy, "the refreshed card");
			Assert.Equal(new[] { "Site closed Friday", "Welcome to Harbour Offices" }, card.Items.Select(i => i.Title));
			Assert.Equal(2, card.BadgeValue);

			app.Server.Dispose();
			var project = UserCache.Instance.ProjectItemCache.CurrentProject;
			ModulesTabbedPage restarted = null;
			app.OnMain(() => restarted = new ModulesTabbedPage(ModulesTabbedPage.FieldTab.Dashboard, project, null));
			card = Announcements(restarted);
			await LocalServerApp.Until(() => card.Items?.Count() == 2 && !card.IsBusy, "the cached card");
			app.OnMain(() => ((DashboardViewModel)((NavigationPage)restarted.Children[0]).RootPage.BindingContext).Update());
			await Task.Delay(500);
			await LocalServerApp.Until(() => !card.IsBusy, "the failed refresh");

			Assert.Equal(new[] { "Site closed Friday", "Welcome to Harbour Offices" }, card.Items.Select(i => i.Title));
			Assert.False(card.NoData);
			app.OnMain(restarted.Dispose);
		}

		/// <summary>
		/// A pull to refresh on the dashboard that brings the project with its file store newly turned on moves the
		/// files kept offline for the other file areas into Files, the only area left.
		/// </summary>
		[Fact]
		public async Task PullToRefreshMovesTheOfflineFilesWhenTheProjectsFileAreasChange()
		{
			using var app = new LocalServerApp();
			var tabs = await app.OpenProject(Project);
			Assert.False(UserCache.Instance.ProjectItemCache.CurrentProject.FilesEnabled);
			ProjectCache.Instance.Settings.OfflineFileStorePublishedAreaFileIDs = new List<int> { 20017 };
			app.Server.Data.FindProject(Project).Modules.Add(CalbedexFieldModuleEnum.FileStore);

			app.OnMain(() => ((DashboardViewModel)((NavigationPage)tabs.Children[0]).RootPage.BindingContext).PullToRefreshCommand.Execute(null));
			await LocalServerApp.Until(() => UserCache.Instance.ProjectItemCache.CurrentProject.FilesEnabled, "the refreshed project");
			await LocalServerApp.Until(() => ProjectCache.Instance.Settings.OfflineFileStoreAreaFileIDs?.Contains(20017) == true, "the moved offline files");

			Assert.Empty(ProjectCache.Instance.Settings.OfflineFileStorePublishedAreaFileIDs);
		}
	}
}
