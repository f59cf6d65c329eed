/*
 * Lists the cameras stored in the RegisteredCameraData singleton, keeps a flag for the empty case,
 * deletes cameras and attempts to join a camera's Wi-Fi network. The list is loaded in the
 * constructor and reloaded after each deletion, so the bound list and the empty flag always follow
 * the store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Field.Models;
using Field.Caching;
using Common.ViewModels;
using Common.Utilities;
using Common.DependencyServices;
using Xamarin.Forms;
using Common.Views.Popups;
using Common.Toast;

namespace Field.ViewModels.Popups
{
    public class SelectRegisteredCameraViewModel: ViewModelBase
    {
        private List<RegisteredCamera> _registeredCameraItems;
        public List<RegisteredCamera> RegisteredCameraItems
        {
            get { return _registeredCameraItems; }
            set 
            { 
                _registeredCameraItems = value;
                OnPropertyChanged(nameof(RegisteredCameraItems));
            }
        }

        private bool _noRegisteredCamera;
        public bool NoRegisteredCamera
        {
            get { return _noRegisteredCamera; }
            set
            {
                _noRegisteredCamera = value;
                OnPropertyChanged(nameof(NoRegisteredCamera));
            }
        }

        public SelectRegisteredCameraViewModel()
        {
            UpdateCameraItems();
        }

        /// <summary>
        /// Removes the camera from the store, then reloads so both the list and NoRegisteredCamera
        /// reflect the removal.
        /// </summary>
        public async Task DeleteCamera(RegisteredCamera camera)
        {
            RegisteredCameraData.Instance.DeleteItem(camera);
            UpdateCameraItems();
        }

        /// <summary>
        /// The empty flag is computed from the list just assigned, so it must come after the
        /// reload.
        /// </summary>
        public void UpdateCameraItems()
        {
            RegisteredCameraItems = RegisteredCameraData.Instance.GetRegisteredCameras();
            NoRegisteredCamera = !RegisteredCameraItems.Any();
        }

        /// <summary>
        /// Returns true when ConnectToWifi completes and false when it throws anything. The loading
        /// popup is shown and hidden only on iOS, and it is hidden on both the success and failure
        /// paths.
        /// </summary>
        public async Task<bool> CanConnectToCamera(RegisteredCamera registeredCamera)
        {
            try
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    await LoadingPopup.Show(L.T("Trying to connect..."));
                }
                await DependencyService.Get<IWiFiManager>().ConnectToWifi(registeredCamera.Ssid, registeredCamera.Password);
                if (Device.RuntimePlatform == Device.iOS)
                {
                    LoadingPopup.Hide();
                }
                return true;
            }
            catch
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    LoadingPopup.Hide();
                }
                return false;
            }
        }
    }
}
