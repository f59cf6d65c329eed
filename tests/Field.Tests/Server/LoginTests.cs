using System.Linq;
using System.Threading.Tasks;
using Common.Controls;
using Common.Models;
using Field.Utilities;
using Field.ViewModels;
using FieldServer;
using Xunit;

namespace Field.Tests.Server
{
	public class LoginTests
	{
		/// <summary>
		/// The projects the project list the app shows after login names.
		/// </summary>
		static async Task<string[]> ProjectList() =>
			(await LocalServerApp.ProjectList()).ViewModel.SearchedItems.Cast<ListItem>().Select(i => i.Name).ToArray();

		[Fact]
		public async Task DemoLoginListsTheDemoUsersProject()
		{
			using var app = new LocalServerApp();

			await app.LogIn(demo: true);

			Assert.Equal(FreeBIMUtilities.DemoUserAuth, UserData.Auth);
			Assert.Equal(new[] { "School Extension" }, await ProjectList());
		}

		[Fact]
		public async Task LoginOnTheLoginPageGivesTheUsersSessionAndProjects()
		{
			using var app = new LocalServerApp();

			await app.LogIn();
			var projects = await ProjectList();

			Assert.Equal("Jane Builder", UserData.DisplayedName);
			Assert.Equal("local", UserData.EndPoint);
			Assert.Same(app.Server.Data.FindUser(ServerData.UserEmail), app.Server.Data.FindSession(UserData.Auth));
			Assert.Equal(new[] { "Harbour Offices", "Riverside Homes", "School Extension" }, projects.OrderBy(n => n).ToArray());
		}

		/// <summary>
		/// An unknown user is refused at once; a wrong password is refused by the login page, so the user comes back
		/// without a session; coming back on the callback address without logging in gets no session either.
		/// </summary>
		[Theory]
		[InlineData("nobody@example.test", "site-password", false, true)]
		[InlineData(ServerData.UserEmail, "wrong password", false, false)]
		[InlineData(ServerData.UserEmail, null, true, true)]
		public async Task LoginIsRefusedWithoutTheUsersPassword(string email, string password, bool forge, bool failureShown)
		{
			using var app = new LocalServerApp();
			app.LoginBrowser.Password = password;
			app.LoginBrowser.Forge = forge;
			var viewModel = new LoginViewModel { Email = "local/" + email };
			var completed = false;
			string failure = null;
			viewModel.LoginComplete += (s, e) => completed = true;
			viewModel.LoginFailed += (s, message) => failure = message;

			await viewModel.PerformLogin();

			Assert.False(completed);
			Assert.Null(UserData.Auth);
			Assert.DoesNotContain(app.Server.Data.Sessions.Values, u => u.Email == email);
			Assert.Equal(failureShown, failure != null);
			Assert.False(viewModel.IsBusy);
		}
	}
}
