/*
 * Walks the viewer project's Users and More features tabs through the local server app's UI
 * helpers and checks what reaches the server. Each step acts on the main thread through OnMain or
 * PressDialog, then polls with Until for the next dialog, popup or list. The waits therefore
 * follow the order in which the screens open. The trial request popup's private entry fields are
 * reached through Field.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Common.Controls;
using Common.Controls.Form;
using Field.ModuleFreeBIM.ViewModels;
using Field.ModuleFreeBIM.Views;
using Field.ModuleFreeBIM.Views.Popups;
using Field.Service;
using Field.Tests.Views;
using Field.ViewModels;
using Rg.Plugins.Popup.Services;
using FieldServer;
using Xamarin.Forms;
using Xunit;

namespace Field.Tests.Server
{
	public class ViewerProjectTests
	{
		const int Viewer = 1003;

		/// <summary>
		/// Reads a private instance field by name through reflection. An unknown name throws
		/// NullReferenceException, because GetField then returns null.
		/// </summary>
		static T Field<T>(object page, string name) =>
			(T)page.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);

		/// <summary>
		/// The viewer project's Users tab lists its administrator, and someone invited there is stored on the server and
		/// listed as invited; the More features tab shows the server's promotion, and a trial request sent from it (a
		/// role and a country from the server's list chosen) is stored on the server.
		/// </summary>
		[Fact]
		public async Task TheUsersTabInvitesAndTheMoreFeaturesTabSendsATrialRequest()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Viewer);
			var project = app.Server.Data.FindProject(Viewer);

			app.PressTab("Users");
			var users = (UserListPage)LocalServerApp.Shown;
			var list = (UserListViewModel)users.BindingContext;
			// Flattens the grouped list into "group: names" parts joined by "|", and gives an
			// empty string while GroupedItems is still null.
			string Listed() => string.Join("|", list.GroupedItems?.Select(g => g.Name + ": " + string.Join(", ", g.Select(u => u.Name))) ?? new string[0]);
			await LocalServerApp.Until(() => Listed() != "", "the project's users");
			Assert.Equal("Administrators: Jane Builder", Listed());

			app.OnMain(() => users.ToolbarItems.Single(t => t.Text == "New").Command.Execute(null));
			// Waits for a dialog with a custom view, which holds the email box.
			await LocalServerApp.Until(() => LocalServerApp.Dialogs.Any(d => d.View != null), "the invitation's dialog");
			var invitation = LocalServerApp.Dialogs.Last();
			// The email box is the first child of the dialog's view.
			app.OnMain(() => ((Android.Widget.EditText)((Android.Views.ViewGroup)invitation.View).GetChildAt(0)).Text = "ole@example.test");
			app.PressDialog("Invite");
			await LocalServerApp.Until(() => Listed().Contains("Users:"), "the invited user listed");
			// The server's project holds exactly the invited address.
			Assert.Equal(new[] { "ole@example.test" }, project.Invitations);
			Assert.Equal("Administrators: Jane Builder|Users: ole@example.test (invited)", Listed());

			app.PressTab("More features");
			var upgrade = (UpgradePage)LocalServerApp.Shown;
			var form = LocalServerApp.Descendants(upgrade).OfType<FormView>().Single();
			await LocalServerApp.Until(() => form.Items?.Any() == true, "the promotion");
			// The form's sections and labels come from the server's promotion.
			Assert.Equal("Design: Model checking, Clash reports", string.Join("|", form.Items.Select(s => s.Title + ": " + string.Join(", ", s.Children.Select(e => e.Label)))));

			// The last FrameButton on the page opens the trial request popup.
			app.OnMain(() => LocalServerApp.Descendants(upgrade).OfType<FrameButton>().Last().OnTapped());
			await LocalServerApp.Until(() => PopupNavigation.Instance.PopupStack.OfType<UpgradeRequestPopupPage>().Any(), "the trial request");
			var request = PopupNavigation.Instance.PopupStack.OfType<UpgradeRequestPopupPage>().Single();
			// Waits until the popup's content, including its action button, is built before its
			// entries are used.
			await LocalServerApp.Until(() => LocalServerApp.Descendants(request).OfType<FloatingActionButton>().Any(), "the countries");
			app.OnMain(() => Field<NavigateFormEntry>(request, "RoleEntry").Clicked());
			// The role dialog is recognized by its Contractor item.
			await LocalServerApp.Until(() => LocalServerApp.Dialogs.Any(d => d.Items?.Contains("Contractor") == true), "the roles");
			app.PressDialog("Contractor");
			app.OnMain(() => Field<NavigateFormEntry>(request, "CountryEntry").Clicked());
			await LocalServerApp.Until(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is Common.Views.Popups.SelectItemPopupPage, "the country list");
			var countries = (Common.Views.Popups.SelectItemPopupPage)PopupNavigation.Instance.PopupStack.Last();
			var rows = FormsTestPlatform.Find<ListView>(countries).ItemsSource.Cast<ListItem>().ToList();
			// Taps the row at the index of the item found by name in the list's source.
			app.OnMain(() => FormsTestPlatform.Find<ListView>(countries).NotifyRowTapped(rows.FindIndex(c => c.Name == "Norway"), null));
			// The picker has closed once the request popup is back on top of the stack.
			await LocalServerApp.Until(() => PopupNavigation.Instance.PopupStack.Last() == request, "the country chosen");
			app.OnMain(() =>
			{
				Field<TextFormEntry>(request, "PhoneNumberEntry").Value = "+45 8765 4321";
				Field<Switch>(request, "ContactSwitch").IsToggled = true;
				// Sends the request after the role, country, phone and contact choice are set.
				LocalServerApp.Descendants(request).OfType<FloatingActionButton>().Single().Command.Execute(null);
			});
			await LocalServerApp.Until(() => LocalServerApp.Dialogs.Any(d => d.ButtonTexts.Values.Contains("OK")), "the thanks");
			app.PressDialog("OK");

			// Exactly one request is stored, carrying the user's email, the entered phone, the
			// chosen country and role, and the Design module offered by the promotion.
			var sent = Assert.Single(app.Server.Data.PromotionRequests);
			Assert.Equal((ServerData.UserEmail, "+45 8765 4321", "Norway", APP_FreeBimPromotionRequestRoleEnum.Contractor, APP_FreeBimPromotionRequestModuleEnum.Design),
				(sent.Email, sent.Phone, sent.Country, sent.UserRole, sent.RequestedModule));
		}
	}
}
