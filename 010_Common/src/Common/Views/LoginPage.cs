/*
 * Builds the login page in code and binds it to a LoginViewModelBase. The e-mail text binds to
 * Email, the buttons bind to the view model's commands, and IsBusy drives the spinner directly
 * and, inverted, the entry and login button. The sign-up, demo and help buttons are shown or
 * hidden from the view model's values at construction.
 */
using Common.Controls;
using Common.Extensions;
using Common.Utilities;
using Common.ViewModels;
using Xamarin.Forms;

namespace Common.Views
{
	/// <summary>
	/// The login page: the e-mail entry and the log-in button, with sign-up, demo and help when the
	/// app offers them. What happens on login is the view model's (LoginViewModelBase).
	/// </summary>
	public class LoginPage : ExtendedContentPage
	{
		public LoginViewModelBase ViewModel { get; }

		public LoginPage(LoginViewModelBase viewModel)
		{
			ViewModel = viewModel;
			this.SetViewModel(viewModel);

			var email = new Entry
			{
				Placeholder = L.T("E-mail"),
				Keyboard = Keyboard.Email,
				ReturnType = ReturnType.Go,
			};
			email.SetBinding(Entry.TextProperty, nameof(LoginViewModelBase.Email));
			// NotBusyConverter disables the entry, and likewise the login button, while IsBusy is
			// true.
			email.SetBinding(IsEnabledProperty, nameof(ViewModelBase.IsBusy), converter: new NotBusyConverter());
			// Pressing Go on the keyboard runs the same LoginCommand as the button, with a null
			// parameter.
			email.Completed += (s, e) => viewModel.LoginCommand.Execute(null);

			var login = new Button { Text = L.T("Log in"), FontAttributes = FontAttributes.Bold };
			login.SetBinding(Button.CommandProperty, nameof(LoginViewModelBase.LoginCommand));
			login.SetBinding(IsEnabledProperty, nameof(ViewModelBase.IsBusy), converter: new NotBusyConverter());

			var spinner = new ActivityIndicator();
			spinner.SetBinding(ActivityIndicator.IsRunningProperty, nameof(ViewModelBase.IsBusy));
			spinner.SetBinding(IsVisibleProperty, nameof(ViewModelBase.IsBusy));

			var error = new Label { TextColor = Color.FromHex("#D0021B"), HorizontalTextAlignment = TextAlignment.Center };
			error.SetBinding(Label.TextProperty, nameof(LoginViewModelBase.ErrorMessage));

			// Visibility is read once here, not bound, so later changes to ShowSignUp, ShowTryDemo
			// or HelpVideosURL do not show or hide these buttons.
			var signUp = new Button { Text = L.T("Sign up"), IsVisible = viewModel.ShowSignUp };
			signUp.SetBinding(Button.CommandProperty, nameof(LoginViewModelBase.SignUpCommand));

			var tryDemo = new Button { Text = L.T("Try demo"), IsVisible = viewModel.ShowTryDemo };
			tryDemo.SetBinding(Button.CommandProperty, nameof(LoginViewModelBase.TryDemoCommand));

			var help = new Button { Text = L.T("Help videos"), IsVisible = !string.IsNullOrEmpty(viewModel.HelpVideosURL) };
			help.SetBinding(Button.CommandProperty, nameof(LoginViewModelBase.HelpCommand));

			Content = new ScrollView
			{
				Content = new StackLayout
				{
					Padding = new Thickness(32, 64),
					Spacing = 16,
					VerticalOptions = LayoutOptions.Center,
					Children = { email, login, spinner, error, signUp, tryDemo, help },
				},
			};
		}

		/// <summary>
		/// Back to the start after a login that led nowhere (e.g. the project list was closed).
		/// </summary>
		public void Reset()
		{
			ViewModel.Reset();
		}
	
		class NotBusyConverter : IValueConverter
		{
			/// <summary>
			/// Anything other than a boolean true, null included, converts to true: busy gives
			/// disabled, while false or unset gives enabled. ConvertBack applies the same
			/// inversion.
			/// </summary>
			public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
				=> !(value is bool busy && busy);

			public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
				=> !(value is bool enabled && enabled);
		}
	}
}
