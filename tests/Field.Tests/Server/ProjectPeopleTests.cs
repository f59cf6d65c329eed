using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Controls;
using Common.Controls.Form;
using Common.Models;
using Field.ViewModels;
using Field.ViewModels.Popups;
using Field.Views;
using Field.Views.Popups;
using Xamarin.Forms;
using FieldServer;
using Xunit;

namespace Field.Tests.Server
{
	public class ProjectPeopleTests
	{
		const int Project = 1002;

		/// <summary>
		/// An announcement opened from its link (as the dashboard's card does) shows the server's announcement.
		/// </summary>
		[Fact]
		public async Task AnAnnouncementOpensWithTheServersText()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project);
			var announcement = app.Server.Data.FindProject(Project).Announcements.Single();

			var details = (AnnouncementDetailsViewModel)new AnnouncementDetailsPage(announcement.ID).BindingContext;
			await LocalServerApp.Until(() => details.Title != null && !details.IsBusy, "the announcement");

			Assert.Equal(("Welcome to School Extension", announcement.CreatedString, false), (details.Title, details.CreatedString, details.IsInactive));
		}

		/// <summary>
		/// The More tab's Help row opens the help address of the language file the server sent with the project: the
		/// server's help page.
		/// </summary>
		[Fact]
		public async Task TheHelpRowOpensTheServersHelpPage()
		{
			// The app hands the address to the phone's browser (the Android stand-in writes it out).
			var console = System.Console.Out;
			var written = new System.IO.StringWriter();
			System.Console.SetOut(System.IO.TextWriter.Synchronized(written));
			try
			{
				using var app = new LocalServerApp();
				await app.OpenProject(Project);
				app.PressTab("More");
				await LocalServerApp.Until(() => LocalServerApp.Top is MorePage, "the More tab");

				app.Tap("Help");
				await LocalServerApp.Until(() => written.ToString().Contains("Open uri: "), "the help page opened");
				var address = written.ToString().Split('\n').First(l => l.StartsWith("Open uri: ")).Substring("Open uri: ".Length).Trim();
				Assert.Equal(app.Server.BaseUrl + ServerHost.HelpPath, address);
				using var browser = new System.Net.Http.HttpClient();
				Assert.Contains("Field help", await browser.GetStringAsync(address));
			}
			finally
			{
				System.Console.SetOut(console);
			}
		}

		/// <summary>
		/// The More tab, pressed on the bottom bar; its entries once it has filled them in.
		/// </summary>
		static async Task<IEnumerable<FormEntry>> MoreTab(LocalServerApp app)
		{
			app.PressTab("More");
			var more = (MorePage)LocalServerApp.Shown;
			await LocalServerApp.Until(() => more.Table.Items?.Any() == true, "the More tab's entries");
			return more.Table.Items.SelectMany(s => s.Children);
		}

		/// <summary>
		/// Groups on the More tab lists the project's groups.
		/// </summary>
		[Fact]
		public async Task TheGroupsPageListsTheProjectsGroups()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project);

			var groupsRow = (await MoreTab(app)).OfType<NavigateFormEntry>().Single(e => e.Label == "Groups");
			app.OnMain(() => groupsRow.Clicked());
			await LocalServerApp.Until(() => LocalServerApp.Shown is GroupListPage, "the groups page");
			var page = (GroupListPage)LocalServerApp.Shown;
			await LocalServerApp.Until(() => page.ViewModel.GetItemCount() == 2, "the groups");

			var groups = page.ViewModel.GroupedItems.SelectMany(g => g).Cast<ListItem>().ToList();
			Assert.Equal(new[] { "Project managers", "Site crew" }, groups.Select(g => g.Name).OrderBy(n => n));
		}

		/// <summary>
		/// The profile is refused while a required field is empty (the app says which); filled in, it is saved on the
		/// server.
		/// </summary>
		[Fact]
		public async Task TheProfileIsSavedOnceItsRequiredFieldsAreFilled()
		{
			var alerts = new List<string>();
			MessagingCenter.Subscribe<Page, Xamarin.Forms.Internals.AlertArguments>(alerts, Page.AlertSignalName, (page, alert) =>
			{
				lock (alerts)
					alerts.Add(alert.Title + ": " + alert.Message);
				alert.SetResult(false);
			});
			try
			{
				using var app = new LocalServerApp();
				await app.OpenProject(Project);
				var profileRow = (await MoreTab(app)).OfType<global::Field.Controls.Form.UserProfileEntry>().Single();
				app.OnMain(() => profileRow.Clicked());
				EditUserProfilePage page = null;
				await LocalServerApp.Until(() => (page = (LocalServerApp.MainPage.Navigation.ModalStack.LastOrDefault() as NavigationPage)?.CurrentPage as EditUserProfilePage) != null, "the profile page");
				var profile = (EditUserProfileViewModel)page.BindingContext;
				await LocalServerApp.Until(() => page.Table.Items?.Any() == true, "the profile form");
				Assert.Equal(("Jane", "+45 1234 5678"), (profile.FirstName, profile.Phone));

				profile.FirstName = "Janet";
				profile.Phone = " ";
				Assert.False(await profile.Save());
				Assert.Equal("Please fill the required fields: \t\t•  Phone\n", Assert.Single(alerts));
				Assert.Equal("Jane", app.Server.Data.FindUser(ServerData.UserEmail).FirstName);

				profile.Phone = "+45 8765 4321";
				Assert.True(await profile.Save());
				var user = app.Server.Data.FindUser(ServerData.UserEmail);
				Assert.Equal(("Janet", "+45 8765 4321"), (user.FirstName, user.Phone));
			}
			finally
			{
				MessagingCenter.Unsubscribe<Page, Xamarin.Forms.Internals.AlertArguments>(alerts, Page.AlertSignalName);
			}
		}
	}
}
