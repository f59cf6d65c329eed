using System;
using Common.DependencyServices;
using Xamarin.Forms;

namespace Common.AR
{
    /// <summary>
    /// The platform's AR tracking (ARCore on Android): whether the device supports it, starting
    /// and stopping a session that moves a Controller and feeds a MappingUpdater, and the camera
    /// image of each frame.
    /// </summary>
    public interface IAugmentedRealityService
    {
        /// <summary>
        /// Calls back with whether AR is supported and, if not, why (null when not known).
        /// </summary>
        void IsSupported(Action<bool, string> callback);

        UIRotation GetUIRotation();

        void IsARAvailable(Action ready, Action<ARStatus> failed);

        bool Init(Controller controller, MappingUpdater mapping, Action<ARStatus> message);

        void Stop();

        void Restart();

        void OnResume();

        void OnPause();

        /// <summary>
        /// Updates the tracking for a frame of the given size; the camera image to draw behind it.
        /// </summary>
        Texture OnDisplay(Rectangle rect);
    }
}
