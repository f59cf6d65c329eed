/*
 * Stores the user's registered 360 cameras as three parallel static string lists and exposes them
 * as RegisteredCamera objects. The single shared instance is created lazily on first access. Reads
 * zip the lists into new objects, and writes split a camera list back into the three lists.
 * AddCamera, UpdateCamera and DeleteItem each rebuild the whole list through that property and
 * then call Save, while GetRegisteredCameras calls Load before reading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BimServer.Shared;
using BimServer.Shared.Services;
using Common.Constants;
using Common.Extensions;
using Common.Logging;
using Common.Models;
using Xamarin.Essentials;
using static Common.Extensions.CollectionsExtensions;

namespace Field.Models
{
    public class RegisteredCameraData : SettingsBase
    {
        private static object locker = new object();
        private static RegisteredCameraData _instance;
        
        public static RegisteredCameraData Instance
        {
            get
            {
                // The lock keeps two threads that reach Instance at the same time from each
                // creating a separate instance.
                lock (locker)
                    return _instance ?? (_instance = new RegisteredCameraData());
            }
        } 

        /// <summary>
        /// Index i of Ssid, Password and SerialNumber describes the same camera, so the three lists
        /// must be replaced together, as the RegisteredCamera360Devices setter does.
        /// </summary>
        public static List<string> Ssid { get; private set; }
        public static List<string> Password { get; private set; }
        public static List<string> SerialNumber { get; private set; }

        [System.Runtime.Serialization.IgnoreDataMember]
        public static List<RegisteredCamera> RegisteredCamera360Devices
        {
            get
            {
                var ssids = Ssid;
                if (ssids == null) return null;
                // Each read builds new RegisteredCamera objects, so editing a returned camera
                // changes nothing stored until the list is assigned back.
                return ssids.Zip(Password, SerialNumber,
                    (ssid, password, serialNumber) => new RegisteredCamera(ssid, password, serialNumber)).ToList();
            }
            set
            {
                Ssid = value?.Select(camera => camera.Ssid).ToList();
                Password = value?.Select(camera => camera.Password).ToList();
                SerialNumber = value?.Select(camera => camera.SerialNumber).ToList();
            }
        }

        public RegisteredCameraData() : base(typeof(RegisteredCameraData))
        {
        }

        public void AddCamera(RegisteredCamera registeredCamera)
        {
            // When nothing is stored yet, the new camera becomes a one-element list; otherwise it
            // is appended to the end.
            RegisteredCamera360Devices = RegisteredCamera360Devices == null ? registeredCamera.LYield()
                : RegisteredCamera360Devices.Append(registeredCamera).ToList();
            this.Save();
        }
        
        public void UpdateCamera(RegisteredCamera registeredCamera, string existingCameraSsid)
        {
            // This removes every camera whose serial number equals the second argument and then
            // appends the new camera, so an updated camera moves to the end of the list.
            RegisteredCamera360Devices = RegisteredCamera360Devices.Where(c=> c.SerialNumber != existingCameraSsid).Append(registeredCamera).ToList();
            this.Save();
        }
        
        public List<RegisteredCamera> GetRegisteredCameras()
        {
            this.Load();
            // Returns an empty list rather than null when no cameras are stored.
            return RegisteredCamera360Devices == null ? new List<RegisteredCamera>() : RegisteredCamera360Devices;
        }
        
        public void DeleteItem(RegisteredCamera camera)
        {
            RegisteredCamera360Devices = RegisteredCamera360Devices.Where(c => c.SerialNumber != camera.SerialNumber).ToList();
            this.Save();
        }
        
    }

    public class RegisteredCamera
    {
        public string Ssid { get; set; }
        public string SerialNumber { get; set; }
        public string Password { get; set; }
        
        public Camera360 CameraModel => GetCameraModel();
        
        /// <summary>
        /// For example, serial "AB1234" counts as a default password only if Password is "1234".
        /// </summary>
        public bool HasUsedDefaultPassword => SerialNumber.Substring(2) == Password;

        public RegisteredCamera(string ssid, string password, string serialNumber)
        {
            Ssid = ssid;
            Password = password;
            SerialNumber = serialNumber;
        }

        private Camera360 GetCameraModel()
        {
            // The check needs at least 7 characters because the code below reads a 5-character
            // prefix and then a 2-character code at index 5, where "YN" maps to V.
            if (string.IsNullOrWhiteSpace(Ssid) || Ssid?.Length < 7) return Camera360.MissingModel;
            if (Ssid.Substring(0, 5).ToUpper().Equals("THETA", StringComparison.OrdinalIgnoreCase))
            {
                var cradleVersion = Ssid.Substring(5, 2);
                if (cradleVersion.Equals("YR", StringComparison.OrdinalIgnoreCase))
                {
                    return Camera360.MissingModel;
                }
                if (cradleVersion.Equals("YN", StringComparison.OrdinalIgnoreCase))
                {
                    return Camera360.V;
                }
            }

            return Camera360.MissingModel;
        }
    }
}
