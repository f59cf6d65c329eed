/*
 * Shows the user's registered 360 cameras in a popup and reports the outcome through a task that
 * `Show` awaits. In connect mode, tapping a camera checks whether a connection is possible; on
 * success every popup is closed and the camera is returned, and on failure an onboarding popup
 * opens on top. In the other mode, tapping a camera offers to delete it. The "Add new camera"
 * button opens a register popup whose events are wired up when it opens and removed when it
 * closes. All outcomes complete the shared `tcs` through `TrySetResult`, so only the first outcome
 * counts.
 */
using System.Threading.Tasks;
using Common.Controls;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using Field.Models;
using Field.ViewModels.Popups;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Field.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectRegisteredCameraPopup : ExtendedPopupPage
    {
        private readonly SelectRegisteredCameraViewModel _viewModel;
        /// <summary>
        /// Picks the mode: true means tapping a camera tries to connect, false means it opens the
        /// settings sheet.
        /// </summary>
        private bool _canConnect;
        /// <summary>
        /// Created only in `Show`; it completes once with whichever outcome comes first, because
        /// later `TrySetResult` calls are ignored.
        /// </summary>
        private TaskCompletionSource<(bool, Camera360?)> tcs;
        private readonly ItemClickManager _itemClickManager = new ItemClickManager();

        public SelectRegisteredCameraPopup(bool canConnect)
        {
            _viewModel = new SelectRegisteredCameraViewModel();
            this.SetViewModel(_viewModel);
            InitializeComponent();
            _canConnect = canConnect;
            PopupTitle.Text = canConnect ? L.T("Select camera") : L.T("Registered cameras");
            SetupUI();
        }

        /// <summary>
        /// The first value is true only when a registered camera passed the connection check. It is
        /// false with a manually chosen camera from the action sheet, or false with null after a
        /// background tap or missing permission.
        /// </summary>
        public static async Task<(bool cancelled,Camera360?)> Show(bool canConnect = true)
        {
            var popup = new SelectRegisteredCameraPopup(canConnect);
            popup.tcs = new TaskCompletionSource<(bool, Camera360?)>();
            await PopupNavigation.Instance.PushAsyncFixed(popup);
            return await popup.tcs.Task;
        }

        private void SetupUI()
        {
            var addNewCameraButton = new FrameButton
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                ButtonCommand = new ClickCommand(RegisterNewCameraClicked),
                Title = L.T("Add new camera"),
                TitleFontSize = 14,
                BackgroundColor = Color.Transparent,
                TintColor = CalbedexColors.White,
                DoOpacityHighlighting = true,
                TitleColor = CalbedexColors.CalbedexGreen,
                Padding = new Thickness(0, 5)
            };

            ToolBarStack.Children.Add(addNewCameraButton);
        }

        private async void RegisterNewCameraClicked()
        {
            var popup = new RegisterCameraPopup(_canConnect, null);
            // These handlers are detached in `Popup_Popped`, so each register popup drops its
            // links to this page once it closes.
            popup.CameraAdded += OnCameraAdded;
            popup.ConnectManually += OnConnectManually;
            popup.MissingManualConnectPermission += OnMissingManualConnectPermission;
            popup.Popped += Popup_Popped;
            await PopupNavigation.Instance.PushAsyncFixed(popup);
        }

        private async void OnMissingManualConnectPermission(object sender, System.EventArgs e)
        {
            // `PopAllAsyncFixed` closes this popup along with the register popup before the
            // caller's task resumes.
            await PopupNavigation.Instance.PopAllAsyncFixed();
            tcs.TrySetResult((false, null));
        }

        private async void OnConnectManually(object sender, System.EventArgs e)
        {
            // The register popup is closed first so that the action sheet appears above this popup
            // rather than behind it.
            await PopupNavigation.Instance.PopAsyncFixed();
            var manuallySelectedCamera = await SupportedCamera360.DisplayVideoCameraActionSheet();
            await PopupNavigation.Instance.PopAllAsyncFixed();
            tcs.TrySetResult((false, manuallySelectedCamera));
        }

        private void Popup_Popped(object sender, System.EventArgs e)
        {
            var popup = (RegisterCameraPopup)sender;
            popup.CameraAdded -= OnCameraAdded;
            popup.ConnectManually -= OnConnectManually;
            popup.MissingManualConnectPermission -= OnMissingManualConnectPermission;
            popup.Popped -= Popup_Popped;
        }

        private void OnCameraAdded(object sender, System.EventArgs e)
        {
            // Refreshes the list so a newly registered camera appears while this popup stays open.
            _viewModel.UpdateCameraItems();
        }

        private async void CameraItem_OnItemSelected(object sender, System.EventArgs e)
        {
            // Taps that `CanClick` rejects are dropped, which keeps rapid taps from running the
            // connection check twice.
            if (!_itemClickManager.CanClick()) return;

            if (_canConnect)
            {
                var item = (RegisteredCamera)((BindableObject)sender).BindingContext;
                if (await _viewModel.CanConnectToCamera(item))
                {
                    await PopupNavigation.Instance.PopAllAsyncFixed();
                    tcs.TrySetResult((true, item.CameraModel));
                }
                else
                {
                    // This popup stays open and `tcs` stays pending, so the user can pick another
                    // camera after closing the onboarding popup.
                    ShowFailedCameraConnection(item.CameraModel);
                }
            }
            else
            {
                EditCameraItem_OnItemSelected(sender, e);
            }
        }

        protected override bool OnBackgroundClicked()
        {
            // A tap outside the popup resolves the task as (false, null); the base class then
            // decides whether the popup closes.
            tcs.TrySetResult((false, null));
            return base.OnBackgroundClicked();
        }

        private async void EditCameraItem_OnItemSelected(object sender, System.EventArgs e)
        {
            var item = (RegisteredCamera)((BindableObject)sender).BindingContext;

            string deleteCamera = L.T("Delete camera");
            var selection = await DisplayActionSheet(L.T("Camera settings"), L.T("Cancel"), deleteCamera);
            // The result is compared with the same localized string that was passed in, so the
            // match works in any language; choosing Cancel or dismissing the sheet does nothing.
            if (selection == deleteCamera)
            {
                await _viewModel.DeleteCamera(item);
            }
        }

        private async void ShowFailedCameraConnection(Camera360 camera)
        {
            var connectionFailedOnboarding = new SitewalkCameraOnboardingPopUp(camera, false, true, true);
            connectionFailedOnboarding.StartRecordingClicked += OnOnboardingStartRecordingClicked;
            connectionFailedOnboarding.Popped += OnOnboardingPopped;

            // This local function captures this particular onboarding popup, which lets it
            // unsubscribe both handlers when that popup closes.
            void OnOnboardingPopped(object sender, System.EventArgs args)
            {
                connectionFailedOnboarding.StartRecordingClicked -= OnOnboardingStartRecordingClicked;
                connectionFailedOnboarding.Popped -= OnOnboardingPopped;
            }

            await PopupNavigation.Instance.PushAsyncFixed(connectionFailedOnboarding);
        }

        private static async void OnOnboardingStartRecordingClicked(object sender, System.EventArgs e)
        {
            // Hides only this popup, as Onboarding should always open on top of this popup.
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
