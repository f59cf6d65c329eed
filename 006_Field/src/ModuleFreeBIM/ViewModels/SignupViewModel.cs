/*
 * Backs the sign-up form. The view binds text fields, checkboxes, company type and language to it,
 * and SignUpEnabled is recomputed from those values when some of them change. SignUpCommand runs
 * IsDataValid, which checks the form in a fixed order and raises SignUpFailed with the first
 * problem it finds. If the form passes, SignUp posts it as JSON to the sign-up endpoint and
 * branches on the statusCode field in the reply body. Success sets SignUpSucceeded, which switches
 * CloseLabel to the back-to-login text; failures raise SignUpFailed with a (title, message) pair
 * and re-enable the button. CloseCommand only raises CloseClicked and leaves navigation to whoever
 * listens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Windows.Input;

using Xamarin.Forms;
using Xamarin.Forms.Internals;

using Common.Controls;
using Common.DependencyServices;
using Common.Utilities;
using Common.ViewModels;

using MiraTro.Shared;

using Field.Service;
using Field.Services;
using Field.Utilities;

using Newtonsoft.Json.Linq;

namespace Field.ModuleFreeBIM.ViewModels
{
    public class SignupViewModel : ViewModelBase
    {
        private readonly string LangCode;
        public ICommand SignUpCommand { get; private set; }
        public ICommand CloseCommand { get; private set; }

        public string FirstNamePlaceholder => L.T("First name");

        public string LastNamePlaceholder => L.T("Last name");

        public string CompanyNamePlaceholder => L.T("Company");

        public string CompanyTypePlaceholder => L.T("Company Type");

        public string EmailPlaceholder => L.T("Email");

        public string PasswordPlaceholder => L.T("Password");

        public string ConfirmPasswordPlaceholder => L.T("Confirm password");

        public string AcceptConditionPlaceHolder => L.T("Yes, I have read and accept the");

        public string TermsAndConditionsPlaceHolder => $" {L.T("Terms and Conditions")} ";

        public string PrivacyPolicyPlaceHolder => $" {L.T("Privacy policy")}";
        /// <summary>
        /// SignUp also sends the translated text of this string with the form, alongside the
        /// MarketingConsent flag.
        /// </summary>
        public string MarketingConsentPlaceHolder => L.T("I would like emails from Calbedex about the latest developments, industry best practices, upcoming events and invitations to webinars. (You may unsubscribe at any time).");

        public string SignUpLabel => L.T("Sign up");

        /// <summary>
        /// This label is computed from SignUpSucceeded, and that property's setter raises the
        /// change notice for this name.
        /// </summary>
        public string CloseLabel => SignUpSucceeded ? L.T("Back to login") : L.T("Cancel");

        public string DoneLabel => L.T("Thank you for signing up");

        public string DoneDetailLabel => L.T("A confirmation email has been sent to you. Please confirm in order to log in.");

        public string LanguageTitle => L.T("Language");

        /// <summary>
        /// Item1 is the title, which may be null, and Item2 is the message, as built in
        /// InvokeSignUpFailed.
        /// </summary>
        public event EventHandler<Tuple<string, string>> SignUpFailed;
        public event EventHandler CloseClicked;

        /// <summary>
        /// These text properties have plain setters, so typing into them doesn't recompute
        /// SignUpEnabled by itself. The recompute happens through the setters below that call
        /// UpdateSignUpEnabled, or through a direct call to it.
        /// </summary>
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string CompanyName { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string ConfirmPassword { get; set; }

        private bool _AcceptedTerms;
        /// <summary>
        /// Changing either acceptance box recomputes SignUpEnabled. The acceptance itself is not
        /// part of that test; it is checked later in IsDataValid.
        /// </summary>
        public bool AcceptedTerms
        {
            get => _AcceptedTerms;
            set
            {
                _AcceptedTerms = value;
                OnPropertyChanged();
                UpdateSignUpEnabled();
            }
        }

        private bool _AcceptedPrivacy;
        public bool AcceptedPrivacy
        {
            get => _AcceptedPrivacy;
            set
            {
                _AcceptedPrivacy = value;
                OnPropertyChanged();
                UpdateSignUpEnabled();
            }
        }
        private bool _MarketingConsent;
        public bool MarketingConsent
        {
            get => _MarketingConsent;
            set
            {
                _MarketingConsent = value;
                OnPropertyChanged();
            }
        }

        private bool _ShowLogo;
        public bool ShowLogo
        {
            get => _ShowLogo;
            set
            {
                _ShowLogo = value;
                OnPropertyChanged();
            }
        }

        private bool _SignUpEnabled;
        public bool SignUpEnabled
        {
            get => _SignUpEnabled;
            set
            {
                _SignUpEnabled = value;
                OnPropertyChanged();
            }
        }
        private bool _SignUpSucceeded;
        public bool SignUpSucceeded
        {
            get => _SignUpSucceeded;
            set
            {
                _SignUpSucceeded = value;
                OnPropertyChanged();
                // CloseLabel is derived from this flag, so its binding has to be told to refresh
                // as well.
                OnPropertyChanged("CloseLabel");
            }
        }

        /// <summary>
        /// Starts as true together with the gray eye color, and UpdateShowPassword keeps the two in
        /// step.
        /// </summary>
        private bool _ShowPassword = true;
        public bool ShowPassword
        {
            get => _ShowPassword; set
            {
                _ShowPassword = value;
                OnPropertyChanged();
            }
        }

        private Color _PasswordEyeColor = CalbedexColors.Gray;
        public Color PasswordEyeColor
        {
            get => _PasswordEyeColor;
            set
            {
                _PasswordEyeColor = value;
                OnPropertyChanged();
            }
        }
        private string _CompanyType;
        public string CompanyType
        {
            get => _CompanyType;
            set
            {
                _CompanyType = value;
                OnPropertyChanged();
                UpdateSignUpEnabled();
            }
        }

        private Translation _SelectedLanguage;
        public Translation SelectedLanguage
        {
            get => _SelectedLanguage;
            set
            {
                _SelectedLanguage = value;
                OnPropertyChanged();
                UpdateSignUpEnabled();
            }
        }

        /// <summary>
        /// Holds an empty string when no language is selected, which makes UpdateSignUpEnabled give
        /// false.
        /// </summary>
        public string LanguageID => SelectedLanguage?.LanguageID ?? "";
        public ICommand PasswordEyeCommand { get; private set; }

        public SignupViewModel()
        {
            LangCode = DependencyService.Get<IAppUtils>().GetDeviceLanguage();
            SignUpCommand = new ClickCommand(SignUp);
            CloseCommand = new ClickCommand(() =>
            {
                CloseClicked?.Invoke(this, EventArgs.Empty);
            });
            PasswordEyeCommand = new ClickCommand(UpdateShowPassword);
        }

        /// <summary>
        /// Nothing can await this method because it runs directly from a command. For that reason
        /// exceptions from the request, from the JSON parsing and from the status handling are all
        /// caught below.
        /// </summary>
        private async void SignUp()
        {
            // IsDataValid has already raised SignUpFailed for any problem, so this line only
            // stops.
            if (!IsDataValid()) return;
            Analytics.TrackEvent("FreeBIM", "SignUp", "SignupPage");
            var signUpForm = new SignUpForm
            {
                Commit = true,
                FirstName = FirstName,
                LastName = LastName,
                CompanyName = CompanyName,
                Email = Email,
                Password = Password,
                CompanyType = CompanyType,
                LanguageID = LanguageID,
                MarketingConsentPlaceHolder = MarketingConsentPlaceHolder,
                MarketingConsent = MarketingConsent
            };

            try
            {
                // The button is disabled while the request runs, so a second tap cannot post the
                // form twice. Only the failure paths turn it back on, so after a success it stays
                // off.
                IsBusy = true;
                SignUpEnabled = false;
                var statusResponse = string.Empty;
                JObject jObject;
                using (var httpClient = new HttpClient())
                {
                    var content = new StringContent(JObject.FromObject(signUpForm).ToString(), Encoding.UTF8, "application/json");
                    var response = await httpClient.PostAsync(new Uri(WS.SignupEndpoint), content);
                    var responseString = await response.Content.ReadAsStringAsync();
                    jObject = JObject.Parse(responseString);
                    // The outcome comes from the statusCode field in the JSON body, not from the
                    // HTTP status. A missing field gives null and falls to the default case. A
                    // body that isn't JSON throws in Parse and ends up in the catch.
                    statusResponse = jObject["statusCode"]?.Value<string>();
                }

                switch (statusResponse)
                {
                    case "200":
                    case "201":
                        SignUpServiceSucceeded();
                        break;
                    // Only the first property of message.error is used. For example,
                    // {"message":{"error":{"email":"is taken"}}} gives the title "Email" and the
                    // message "Is taken". With no error entries, both title and message stay empty
                    // strings.
                    case "403":
                        var field = "";
                        var result = "";

                        var message = jObject["message"];

                        var errors = message?["error"]?.Children<JProperty>().ToList();
                        if (errors == null)
                        {
                            errors = new List<JProperty>();
                        }

                        foreach (var error in errors)
                        {
                            field = Capitalize(error.Name);
                            result = Capitalize(error.Value.Value<string>());
                            break;
                        }

                        SignupServiceFailed(result, field);
                        break;
                    default:
                        // Any other status, including a null one, gets the generic message.
                        SignupServiceFailed(L.T("Something went wrong. Try again later."));
                        break;
                }
            }
            catch (Exception)
            {
                SignupServiceFailed(L.T("Something went wrong. Try again later."));
                return;
            }
        }

        /// <summary>
        /// The checks run in the order below and only the first failure is reported. The method
        /// returns true only when none of them fired.
        /// </summary>
        private bool IsDataValid()
        {
            string alertMessage = null;

            // Each entry is true when the password has at least one character of that category.
            // The special-character test runs on the trimmed password, so spaces inside it count
            // but spaces at either end don't.
            var passwordCriteria = new[]
            {
                Password?.Any(char.IsUpper) == true,
                Password?.Any(char.IsLower) == true,
                Password?.Any(char.IsDigit) == true,
                Password?.Trim().IndexOfAny(" |!@#$%^&*?_~-£().,'+-/:;<=>@[\\]{}".ToCharArray()) >= 0
            };

            // SignUpEnabled serves as the all-fields-filled check, because UpdateSignUpEnabled
            // sets it from non-blank tests on the same fields.
            if (!SignUpEnabled)
            {
                alertMessage = L.T("Please fill all fields");
            }
            else if (!DependencyServiceFactory.AppUtils.IsInternetAvailable())
            {
                alertMessage = L.T("No internet connection available.");
            }
            else if (!CalbedexUtil.IsValidEmailAddress(Email))
            {
                alertMessage = L.T("Please enter a valid email address.");
            }
            else if (Password?.Trim().Length < 8 || passwordCriteria.Count(c => c) < 2)
            {
                alertMessage = L.T("Password has to be at least 8 characters and must contain at least 2 categories of:\n- upper case letters\n- lower case letters\n- numbers\n- special characters");
            }
            else if (ConfirmPassword != Password)
            {
                alertMessage = L.T("info password no match");
            }
            else if (!AcceptedTerms && !AcceptedPrivacy)
            {
                alertMessage = L.T("Please accept terms and conditions as well as privacy policy");
            }
            else if (!AcceptedTerms)
            {
                alertMessage = L.T("Please accept terms and conditions");
            }
            else if (!AcceptedPrivacy)
            {
                alertMessage = L.T("Please accept privacy policy");
            }

            var isValid = alertMessage == null;
            if (alertMessage != null)
            {
                // Validation messages are raised with a null title.
                InvokeSignUpFailed(alertMessage);
            }
            return isValid;
        }

        private void SignUpServiceSucceeded()
        {
            // SignUpEnabled stays false here, so the form cannot be sent again after a successful
            // sign-up.
            SignUpSucceeded = true;
            IsBusy = false;
        }
        private void SignupServiceFailed(string msg, string title = null)
        {
            InvokeSignUpFailed(msg, title);
            IsBusy = false;
            // This turns the button back on after SignUp disabled it for the request.
            SignUpEnabled = true;
        }
        private void InvokeSignUpFailed(string message, string title = null)
        {
            SignUpFailed?.Invoke(this, new Tuple<string, string>(title, message));
        }
        /// <summary>
        /// Gives true only when every text field, the company type and the language ID are
        /// non-blank. Acceptance of the terms and the privacy policy is not part of this test.
        /// </summary>
        public void UpdateSignUpEnabled()
        {
            SignUpEnabled = !string.IsNullOrWhiteSpace(FirstName)
                            && !string.IsNullOrWhiteSpace(LastName)
                            && !string.IsNullOrWhiteSpace(CompanyName)
                            && !string.IsNullOrWhiteSpace(CompanyType)
                            && !string.IsNullOrWhiteSpace(Email)
                            && !string.IsNullOrWhiteSpace(Password)
                            && !string.IsNullOrWhiteSpace(ConfirmPassword)
                            && !string.IsNullOrWhiteSpace(LanguageID);
        }

        public void UpdateShowPassword()
        {
            ShowPassword = !ShowPassword;
            // Gray goes with ShowPassword set to true, and the accent green goes with false.
            PasswordEyeColor = ShowPassword ? CalbedexColors.Gray : CalbedexColors.CalbedexGreen;
        }

        /// <summary>
        /// Returns the text with its first character in upper case.
        /// </summary>
        private string Capitalize(string text)
        {
            try
            {
                // For null or empty text, the indexing throws and the catch returns the text
                // unchanged.
                var first = char.ToUpper(text[0]);
                return first + text.Substring(1);
            }
            catch
            {
                return text;
            }
        }
    }
}
