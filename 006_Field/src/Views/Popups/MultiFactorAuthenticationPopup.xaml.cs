/*
 * Shows a modal popup that asks for a one-time code sent by email, checks it with the server and
 * stores the upgraded access token. The constructor requests a code right away on a worker thread.
 * The returned begin result sets a fixed prefix in the entry, and the text-change handler keeps
 * the entry as that prefix plus at most 20 digits, saving the digits in OtpPostfix. Verify sends
 * those digits with the begin result's handle; on success the popup closes and raises Verified.
 * While any request runs, SetLoading locks the entry and makes both button handlers return early.
 */
using System;
using System.Collections.Generic;
using NordeBex.ClientLib;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Common.Caching;
using Common.Controls;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using Common.Views.Popups;
using NordeBex.ClientLib.UserService;
using Field.Utilities;

namespace Field.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultiFactorAuthenticationPopup : CalbedexPopup
    {
        /// <summary>
        /// The argument is the logOutOnCancel flag from the constructor, so the subscriber can tell
        /// whether the user chose to log out.
        /// </summary>
        public event EventHandler<bool> Cancelled;
        public event EventHandler Verified;

        /// <summary>
        /// For example, a CodeId of 42 gives "42-". This reads CurrentOtp, so it is only used while
        /// a begin result is set.
        /// </summary>
        private string OtpPrefix
        {
            get { return $"{CurrentOtp.EotpBegin.CodeId}-"; }
        }

        /// <summary>
        /// Holds the digits after the prefix. IsValid rewrites it on each check, and VerifyOtp
        /// sends it as the code.
        /// </summary>
        private string OtpPostfix;
        private bool IsLoading;
        private PopupButton AcceptButton;
        private readonly bool LogOutOnCancel;

        private AuthorizeBegin _CurrentOtp;

        private AuthorizeBegin CurrentOtp
        {
            get { return _CurrentOtp; }
            // The backing field is assigned before the entry text changes, so the TextChanged
            // handler already sees the new value. A new result resets the entry to the bare prefix
            // and a null result clears it; either way Verify ends up disabled.
            set
            {
                _CurrentOtp = value;
                TextEntry.Text = value != null ? OtpPrefix : null;
            }
        }

        public MultiFactorAuthenticationPopup(bool logOutOnCancel = false)
        {
            LogOutOnCancel = logOutOnCancel;

            // InitializeComponent has to run first because the following lines use elements
            // defined in the XAML.
            InitializeComponent();
            TitleText = L.T("2-step verification is required");
            DetailLabel.Text = string.Format(L.T("A code has been sent to {0}."), UserData.Email.ToLower()) + "\n" + L.T("Enter it below to verify your email and login.");
            CloseWhenBackgroundIsClicked = false;

            SetupButtons();

            TextEntry.HeightRequest = 50;
            ButtonImage.HeightRequest = ButtonImage.WidthRequest = 50;
            LoadingIndicator.HeightRequest = LoadingIndicator.WidthRequest = LoginEntry.ImageHeight;
            ButtonImage.Padding = LoginEntry.ImagePadding;
            LoadingIndicator.Margin = LoginEntry.ImagePadding;
            // The handler is attached before SendOtp starts the first request, so setting
            // CurrentOtp is validated like typed text.
            TextEntry.TextChanged += TextEntry_TextChanged;

            SendOtp();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back button, so the popup closes only through
            // its buttons.
            return true;
        }

        private void SetupButtons()
        {
            var buttons = new List<PopupButton>
            {
                new PopupButton
                {
                    Title = LogOutOnCancel ? L.T("Log out") : L.T("Cancel"),
                    IsDestructive = LogOutOnCancel,
                    ClickedCommand = new ClickCommand(Cancel_Clicked)
                },
                (AcceptButton = new PopupButton
                {
                    IsPrimary = true,
                    Title = L.T("Verify"),
                    ClickedCommand = new ClickCommand(Accept_Clicked),
                    IsEnabled = false
                })
            };

            Buttons = buttons;
        }

        private async void Cancel_Clicked()
        {
            if (IsLoading)
            {
                return;
            }

            // The popup is removed before Cancelled is raised, so subscribers act with it already
            // closed.
            await PopupNavigation.Instance.PopAsyncFixed(true);
            Cancelled?.Invoke(this, LogOutOnCancel);
        }

        private async void Accept_Clicked()
        {
            // Ignores taps while verification is running and commands fired while the button is
            // disabled.
            if (IsLoading || !AcceptButton.IsEnabled)
            {
                return;
            }

            var valid = await VerifyOtp();
            if (valid)
            {
                await PopupNavigation.Instance.PopAsyncFixed(true);
                Verified?.Invoke(this, EventArgs.Empty);
            }
        }

        private void ButtonImage_OnClicked(object sender, EventArgs e)
        {
            // Requests a new code; the new result replaces CurrentOtp and resets the entry to its
            // prefix.
            SendOtp();
        }

        private void TextEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry) sender;
            var newValue = e.NewTextValue;

            if (CurrentOtp == null || newValue == null)
            {
                AcceptButton.IsEnabled = false;
                return;
            }

            // Handles a full code pasted after the existing prefix: "42-" plus "42-123456" gives
            // "42-42-123456", and one prefix is removed to leave "42-123456". Setting Text raises
            // this handler again for the shorter value.
            if (newValue.StartsWith(OtpPrefix + OtpPrefix) && IsValid(newValue.Remove(0, OtpPrefix.Length)))
            {
                entry.Text = newValue.Remove(0, OtpPrefix.Length);
            }
            else if (!IsValid(newValue))
            {
                entry.Text = e.OldTextValue;
            }

            // Verify becomes enabled once at least one digit follows the prefix.
            AcceptButton.IsEnabled = OtpPostfix.Length > 0;
        }

        /// <summary>
        /// Besides returning the result, this stores the text after the prefix in OtpPostfix, so
        /// each call changes what VerifyOtp will send.
        /// </summary>
        private bool IsValid(string newValue)
        {
            if (!newValue.StartsWith(OtpPrefix))
            {
                return false;
            }

            OtpPostfix = newValue.Remove(0, OtpPrefix.Length);
            // Allows 0 to 20 digits, so the bare prefix counts as valid.
            var regex = new Regex("^[0-9]{0,20}$");
            return regex.IsMatch(OtpPostfix);
        }

        public void SetLoading(bool isLoading)
        {
            // IsLoading makes both button handlers return early; the spinner replaces the resend
            // image.
            IsLoading = isLoading;
            LoadingIndicator.IsVisible = isLoading;
            ButtonImage.IsVisible = !isLoading;
            TextEntry.IsEnabled = !isLoading;
        }

        private async void SendOtp()
        {
            try
            {
                SetLoading(true);

                // Runs the blocking call off the UI thread with the stored token. Its CodeId
                // builds the prefix and its Handle is used when verifying.
                var result = await Task.Run(() => { return Login.BeginAuthorize(UserData.Auth); });
                CurrentOtp = result;
            }
            catch (Exception e)
            {
                CrashReporting.ReportError(e);

                // Clearing the result leaves Verify disabled until a resend succeeds.
                CurrentOtp = null;

                // Connectivity errors get a generic title; other errors show their own message.
                var alertTitle = !e.IsInternetConnectivityError() ? e.Message : L.T("An error occurred");

                await DisplayAlert(alertTitle, null, L.T("OK"));
            }
            finally
            {
                SetLoading(false);
            }
        }

        /// <summary>
        /// Returns true only when the upgrade call and the token save completed without throwing.
        /// Any failure is shown as an alert and returns false.
        /// </summary>
        private async Task<bool> VerifyOtp()
        {
            var verified = false;

            try
            {
                SetLoading(true);

                var identity = new UserIdentity
                {
                    ValueType = UserIdentityTypeEnum.Bearer,
                    Value = UserData.Auth
                };

                var input = new UserAuthenticationInput
                {
                    CodeType = UserAuthenticationInputTypeEnum.EmailOnetimePassword,
                    Code = OtpPostfix
                };

                await Task.Run(() =>
                {
                    // Exchanges the current bearer token plus the typed digits, tied to the handle
                    // from the begin result, for a new access token.
                    var authInfo = Login.UserSessionUpgrade(identity, CurrentOtp.Handle, new[] {input});
                    UserData.Auth = authInfo.AccessToken;
                    UserData.SaveSettings();

                    // Each outbox refreshes its auth after the new token is saved, so queued items
                    // use the upgraded token.
                    RegistrationUtilities.GetAllOutboxes().ForEach(outbox => { outbox.UpdateAuth(); });
                });

                verified = true;
            }
            catch (Exception e)
            {
                CrashReporting.ReportError(e);

                var alertTitle = e.Message;

                // A LoginPasswordException is reported to the user as a rejected code.
                if (e is NordeBex.ClientLib.Login.LoginPasswordException)
                {
                    alertTitle = L.T("Wrong code");
                }
                else if (e.IsInternetConnectivityError())
                {
                    alertTitle = L.T("No connection");
                }

                await DisplayAlert(alertTitle, null, L.T("OK"));
            }
            finally
            {
                SetLoading(false);
            }

            return verified;
        }
    }
}
