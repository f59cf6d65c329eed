/*
 * Handles the login screen for this app on top of LoginViewModelBase. The entered text may start
 * with an endpoint prefix before a slash, which selects the service endpoint through WS before the
 * email is used, and an unknown endpoint fails the login. A demo login and a completed login both
 * store the endpoint in UserData and register the user with UserCache. After a completed login,
 * every outbox refreshes its credentials.
 */
using Common.Caching.Synchronization;
using Common.Controls;
using Common.DependencyServices;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using Common.ViewModels;
using Field.Caching;
using Field.Models;
using Field.Services;
using Field.Utilities;
using Xamarin.Forms;
using static Field.ModuleFreeBIM.Views.SignupPage;

namespace Field.ViewModels
{
	public class LoginViewModel : LoginViewModelBase
	{
		public override bool ShowChangeCustomer => false;

		public override bool ShowTryDemo => true;

		public override bool ShowSignUp => Device.RuntimePlatform == Device.Android;

		public override string NordeBexEndpoint => Field.Services.WS.IDEndpoint;

        public override string ExternalLoginCallbackUrl => LoginAuthenticator.GetCallbackUrl(ProductSettings.IsFreeBIM ? "daluxviewer" : "calbedex");

        public override string HelpVideosURL => FieldUtilities.GetHelpVideosURL();

		public LoginViewModel()
		{
			// The demo account's email is never prefilled into the field.
			if (UserData.Email != FreeBIMUtilities.DemoUserEmail)
			{
				base.Email = UserData.Email;
			}
		}

		protected override string ParseEmail()
		{
			// Resets the endpoint first; when Email is null, no parsing happens and the endpoint
			// stays reset.
			WS.SetEndPoint("");
			string email = base.Email?.ToLower().Trim();
			if (email != null)
			{
				email = ParseEmail(email);
			}
			return email;
		}

		protected override Page GetSignUpPage()
		{
			ParseEmail();

			var signUpPage = new ModuleFreeBIM.Views.SignupPage();
			// Both handlers close the modal on the main thread, and Completed also copies the new
			// account's email into Email.
			signUpPage.Cancelled += (s1, args) =>
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					((Page)s1).Navigation.PopModalAsyncFixed();
				});
			};
			signUpPage.Completed += (s2, userEmail) =>
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					Email = userEmail;
					((Page)s2).Navigation.PopModalAsyncFixed();
				});
			};

			return signUpPage;
		}

		protected override void PerformTryDemo()
		{
			ParseEmail();

			// When the endpoint is null, ParseEmail has already reported the failure, so the demo
			// login stops here.
			if (Field.Services.WS.EndPoint == null)
			{
				return;
			}
		
			Analytics.TrackEvent("App", "Try demo", "LoginPage");
			// Set logged in
			UserData.DisplayedName = L.T("Demo user");
			UserData.Email = FreeBIMUtilities.DemoUserEmail;
			UserData.UserID = 0;
			UserData.Auth = FreeBIMUtilities.DemoUserAuth;
			UserData.EndPoint = Field.Services.WS.EndPoint;
			UserData.SaveSettings();
			UserCache.SetUser(UserData.Email, UserData.EndPoint);

			HandleLoginCredentialsAccepted();
		}

		protected override void OnLoginCompleted()
		{
			UserData.EndPoint = Field.Services.WS.EndPoint;
			UserData.SaveSettings();
			UserCache.SetUser(UserData.Email, UserData.EndPoint);

			// Runs after the endpoint has been stored, so each outbox refreshes its credentials
			// against the saved settings.
			RegistrationUtilities.GetAllOutboxes().ForEach(delegate (IOutbox outbox)
				{
					outbox.UpdateAuth();
				});

			InvokeLoginCompleted();
		}

		private string ParseEmail(string input)
		{
			string email = input;
			string endPoint = string.Empty;
			int index = input.IndexOf("/");
			if (index >= 0)
			{
				endPoint = input.Substring(0, index);
				email = input.Substring(index + 1);
			}

			WS.SetEndPoint(endPoint);
			// A null endpoint after SetEndPoint fails the login, and null is returned instead of
			// an email.
			if (WS.EndPoint == null)
			{
				_ = IsBusy = false;
				HandleLoginFailed("Endpoint does not exist");
				return null;
			}
			return email;
		}
	}
}
