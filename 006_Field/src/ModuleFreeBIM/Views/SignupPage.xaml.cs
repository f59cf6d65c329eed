/*
 * Code-behind for a sign-up form that binds to a SignupViewModel, pushes picker and checkbox input
 * into it, and moves focus between entries as each one is completed. Closing the form raises
 * Completed or Cancelled for the host. Failures reported by the view model are shown as alerts.
 * Layout adapts the logo, entry width and safe-area padding to the allocated size.
 */
using System;
using Common.Controls;
using Common.DependencyServices;
using Common.Utilities;
using Field.ModuleFreeBIM.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Field.ModuleFreeBIM.Views {
	public partial class SignupPage : ExtendedContentPage {
		private readonly SignupViewModel ViewModel;

		public event EventHandler<string> Completed;
		public event EventHandler Cancelled;

		public SignupPage() {
			ViewModel = new SignupViewModel();
			BindingContext = ViewModel;
			InitializeComponent();

			// Must run after InitializeComponent, which creates CompanyTypeEntry.
			SetupCompanyEntry();

			ViewModel.CloseClicked += ViewModel_CloseClicked;
			ViewModel.SignUpFailed += ViewModel_SignUpFailed;
		}

		void SetupCompanyEntry() {
			CompanyTypeEntry.Items.Add("Main Contractor");
			CompanyTypeEntry.Items.Add("Subcontractor");
			CompanyTypeEntry.Items.Add("Owner");
			CompanyTypeEntry.Items.Add("Developer");
			CompanyTypeEntry.Items.Add("Advisor/Consultant");
			CompanyTypeEntry.Items.Add("Other");
		}

		void ViewModel_CloseClicked(object sender, EventArgs e) {
			// Completed carries the entered email; both events are null-checked, so having no
			// subscriber is harmless.
			if(ViewModel.SignUpSucceeded) {
				Completed?.Invoke(this, ViewModel.Email);
			} else {
				Cancelled?.Invoke(this, EventArgs.Empty);
			}
		}

		protected override void OnSizeAllocated(double width, double height) {
			base.OnSizeAllocated(width, height);
			// The logo shows when height exceeds width, e.g. 375x812 gives true, and always on
			// desktop.
			bool landScape = height > width;
			ViewModel.ShowLogo = landScape || Device.Idiom == TargetIdiom.Desktop;

			// Make sure the entry container isn't too wide
			if(width <= 320) {
				// A request of -1 clears the fixed width. At 300 wide the container fills the
				// screen; at 400 it is 320 wide and centred.
				EntryContainer.WidthRequest = -1;
				EntryContainer.HorizontalOptions = LayoutOptions.FillAndExpand;
			} else {
				EntryContainer.WidthRequest = 320;
				EntryContainer.HorizontalOptions = LayoutOptions.Center;
			}

			Thickness insets = DependencyServiceFactory.AppUtils.GetSafeAreaInset(false);
			// Only the top and bottom insets are applied; horizontal padding stays zero.
			MainGrid.Padding = new Thickness(0, insets.Top, 0, insets.Bottom);
		}

		void ViewModel_SignUpFailed(object sender, Tuple<string, string> errorMessage) {
			// DisplayAlert touches the UI, so it is marshalled to the main thread.
			Device.BeginInvokeOnMainThread(() => {
				string title = errorMessage.Item1;
				string message = errorMessage.Item2;
				DisplayAlert(title, message, L.T("OK"));
			});
		}

		void Entry_OnTextChanged(object sender, TextChangedEventArgs e) {
			ViewModel.UpdateSignUpEnabled();
		}

		void FirstName_OnCompleted(object sender, EventArgs e) {
			LastNameEntry.Focus();
		}

		void LastName_OnCompleted(object sender, EventArgs e) {
			CompanyNameEntry.Focus();
		}

		void CompanyName_OnCompleted(object sender, EventArgs e) {

		}

		void LanguagePicker_OnSelectedIndexChanged(object sender, EventArgs e) {
		}

		void CompanyTypePicker_OnSelectedIndexChanged(object sender, EventArgs e) {
			Picker picker = (Picker) sender;
			int index = picker.SelectedIndex;
			// An index of -1 means nothing is selected, and CompanyType is left as it was.
			if(index != -1) {
				ViewModel.CompanyType = picker.Items[index];
			}
		}

		void Email_OnCompleted(object sender, EventArgs e) {
			PasswordEntry.Focus();
		}

		void Password_OnCompleted(object sender, EventArgs e) {
			ConfirmPasswordEntry.Focus();
		}

		void ConfirmPassword_OnCompleted(object sender, EventArgs e) {
			ConfirmPasswordEntry.Unfocus();
		}

		void OnAcceptedTermsAndPrivacyCheckboxChanged(object sender, CheckedChangedEventArgs e) {
			// A single checkbox sets both terms and privacy acceptance.
			ViewModel.AcceptedTerms = e.Value;
			ViewModel.AcceptedPrivacy = e.Value;
		}

		void OnMarketingConsentCheckboxChanged(object sender, CheckedChangedEventArgs e) {
			ViewModel.MarketingConsent = e.Value;
		}

		void OnTappedShowPassword(object sender, EventArgs e) {
			ViewModel.UpdateShowPassword();
		}
	}
}
