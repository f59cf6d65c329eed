/*
 * Runs the sign-up form and the login against the local server app. Form fills a SignupViewModel
 * after pointing WS at the "local" endpoint. The tests execute its SignUpCommand and wait for
 * SignUpSucceeded or the SignUpFailed event, then check the server's user list or log in and read
 * the project list. The last test goes through the page itself to see when sending becomes
 * enabled.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Controls;
using Common.Models;
using Field.ModuleFreeBIM.ViewModels;
using Field.ModuleFreeBIM.Views;
using Field.Services;
using Field.Utilities;
using Field.ViewModels;
using Field.Views.Popups;
using FieldServer;
using Xamarin.Forms;
using Xunit;

namespace Field.Tests.Server
{
	public class SignupTests
	{
		const string Password = "Brick-wall-9";

		/// <summary>
		/// The sign-up page's form, filled in; the login page's sign-up button has pointed the app at "local".
		/// </summary>
		static SignupViewModel Form(string email)
		{
			// The endpoint is set before the form is built, so its sign-up command reaches the
			// local server.
			WS.SetEndPoint("local");
			return new SignupViewModel
			{
				FirstName = "Ada",
				LastName = "Mason",
				CompanyName = "Mason Renovations",
				CompanyType = "Contractor",
				Email = email,
				Password = Password,
				ConfirmPassword = Password,
				AcceptedTerms = true,
				AcceptedPrivacy = true,
				SelectedLanguage = FieldLanguageUtilities.Translations.First(),
			};
		}

		[Fact]
		public async Task SignedUpUserLogsInToTheirOwnProject()
		{
			using var app = new LocalServerApp();
			var form = Form("ada@example.test");
			form.SignUpCommand.Execute(null);
			await LocalServerApp.Until(() => form.SignUpSucceeded, "the sign-up");

			// Logging in uses the password chosen at sign-up.
			app.LoginBrowser.Password = Password;
			// The email is prefixed with the endpoint name set in Form.
			var login = new LoginViewModel { Email = "local/ada@example.test" };
			await login.PerformLogin();

			Assert.Equal("Ada Mason", UserData.DisplayedName);
			// The list is loaded from the server rather than a cache, and the new user must have
			// exactly one project.
			var popup = new ProjectListPopupPage(loadFromCache: false);
			await LocalServerApp.Until(() => popup.ViewModel.SearchedItems?.Cast<ListItem>().Any() == true, "the project list");
			Assert.Equal("Ada's BIM Viewer project", Assert.Single(popup.ViewModel.SearchedItems.Cast<ListItem>()).Name);
		}

		[Fact]
		public async Task SignUpWithATakenEmailIsRefused()
		{
			using var app = new LocalServerApp();
			var users = app.Server.Data.Users.Count;
			var form = Form(ServerData.UserEmail);
			var refused = new TaskCompletionSource<Tuple<string, string>>();
			// TrySetResult keeps a second raise of the event from throwing.
			form.SignUpFailed += (s, reason) => refused.TrySetResult(reason);

			form.SignUpCommand.Execute(null);

			// WaitAsync bounds the wait to twenty seconds. The failure reason names the field and
			// the cause.
			Assert.Equal(("Email", "Is already signed up"), (await refused.Task.WaitAsync(TimeSpan.FromSeconds(20))).ToValueTuple());
			Assert.False(form.SignUpSucceeded);
			// The user count is unchanged, so the refused sign-up created no user.
			Assert.Equal(users, app.Server.Data.Users.Count);
		}
	
		/// <summary>
		/// The sign-up page's form, filled in field by field, can be sent once a language is picked on the page.
		/// </summary>
		[Fact]
		public void SignUpIsEnabledOnceALanguageIsPicked()
		{
			using var app = new LocalServerApp();
			var page = new SignupPage();
			var form = (SignupViewModel)page.BindingContext;
			(form.FirstName, form.LastName, form.CompanyName, form.CompanyType) = ("Ada", "Mason", "Mason Renovations", "Contractor");
			(form.Email, form.Password, form.ConfirmPassword) = ("ada@example.test", Password, Password);
			// Every field but the language is filled, so sending must stay disabled.
			form.UpdateSignUpEnabled();
			Assert.False(form.SignUpEnabled);

			// Finds the first Picker on the page; the last Picker in the same parent layout is
			// then taken as the language picker.
			var companyType = Views.FormsTestPlatform.Find<Picker>(page);
			((StackLayout)companyType.Parent).Children.OfType<Picker>().Last().SelectedIndex = 0;

			// No second UpdateSignUpEnabled call is made here, so picking an item must update the
			// flag by itself.
			Assert.True(form.SignUpEnabled);
		}
	}
}
