using Common.DependencyServices;
using Xamarin.Forms;

namespace Common.Utilities
{
    /// <summary>
    /// App-wide usage tracking through the platform's IAnalyticsTracker. Nothing is sent before
    /// Initialize, and nothing while the user is not picked for tracking (SetTrackUser).
    /// </summary>
    public static class Analytics
    {
        static IAnalyticsTracker tracker;
        static string userID;
        static bool trackUser;

        static IAnalyticsTracker Tracker => tracker;

        public static void Initialize(string apiURL, int siteID, string userGuid = null)
        {
            tracker = DependencyService.Get<IAnalyticsTracker>();
            tracker?.Initialize(apiURL, siteID);
            SetUserID(userGuid);
        }

        /// <summary>
        /// Turns tracking on or off for this user; the user ID is passed on only while tracked.
        /// </summary>
        public static void SetTrackUser(bool track)
        {
            trackUser = track;
            if (track && userID != null)
                Tracker?.SetUserID(userID);
        }

        public static void SetUserID(string id)
        {
            userID = id;
            if (trackUser && id != null)
                Tracker?.SetUserID(id);
        }

        /// <summary>
        /// Queues an event; with <paramref name="dispatchNow"/> the queue is sent at once instead of
        /// at the next dispatch interval.
        /// </summary>
        public static void TrackEvent(string category, string action, string label = null, float? value = null, bool dispatchNow = false)
        {
            if (!trackUser)
                return;
            Tracker?.TrackEvent(category, action, label, value);
            if (dispatchNow)
                Tracker?.Dispatch();
        }

        public static void TrackScreen(string screenName)
        {
            if (!trackUser)
                return;
            Tracker?.TrackScreen(screenName);
        }

        /// <summary>
        /// Sends the queued events now.
        /// </summary>
        public static void Dispatch()
        {
            Tracker?.Dispatch();
        }
    }
}
