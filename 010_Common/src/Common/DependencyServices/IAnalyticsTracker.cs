/*
 * A platform analytics client: it is initialized with an API URL and a site ID, records events and
 * screens, and sends them on an interval or on Dispatch.
 */
namespace Common.DependencyServices
{
    public interface IAnalyticsTracker
    {
        void Initialize(string apiURL, int siteID);
        void TrackEvent(string category, string action, string label = null, float? value = null);
        void TrackScreen(string screenName);
        void SetDispatchInterval(long seconds);
        void Dispatch();
        void SetUserID(string userID);
    }
}
