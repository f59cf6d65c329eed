using System.Linq;
using System.Threading.Tasks;
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Common.Droid.DependencyServices;
using Common.Models;
using Common.Utilities;
using Field.Tests.Server;
using Field.Views;
using Xamarin.Forms;
using Xunit;

namespace Field.Tests.Start
{
	public class AppStartTests
	{
		/// <summary>
		/// From the start: the demo login, School Extension chosen in the project list; the modules page shows online
		/// (no offline alert) and the More tab, filled as it appears, lists its entries.
		/// </summary>
		[Fact]
		public async Task DemoLoginOpensSchoolExtensionOnlineWithTheMoreTabListed()
		{
			using var app = new LocalServerApp();

			await app.OpenProject(1002, demo: true);

			Assert.True(new AppUtils_Android().IsInternetAvailable());
			Assert.Empty(LocalServerApp.Dialogs);
			app.PressTab("More");
			var more = (MorePage)LocalServerApp.Shown;
			await LocalServerApp.Until(() => more.Table.Items.Any(), "the More tab's entries");
			var entries = more.Table.Items.Where(s => s.Visible).SelectMany(s => s.Children).Where(e => e.Visible)
				.Select(e => e.Label ?? (e as FormEntry<string>)?.Value);
			Assert.Equal(new[] { "Project", "Tasks", "Forms", "Inspection plans", "Test plans", "Contacts", "Groups", "Prepare for offline", "Scan QR code", "Help", "About", "Log out" }, entries);
		}

		/// <summary>
		/// From the start: Jane on Harbour Offices switches to School Extension from the More tab; on the modules page reset
		/// for it the More tab, pressed on the bottom bar, lists its rows at once, and its Log out asks before logging out.
		/// </summary>
		[Fact]
		public async Task AfterASwitchOfProjectTheMoreTabListsItsRowsAndLogOutAsks()
		{
			using var app = new LocalServerApp();
			var modules = await app.OpenProject(1001);
			app.PressTab("More");
			var entry = ((MorePage)LocalServerApp.Shown).Table.Items.SelectMany(s => s.Children).OfType<NavigateFormEntry>().Single(e => e.Label == "Project");
			app.OnMain(() => entry.Clicked());
			app.TapProject(await LocalServerApp.ProjectList(), "School Extension");
			await LocalServerApp.Until(() => UserData.ProjectID == 1002 && modules.Children.Any(t => t.Title == "Box"), "School Extension's tabs");

			app.PressTab("More");
			var more = (MorePage)LocalServerApp.Shown;
			var logOut = more.Table.Items.SelectMany(s => s.Children).OfType<ButtonFormEntry>().Single(e => e.Value == "Log out");
			app.OnMain(() => logOut.Clicked());
			await LocalServerApp.Until(() => LocalServerApp.Dialogs.Any(d => d.Title == "Are you sure you want to log out?"), "the log out question");
			app.PressDialog("Log out");
			await LocalServerApp.Until(() => LocalServerApp.Shown is Common.Views.LoginPage, "the login page");
		}

		/// <summary>
		/// About on the More tab tells the app's name and version as its manifest gives them.
		/// </summary>
		[Fact]
		public async Task AboutTellsTheAppsNameAndVersionFromItsManifest()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(1002, demo: true);

			app.PressTab("More");
			var more = Assert.IsType<MorePage>(LocalServerApp.Shown);
			await LocalServerApp.Until(() => more.Table.Items?.Any() == true, "the More tab's entries");
			app.OnMain(more.Table.Items.SelectMany(s => s.Children).OfType<NavigateFormEntry>().Single(e => e.Label == "About").Clicked);

			await LocalServerApp.Until(() => LocalServerApp.Dialogs.Any(), "the About dialog");
			var about = LocalServerApp.Dialogs.Single();
			Assert.Equal("About", about.Title);
			Assert.StartsWith("Calbedex 1.0 (1)\n", about.Message);
			app.PressDialog("OK");
		}

		/// <summary>
		/// An alert the shown page asks for opens as a dialog and stays open; its task completes with the button pressed.
		/// </summary>
		[Fact]
		public async Task AnAlertsTaskCompletesWhenItsButtonIsPressed()
		{
			using var app = new LocalServerApp();
			Task<bool> answer = null;

			app.OnMain(() => answer = LocalServerApp.Shown.DisplayAlert("Delete", "Delete the photo?", "Yes", "No"));
			await LocalServerApp.Until(() => LocalServerApp.Dialogs.Any(), "the alert");
			await Task.Delay(200);
			Assert.False(answer.IsCompleted);
			app.PressDialog("Yes");

			Assert.True(await answer);
			Assert.Empty(LocalServerApp.Dialogs);
		}
	}
}
