/*
 * Shows a pop-up for a chosen 360 camera, driven by a view model built from the camera and its
 * connection flags. The start button raises StartRecordingClicked for the caller to act on, while
 * the close button follows the back-button path.
 */
using System;
using Common.Controls;
using Common.Controls.CarouselView;
using Common.Models;
using Common.Utilities;
using Field.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Switch = Xamarin.Forms.Switch;

namespace Field.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SitewalkCameraOnboardingPopUp : ExtendedPopupPage
    {
        public event EventHandler StartRecordingClicked;
        
        public SitewalkCameraOnboardingPopUp(Camera360 selectedCamera, bool cameraIsConnected = false, bool connectionFailed = false, bool primaryButtonEnabled = true)
        {
            // Assigned before InitializeComponent, so the XAML bindings find this view model as
            // the elements are created.
            BindingContext = new SitewalkCameraOnboardingViewModel(selectedCamera, cameraIsConnected, connectionFailed);
            InitializeComponent();
            
            CloseWhenBackButtonIsClicked = true;
            CloseWhenBackgroundIsClicked = true;
            // A false primaryButtonEnabled hides the start button entirely rather than disabling
            // it.
            StartRecordingButton.IsVisible = primaryButtonEnabled;
        }
        
        void StartRecordingButton_OnClicked(object sender, EventArgs e)
        {
            // Passes the button as sender. With no subscriber, the tap does nothing.
            StartRecordingClicked?.Invoke(sender, e);
        }

        private void CloseButton_OnClicked(object sender, EventArgs e)
        {
            // Reuses the back-button handling, so close and back behave alike.
            OnBackButtonPressed();
        }
    }
}
