/*
 * Keeps fixed lists of 360 cameras offered for video and for photo, each camera paired with its
 * display name. It also lets the user pick a video camera from an action sheet. The sheet carries
 * each camera as item data and reads it back from the chosen item.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Controls;
using Common.Utilities;

namespace Common.Models
{
    /// <summary>
    /// A 360 camera the app can work with, and the name shown for it.
    /// </summary>
    public class SupportedCamera360
    {
        public Camera360 Camera { get; }
        public string DisplayName { get; }

        public SupportedCamera360(Camera360 camera, string displayName)
        {
            Camera = camera;
            DisplayName = displayName;
        }

        /// <summary>
        /// Has three entries. ThetaXL is left out here and appears only in the photo list.
        /// </summary>
        static readonly List<SupportedCamera360> s_videoCameras = new List<SupportedCamera360>
        {
            new SupportedCamera360(Camera360.RicohThetaX, "RICOH THETA X"),
            new SupportedCamera360(Camera360.RicohThetaZ1, "RICOH THETA Z1"),
            new SupportedCamera360(Camera360.ThetaV, "RICOH THETA V"),
        };

        static readonly List<SupportedCamera360> s_photoCameras = new List<SupportedCamera360>
        {
            new SupportedCamera360(Camera360.RicohThetaX, "RICOH THETA X"),
            new SupportedCamera360(Camera360.RicohThetaZ1, "RICOH THETA Z1"),
            new SupportedCamera360(Camera360.ThetaV, "RICOH THETA V"),
            new SupportedCamera360(Camera360.ThetaXL, "RICOH THETA SC2"),
        };

        /// <summary>
        /// ToList returns a new list on each call, so callers can add or remove entries without
        /// changing the static list. The camera objects inside are still shared.
        /// </summary>
        public static List<SupportedCamera360> GetSupportedCamerasForVideo() => s_videoCameras.ToList();

        public static List<SupportedCamera360> GetSupportedCamerasForPhoto() => s_photoCameras.ToList();

        /// <summary>
        /// Lets the user pick the camera a video is recorded with; null when the sheet is closed
        /// without a choice.
        /// </summary>
        public static async Task<Camera360?> DisplayVideoCameraActionSheet()
        {
            var items = s_videoCameras.Select(x => new ActionSheetItem(x.DisplayName, data: x.Camera)).ToList();
            var picked = await ActionSheet.Show(items, L.T("Select camera"));
            // Returns null when no item was picked or its data is not a Camera360.
            return picked?.Data is Camera360 camera ? camera : (Camera360?)null;
        }
    }
}
