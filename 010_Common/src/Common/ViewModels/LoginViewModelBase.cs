using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Common.DependencyServices;
using Common.Models;
using Common.Utilities;
using NordeBex.ClientLib.UserService;
using Xamarin.Forms;

namespace Common.ViewModels
{
	/// <summary>
	/// View model of the login page. The user gives an e-mail address; the login itself happens in
	/// the browser at the user service (an external login, polled with a temporary session token),
	/// which hands back the user's auth. The app says where the user service is, where the browser
	/// calls back, and what to do once the login is done.
	/// </summary>
	public abstract class LoginViewModelBase : ViewModelBase
	{
		/// <summary>
		/// Raised when the login is complete and the app can go on (see InvokeLoginCompleted).
		/// </summary>
		public event EventHandler LoginComplete;

		/// <summary>
		/// Raised when a login attempt failed, with the message shown.
		/// </summary>
		public event EventHandler<string> LoginFailed;

		string _Email;
		public string Email
		{
			get { return _Email; }
			set
			{
				_Email = value;
				OnPropertyChanged();
			}
		}

		string _ErrorMessage;
		/// <summary>
		/// Why the last attempt failed (null when it did not).
		/// </summary>
		public string ErrorMessage
		{
			get { return _ErrorMessage; }
			private set
			{
				_ErrorMessage = value;
				OnPropertyChanged();
			}
		}

		public ICommand LoginCommand { get; }

		public ICommand TryDemoCommand { get; }

		public ICommand SignUpCommand { get; }

		public ICommand HelpCommand { get; }

		/// <summary>Address of the user service the login runs against.</summary>
		public abstract string NordeBexEndpoint { get; }

		/// <summary>Address the browser calls back when the external login is done.</summary>
		public abstract string ExternalLoginCallbackUrl { get; }

		/// <summary>Address of the help videos.</summary>
		public abstract string HelpVideosURL { get; }

		public virtual bool ShowSignUp => false;

		public virtual bool ShowTryDemo => false;

		public virtual bool ShowChangeCustomer => false;

		protected LoginViewModelBase()
		{
			LoginCommand = new Command(() => _ = PerformLogin());
			TryDemoCommand = new Command(() => PerformTryDemo());
			SignUpCommand = new Command(async () =>
			{
				var page = GetSignUpPage();
				if (page != null && Navigation != null)
				{
					await Navigation.PushModalAsync(page);
				}
			});
			HelpCommand = new Command(() =>
			{
				if (!string.IsNullOrEmpty(HelpVideosURL))
				{
					Device.OpenUri(new Uri(HelpVideosURL));
				}
			});
		}

		/// <summary>
		/// The e-mail address to log in with, cleaned up; null when it can't be used (the reason is
		/// already shown).
		/// </summary>
		protected virtual string ParseEmail()
		{
			return Email?.Trim().ToLower();
		}

		/// <summary>
		/// Logs in with the given e-mail address: refuses an empty one, asks the user service for the
		/// external login, lets the user log in in the browser and takes the auth it gives back.
		/// </summary>
		public async Task PerformLogin()
		{
			if (IsBusy)
			{
				return;
			}
			ErrorMessage = null;
			if (string.IsNullOrWhiteSpace(Email))
			{
				HandleLoginFailed(L.T("Please enter your e-mail address."));
				return;
			}

			IsBusy = true;
			var email = ParseEmail();
			if (string.IsNullOrEmpty(email))
			{
				IsBusy = false;
				return;
			}

			try
			{
				var client = new BackendServiceClient(NordeBexEndpoint);
				var redirect = await Task.Run(() => client.GetExternalLoginRedirect(email, ExternalLoginCallbackUrl, ExternalLoginUtilLoginResponseTypeEnum.Poll));
				if (redirect == null || redirect.Result != RemoteResponseExecutionResultEnum.Success || redirect.Value == null)
				{
					HandleLoginFailed(redirect?.Message ?? L.T("Login failed"));
					return;
				}

				var authenticator = DependencyService.Get<ILoginAuthenticator>();
				if (authenticator != null && !string.IsNullOrEmpty(redirect.Value.ExternalLoginRedirectUrl))
				{
					await authenticator.AuthenticateAsync(redirect.Value.ExternalLoginRedirectUrl);
				}

				var auth = await Task.Run(() => client.GetAuthFromTemporarySessionToken(redirect.Value.TemporarySessionToken));
				if (auth == null || auth.Result != RemoteResponseExecutionResultEnum.Success || string.IsNullOrEmpty(auth.Auth))
				{
					HandleLoginFailed(auth?.Message ?? L.T("Login failed"));
					return;
				}

				var user = await Task.Run(() => client.GetUser(auth.Auth));
				UserData.Email = user?.User?.EMail ?? email;
				UserData.Auth = auth.Auth;
				if (user?.User != null)
				{
					UserData.UserID = user.User.ID;
					UserData.DisplayedName = $"{user.User.FirstName} {user.User.LastName}".Trim();
					UserData.Company = user.User.Company;
					UserData.PhoneNumber = user.User.Phone;
				}
				UserData.SaveSettings();

				HandleLoginCredentialsAccepted();
			}
			catch (TaskCanceledException)
			{
				// The user came back from the browser without logging in.
				IsBusy = false;
			}
			catch (Exception e)
			{
				CrashReporting.ReportError(e);
				HandleLoginFailed(e.Message);
			}
		}

		/// <summary>
		/// Ends a failed attempt: not busy any more, and the message is shown.
		/// </summary>
		protected void HandleLoginFailed(string message)
		{
			IsBusy = false;
			ErrorMessage = message;
			LoginFailed?.Invoke(this, message);
			Navigation?.DisplayAlert(L.T("Login failed"), message, L.T("OK"));
		}

		/// <summary>
		/// The user data holds an accepted login: the app finishes it (OnLoginCompleted).
		/// </summary>
		protected void HandleLoginCredentialsAccepted()
		{
			IsBusy = false;
			OnLoginCompleted();
		}

		/// <summary>
		/// What the app does with an accepted login; by default it raises LoginComplete.
		/// </summary>
		protected virtual void OnLoginCompleted()
		{
			InvokeLoginCompleted();
		}

		protected void InvokeLoginCompleted()
		{
			LoginComplete?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Starts the demo (apps that show the demo button log in a demo user here).
		/// </summary>
		protected virtual void PerformTryDemo()
		{
		}

		/// <summary>
		/// The page to sign up on (null when the app has none).
		/// </summary>
		protected virtual Page GetSignUpPage()
		{
			return null;
		}

		/// <summary>
		/// Back to the start: no attempt running, no error.
		/// </summary>
		public void Reset()
		{
			IsBusy = false;
			ErrorMessage = null;
		}
	}
}
