/*
 * Runs a popup where the user enters a 360 camera's serial number and password to register it, or
 * edits an existing registration when a camera is passed in. The constructor attaches the view
 * model, sets up the keyboards and info command, builds the instruction block, and pre-fills the
 * fields for edits. Pressing register first checks or requests local network and location
 * permission, then rejects duplicate serial numbers, then asks the view model to register. Success
 * raises CameraAdded and closes the popup. Failure opens an onboarding popup for the camera, and
 * missing permissions lead to a settings alert that may offer manual connection.
 */
using System;
using Field.Models;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Common.Controls;
using Common.DependencyServices;
using Common.Extensions;
using Common.Utilities;
using Common.Views.Popups;
using Essentials = Xamarin.Essentials;
using Field.Utilities;
using Field.ViewModels.Popups;
using Common.Models;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace Field.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterCameraPopup
    {
        /// <summary>
        /// Raised after a successful registration and its alert, before this popup is popped.
        /// </summary>
        public event EventHandler CameraAdded;
        /// <summary>
        /// Raised from the manual-connect button of the missing-permission alert when _canConnect
        /// is true; MissingManualConnectPermission is raised from the same button when it is false.
        /// </summary>
        public event EventHandler ConnectManually;
        public event EventHandler MissingManualConnectPermission;

        /// <summary>
        /// Created per popup from the optional camera; it holds the entered values, validates the
        /// serial number, checks for duplicates and performs the registration.
        /// </summary>
        readonly RegisterCameraViewModel _viewModel;
        /// <summary>
        /// Set once in the constructor and read only when the manual-connect button is tapped.
        /// </summary>
        bool _canConnect;
        public RegisterCameraPopup(bool canConnect, RegisteredCamera camera = null)
        {
            // The view model is created and attached before InitializeComponent, and the named
            // controls are only touched after it, because InitializeComponent assigns them.
            _viewModel = new RegisterCameraViewModel(camera);
            this.SetViewModel(_viewModel);
            InitializeComponent();
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            // The serial number keyboard capitalizes every character, while the password keyboard
            // gets no capitalization or suggestion flags, so the typed password is not altered.
            SerialNumberEntry.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter);
            PasswordEntry.Keyboard = Keyboard.Create(KeyboardFlags.None);
            // Assigned here because the view model is constructed without it; OnInfoPressed shows
            // the guide choices.
            _viewModel.InfoButtonCommand = new ClickCommand(OnInfoPressed);
            _canConnect = canConnect;
            SetupUI();

            // A null camera means a new registration, so the fields stay empty and the button
            // keeps its title from the markup.
            if (camera != null)
            {
                SetEditVariables(camera);
            }
        }

        void SetupUI()
        {
            // The button stays disabled until SerialNumber_OnTextChanged sees a valid serial
            // number.
            RegistrationButton.IsEnabled = false;
    
            // The cast only selects the Assembly overload of FromResource.
            var info = new Image()
            {
                Source = ImageSource.FromResource("Field.Resources.ThetaX_SerialNumber_Cropped.png", (System.Reflection.Assembly)null),
                VerticalOptions = LayoutOptions.Center
            };

            DescriptionGrid.Children.Add(info);

            // MaxLines of 10 with word wrap leaves room for the three steps and their blank
            // separator lines to wrap on narrow screens.
            var instructionsLabel = new ExtendedLabel()
            {
                Text = GetInstructionText(),
                MaxLines = 10,
                LineBreakMode = LineBreakMode.WordWrap,
                VerticalOptions = LayoutOptions.Center,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };

            DescriptionGrid.Children.Add(instructionsLabel);
        }

        string GetInstructionText()
        {
            var sb = new StringBuilder();
            // Two line breaks put a blank line between steps; none is added after the last step.
            var newLine = "\n\n";

            sb.Append(L.T("1. Enter serial number and password"));
            sb.Append(newLine);

            sb.Append(L.T("2. Turn on the camera wireless functionality and tab register"));
            sb.Append(newLine);

            sb.Append(L.T("3. After successful registration, the camera connection can be established directly from the app"));

            return sb.ToString();
        }

        void SetEditVariables(RegisteredCamera camera)
        {
            // Setting Text raises TextChanged, so a valid stored serial number enables the button;
            // a checkbox turning true raises its changed handler, which hides the password entry.
            SerialNumberEntry.Text = camera.SerialNumber;
            PasswordEntry.Text = camera.Password;
            UseDefaultPassword.IsChecked = camera.HasUsedDefaultPassword;
            RegistrationButton.Title = L.T("Save");
        }

        async void RegisterCamera360_Clicked(object sender, EventArgs e)
        {
            // Order matters: permissions first, then the duplicate check, then registration, and
            // each failed step returns before anything is registered.
            var (hasLocalNetworkPermission, hasLocationPermission) = await HandlePermission();

            if (!hasLocalNetworkPermission || !hasLocationPermission)
            {
                ShowMissingPermissionAlert((hasLocalNetworkPermission, hasLocationPermission));
                return;
                
            }

            if (_viewModel.DeviceAlreadyExists())
            {
                await DisplayAlert(L.T("Camera already exists"), string.Format(L.T("The camera with serial number {0} is already registered."), _viewModel.SerialNo), L.T("OK"));
                return;
            }

            // The loading popup is shown and hidden only on iOS, so the two checks must stay
            // paired.
            if (Device.RuntimePlatform == Device.iOS)
            {
                await LoadingPopup.Show(L.T("Trying to connect..."));
            }

            var result = await _viewModel.RegisterDevice();

            if (Device.RuntimePlatform == Device.iOS)
            {
                LoadingPopup.Hide();
            }

            if (result)
            {
                // The message is empty unless 5G connectivity was selected.
                await DisplayAlert(L.T("Registration successful"), _viewModel.Use5GConnectivity ? L.T("Restart the camera to enable 5G connectivity.") : "", L.T("OK"));
                CameraAdded?.Invoke(this, EventArgs.Empty);
                await PopupNavigation.Instance.PopAsyncFixed(true);
            }
            else
            {
                // On failure the camera is looked up by the entered serial number and handed to
                // the onboarding popup.
                var camera = _viewModel.GetCamera360FromSerialNumber();

                ShowFailedCameraConnection(camera);
            }
        }

        /// <summary>
        /// Static so the same handler instance can be attached and detached from the onboarding
        /// popup; it pops whichever popup is topmost.
        /// </summary>
        internal static async void OnStartRecordingClicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true);
        }

        /// <summary>
        /// Checking hides the password entry and tells the view model to use the default password
        /// instead.
        /// </summary>
        void OnUseDefaultPasswordCheckboxChanged(object sender, CheckedChangedEventArgs e)
        {
            var isChecked = e.Value;
            
            PasswordEntry.IsVisible = !isChecked;
            _viewModel.UseDefaultPassword = isChecked;
        }

        /// <summary>
        /// Runs on every keystroke, so the button is enabled only while the current text passes the
        /// view model's check.
        /// </summary>
        void SerialNumber_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var serialNumber = e.NewTextValue;
            RegistrationButton.IsEnabled = _viewModel.IsSerialNumberValid(serialNumber);
        }

        void OnUse5GConnectivityCheckboxChanged(object sender, CheckedChangedEventArgs e)
        {
            var isChecked = e.Value;
            _viewModel.Use5GConnectivity = isChecked;
        }

        async void OnInfoPressed()
        {
            ActionSheetItem userGuideThetaZ1 = new ActionSheetItem(L.T("Theta Z1 user guide"));
            ActionSheetItem userGuideThetaX = new ActionSheetItem(L.T("Theta X user guide"));
            // Selection is compared by reference against the two items; any other result, such as
            // dismissing the sheet, opens nothing.
            var selection = await ActionSheet.Show(new List<ActionSheetItem>() { userGuideThetaZ1, userGuideThetaX }, L.T("It is prohibited by law to use 5 GHz when outdoors."), null, null);
            if (selection == userGuideThetaZ1)
            {
                await Essentials.Launcher.OpenAsync("https://support.theta360.com/uk/manual/z1/content/settings/settings_02.html");
            }
            else if (selection == userGuideThetaX)
            {
                await Essentials.Launcher.OpenAsync("https://support.theta360.com/en/manual/x/content/settings/settings_01.html");
            }
        }
        
        /// <summary>
        /// A static flag on CaptureUtilities makes only the first call prompt through
        /// RequestPermissions; later calls just check current access. The flag is set before
        /// awaiting, so a second tap during the prompts takes the check path. The second tuple
        /// element is true when location access is held.
        /// </summary>
        async Task<(bool HasLocalNetworkPermission, bool HasLocationPermission)> HandlePermission()
        {
            bool hasLocalNetworkPermission;
            bool missingLocationPermission;

            if(!CaptureUtilities.HasRequestedPermissionFromSitewalk)
            {
                CaptureUtilities.HasRequestedPermissionFromSitewalk = true;
                var permissions = await RequestPermissions();
                hasLocalNetworkPermission = permissions.HasLocalNetworkPermission;
                missingLocationPermission = permissions.HasLocationPermission;
            }
            else
            {
                hasLocalNetworkPermission = await _viewModel.HasLocalNetworkPermissions();
                missingLocationPermission = await PermissionUtil.HasLocationAccess(true);
            }

            


            return (hasLocalNetworkPermission, missingLocationPermission);
        }

        /// <summary>
        /// Checks both permissions; if either is missing, shows one explanatory alert and then
        /// requests each missing permission in turn, local network first. With nothing missing it
        /// returns (true, true) without any alert.
        /// </summary>
        async Task<(bool HasLocalNetworkPermission, bool HasLocationPermission)> RequestPermissions()
        {
            var missingLocalNetworkPermission = !await _viewModel.HasLocalNetworkPermissions();
            var missingLocationPermission = !await PermissionUtil.HasLocationAccess();

            var sb = new StringBuilder();
            var newLine = "\n\n";
            
            if (missingLocalNetworkPermission)
            {
                sb.Append(L.T("Local network permission is required to connect to a 360 camera."));
            }
            
            // The separator is added only when both sentences are present; if only location is
            // missing, the body is that single sentence.
            if (missingLocalNetworkPermission && missingLocationPermission)
            {
                sb.Append(newLine);
            }
            
            if (missingLocationPermission)
            {
                sb.Append(L.T("Location permission is needed to automatically connect to a 360 camera."));
            }

            // The title stays empty only when nothing is missing, and then no alert is shown.
            var alertTitle = string.Empty;
            if (missingLocalNetworkPermission && missingLocationPermission)
            {
                alertTitle = L.T("Allow Calbedex to access local network and location");
            }
            else if (missingLocalNetworkPermission)
            {
                alertTitle = L.T("Allow Calbedex to access local network");
            }
            else if (missingLocationPermission)
            {
                alertTitle = L.T("Allow Calbedex to access location");
            }


            if (missingLocalNetworkPermission || missingLocationPermission)
            {
                await DisplayAlert(alertTitle, sb.ToString(), L.T("Continue"));

                // Starts as true so a permission that was not missing counts as granted.
                var localNetworkPermissionGranted = true;
                if (missingLocalNetworkPermission)
                {

                    var localNetworkPermissionStatus = await PermissionUtil.RequestPermission(Permission.LocalNetwork);
                    if (!localNetworkPermissionStatus)
                    {
                        localNetworkPermissionGranted = false;
                    }
                }

                var locationPermissionGranted = true;
                if (missingLocationPermission)
                {
                    var permissionStatus = await PermissionUtil.RequestPermission(Permission.Location);
                    if (!permissionStatus)
                    {
                        locationPermissionGranted = false;
                    }
                }

                return (localNetworkPermissionGranted, locationPermissionGranted);
            }

            return (true, true);
        }

        /// <summary>
        /// The caller passes at least one false flag, so the final else branch covers only missing
        /// local network access. The settings button opens app permission settings by default.
        /// </summary>
        void ShowMissingPermissionAlert((bool HasLocalNetworkPermission, bool HasLocationPermission) permission)
        {
            string title;
            var body = new StringBuilder();

            var openSettingsButton = new AlertButton(L.T("Change access"), AlertButton.Type.Dangerous, PermissionUtil.OpenPermissionSettings); 
            if (!permission.HasLocalNetworkPermission && !permission.HasLocationPermission)
            {
                // When location is denied and the device location service is off, the button opens
                // location settings instead, since granting the app permission alone would not be
                // enough.
                if(!DependencyService.Get<ICheckPermissionService>().CheckIfServiceEnabled(Common.DependencyServices.Service.Location))
                {
                    openSettingsButton = new AlertButton(L.T("Change access"), AlertButton.Type.Dangerous, PermissionUtil.OpenLocationSettings);
                }
                title = L.T("Calbedex needs local network and location access");
                body.Append(L.T("In order to register a camera, permission to local network and location is needed."));
            }
            else if (!permission.HasLocationPermission)
            {
                if (!DependencyService.Get<ICheckPermissionService>().CheckIfServiceEnabled(Common.DependencyServices.Service.Location))
                {
                    openSettingsButton = new AlertButton(L.T("Change access"), AlertButton.Type.Dangerous, PermissionUtil.OpenLocationSettings);
                }
                title = L.T("Calbedex needs location access");
                body.Append(L.T("In order to register a camera, permission to location is needed."));
            }
            else
            {
                title = L.T("Calbedex needs local network access");
                body.Append(L.T("In order to register and connect a camera, permission to local network is needed."));

            }

            // Buttons are added in display order: manual connect when present, then settings, then
            // cancel.
            var alertButtons = new List<AlertButton>();
            
            // Manual connection is offered only when local network access is granted. Users
            // without connect rights get the missing-permission event instead. Otherwise the
            // alert offers just settings and cancel.
            if (permission.HasLocalNetworkPermission)
            {
                #pragma warning disable CS0612 // Type or member is obsolete
                var connectManuallyButtonShowType = Device.RuntimePlatform == Device.iOS ? AlertButton.Type.Preferred : AlertButton.Type.Default;
                #pragma warning restore CS0612 // Type or member is obsolete

                var connectManuallyButton = new AlertButton(L.T("Connect manually"), connectManuallyButtonShowType,
                () => {
                    
                    // _canConnect is read at tap time, choosing which event the owner receives.
                    if (_canConnect)
                        ConnectManually?.Invoke(this, EventArgs.Empty);
                    else
                        MissingManualConnectPermission?.Invoke(this, EventArgs.Empty);
                });

                alertButtons.Add(connectManuallyButton);
                // The sentence is appended directly after the permission sentence, with no
                // separator.
                body.Append(L.T("It is still possible to manually connect the camera."));
            }

                
            alertButtons.Add(openSettingsButton);

            // Cancel does nothing beyond closing the alert.
            var cancelButton = new AlertButton(L.T("Cancel"), AlertButton.Type.Cancel, () => { });
            alertButtons.Add(cancelButton);
            DependencyServiceFactory.AppUtils.DisplayAlert(title, body.ToString(), alertButtons.ToArray());
        }

        async void ShowFailedCameraConnection(Camera360 camera)
        {
            // The onboarding popup is pushed above this one, so the registration form stays open
            // behind it.
            var connectionFailedOnboarding = new SitewalkCameraOnboardingPopUp(camera, false, true, true);
            connectionFailedOnboarding.StartRecordingClicked += OnStartRecordingClicked;
            // Declared as null first so the lambda can refer to itself when unsubscribing.
            EventHandler onPopped = null;
            onPopped = (sender, e) =>
            {
                // Both handlers are removed once the onboarding popup closes, so it holds no
                // subscriptions after it is gone.
                connectionFailedOnboarding.StartRecordingClicked -= OnStartRecordingClicked;
                connectionFailedOnboarding.Popped -= onPopped;
            };
            connectionFailedOnboarding.Popped += onPopped;
            
            await PopupNavigation.Instance.PushAsyncFixed(connectionFailedOnboarding, true);
        }
    }
}
