/*
 * Sends analytics through a mobile analytics SDK. Initialize builds one Tracker from the API URL
 * and site id and stores it. Each other method either builds an event or screen view with
 * TrackHelper and sends it with With, or passes a setting to that same stored tracker. Before
 * Initialize runs, that field is still null.
 */
using Common.DependencyServices;

using Org.Dalsavex.Sdk;
using Org.Dalsavex.Sdk.Extra;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(Common.Droid.DependencyServices.AnalyticsTracker_Android))]
namespace Common.Droid.DependencyServices
{
    public class AnalyticsTracker_Android : IAnalyticsTracker
    {
        /// <summary>
        /// Only Initialize assigns this field, and calling Initialize again replaces the tracker.
        /// </summary>
        Tracker DalsavexTracker;

        /// <summary>
        /// Must run before any tracking call, since every other method uses DalsavexTracker.
        /// </summary>
        public void Initialize(string apiURL, int siteID)
        {
            var dalsavexInstance = Dalsavex.GetInstance(Platform.CurrentActivity);

            // For more info: https://github.com/dalsavex-org/dalsavex-android-sdk/blob/master/docs/long/ApiUsage.md
            DalsavexTracker = TrackerBuilder
                .CreateDefault(apiURL, siteID)
                .Build(dalsavexInstance);
        }

        public void TrackEvent(string category, string action, string label = null, float? value = null)
        {
            // For more info: https://github.com/dalsavex-org/dalsavex-android-sdk/blob/master/docs/long/ApiUsage.md
            var eventBuilder = TrackHelper
                .Track()
                .Event(category, action);

            // Blank or whitespace-only labels are left off the event instead of being sent as an
            // empty name.
            if (!string.IsNullOrWhiteSpace(label))
                eventBuilder = eventBuilder.Name(label);

            if (value.HasValue)
                eventBuilder = eventBuilder.Value(new Java.Lang.Float(value.Value));

            eventBuilder.With(DalsavexTracker);
        }

        public void TrackScreen(string screenName)
        {
            // For more info: https://github.com/dalsavex-org/dalsavex-android-sdk/blob/master/docs/long/ApiUsage.md
            TrackHelper
                .Track()
                .InvokeScreen(screenName)
                .With(DalsavexTracker);
        }

        public void SetDispatchInterval(long seconds)
        {
            // Converts to milliseconds: 30 seconds is passed as 30000.
            DalsavexTracker.SetDispatchInterval(seconds*1000);
        }
        public void Dispatch()
        {
            DalsavexTracker.Dispatch();
        }
        public void SetUserID(string userID)
        {
            DalsavexTracker.SetUserId(userID);
        }
    }
}
