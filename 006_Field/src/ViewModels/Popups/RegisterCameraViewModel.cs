/*
 * Backs the add or edit popup for a 360 camera that is reached over its own Wi-Fi network. The
 * serial number is checked against a pattern, the supported prefixes and the cameras already
 * stored. RegisterDevice then derives the network name, and optionally the password, from the
 * serial number. It joins that network, may switch the camera to 5 GHz, and adds or updates the
 * stored entry. Passing an existing camera to the constructor selects edit mode, which changes the
 * title, how duplicates are found, and whether the entry is added or updated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Common.DependencyServices;
using Common.Models;
using Common.Utilities;
using Common.ViewModels;
using Field.Models;
using Xamarin.Forms;

namespace Field.ViewModels.Popups
{
    public class RegisterCameraViewModel : ViewModelBase
    {
        private string _serialNo;

        public string SerialNo
        {
            get => _serialNo;
            set
            {
                _serialNo = value;
                OnPropertyChanged(nameof(SerialNo));
            }
        }

        private string _password;

        public string Password
        {
            get => _password;
            set
            {
                _password = value;
                OnPropertyChanged(nameof(Password));
            }
        }
        
        private List<RegisteredCamera> RegisteredDevices;
        private bool _useDefaultPassword;

        public bool UseDefaultPassword
        {
            get => _useDefaultPassword;
            set
            {
                _useDefaultPassword = value;
            }
        }
        private ICommand _infoButtonCommand;

        public ICommand InfoButtonCommand
        {
            get => _infoButtonCommand;
            set
            {
                _infoButtonCommand = value;
                OnPropertyChanged(nameof(InfoButtonCommand));
            }
        }
        public bool Use5GConnectivity { get; set; }
        private readonly RegisteredCamera _registeredCamera;


        public RegisterCameraViewModel(RegisteredCamera camera = null)
        {
            _registeredCamera = camera;
            
            RegisteredDevices = RegisteredCameraData.Instance.GetRegisteredCameras();
            PageTitle = camera == null ? L.T("Add camera") : L.T("Edit camera");
        }

        /// <summary>
        /// The camera being edited is excluded, so keeping its own serial number is not reported as
        /// a duplicate.
        /// </summary>
        public bool DeviceAlreadyExists()
        {
            return RegisteredDevices.Any((camera) => camera.SerialNumber == SerialNo && camera.SerialNumber != _registeredCamera?.SerialNumber);
        }

        /// <summary>
        /// Expects SerialNo to have at least two characters, as IsSerialNumberValid requires. For
        /// "YR12345678", the default password is "12345678" and the SSID is "THETAYR12345678.OSC".
        /// Returns false without storing anything when the Wi-Fi join fails; the 5 GHz step does
        /// not change the result.
        /// </summary>
        public async Task<bool> RegisterDevice()
        {
            var defaultPassword = SerialNo.Substring(2);
            
            if (UseDefaultPassword)
            {
                Password = defaultPassword;
            }
            
            var ssid = "THETA" + SerialNo + ".OSC";
            if (!await ConnectedToCamera(ssid))
            {
                return false;
            }

            if (Use5GConnectivity)
            {
                await SetRecommendedSettings();
            }

            var camera = new RegisteredCamera(ssid, Password, SerialNo);

           

            if (_registeredCamera == null)
            {
                RegisteredCameraData.Instance.AddCamera(camera);
            }
            else
            {
                // The old serial number identifies the entry to replace, so an edit can change the
                // serial number.
                RegisteredCameraData.Instance.UpdateCamera(camera, _registeredCamera.SerialNumber);
            }

            return true;
        }

        /// <summary>
        /// Switches frequency only when Init succeeds and 5 GHz is reported available for the
        /// device. A failure in the switch is reported and not rethrown, but errors from Init are
        /// not caught here.
        /// </summary>
        public async Task SetRecommendedSettings()
        {
            var camera360 = SharedOscClient.GetCameraModel(SerialNo);
            var sharedClient = new SharedOscClient(camera360);
            
            var res = await sharedClient.Init(CaptureType.Photo);
            
            if (res && DependencyService.Get<IWiFiManager>().Is5GHzAvailableForDevice())
            {
                try
                {
                    await sharedClient.SetWlanFrequency5();
                }
                catch (Exception e)
                {
                    CrashReporting.ReportError(e);
                }
            }
        }
        
        /// <summary>
        /// Any exception from the join counts as not connected.
        /// </summary>
        private async Task<bool> ConnectedToCamera(string ssid)
        {
            try
            {
                await DependencyService.Get<IWiFiManager>().ConnectToWifi(ssid, Password);
            }
            catch
            {
                return false;
            }

            return true;
        }


        public async Task<bool> HasLocalNetworkPermissions()
        {
            return await PermissionUtil.CheckPermission(Permission.LocalNetworkPermissions);
        }

        public bool IsSerialNumberValid(string serialNumber)
        {
            // Requires two letters followed by eight digits, for example "YN12345678". The prefix
            // check then accepts only upper-case YR or YN, so "yr12345678" fails.
            var regex = new Regex(@"^[a-zA-Z]{2}([0-9]{8})$");
            return !string.IsNullOrWhiteSpace(serialNumber) && serialNumber.Length == 10 && regex.IsMatch(serialNumber) && IsCameraSupported(serialNumber);
        }

        private bool IsCameraSupported(string serialNumber)
        {
            var cameraSerial = serialNumber.Substring(0,2);
            return cameraSerial == "YR" || cameraSerial == "YN";
        }

        /// <summary>
        /// YN maps to ThetaZ1, while YR and any other prefix give ThetaV.
        /// </summary>
        public Camera360 GetCamera360FromSerialNumber()
        {
            var cameraSerial = SerialNo.Substring(0,2);
            var camera = Camera360.ThetaV;
            if (cameraSerial == "YR")
            {
                camera = Camera360.ThetaV;
            }

            if (cameraSerial == "YN")
            {
                camera = Camera360.ThetaZ1;
            }

            return camera;
        }
    }
}
