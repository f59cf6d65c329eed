/*
 * Registers the device for remote push notifications using tags built from the signed-in user, the
 * project and the endpoint. It also schedules local outbox and site-walk notifications under fixed
 * IDs, and turns incoming silent-notification dictionaries into typed objects.
 * TryStartingNotifications obtains the notification permission and then calls Start. Start returns
 * without registering for the free product or when the NotificationsEnabled setting is off.
 * Update-cache silent notifications that carry list IDs are held for three seconds in
 * FieldSilentNotificationCache, merged per bucket, and raised through a static event; the caller
 * handles all other notifications directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.DependencyServices;
using Common.Models;
using Common.Utilities;
using Common.Utilities.WeakEventManager;
using Newtonsoft.Json;
using Xamarin.Forms;
using Field.Models;

namespace Field.Utilities
{
    public static class FieldPushNotifications
    {
        /// <summary>
        /// Fixed IDs passed to Schedule and to the two Clear methods below, so outbox and site-walk
        /// notifications can be cleared independently of each other.
        /// </summary>
        public const int OutboxNotificationID = 3001;
        public const int SiteWalkNotificationID = 3002;

        /// <summary>
        /// Stored in AppSettings under the property's own name via nameof, so renaming the property
        /// changes the storage key and drops the saved value.
        /// </summary>
        public static bool UserDismissedNotificationCard
        {
            get => AppSettings.GetBoolean(nameof(UserDismissedNotificationCard));
            set => AppSettings.SetBoolean(nameof(UserDismissedNotificationCard), value);
        }

        /// <summary>
        /// Checked by Start and by both local senders before they do anything; like the property
        /// above, its storage key is its own name.
        /// </summary>
        public static bool NotificationsEnabled
        {
            get => AppSettings.GetBoolean(nameof(NotificationsEnabled));
            set => AppSettings.SetBoolean(nameof(NotificationsEnabled), value);
        }

        /// <summary>
        /// Returns false only when the permission was missing and the request was refused, after
        /// the denied alert is shown. Otherwise it awaits Start and returns true, even when Start
        /// returned early for the free product or the disabled setting.
        /// </summary>
        public static async Task<bool> TryStartingNotifications()
        {
            var hasPermission = await PermissionUtil.CheckPermission(Common.DependencyServices.Permission.Notifications);
            if (!hasPermission)
            {
                var permissionRequestResult = await PermissionUtil.RequestPermission(Common.DependencyServices.Permission.Notifications);

                if (!permissionRequestResult)
                {
                    PermissionUtil.ShowPermissionDeniedAlert(Common.DependencyServices.Permission.Notifications);
                    return false;
                }
            }

            await Start();
            return true;
        }

        public static async Task Start()
        {
            // Is free bim, because the free bim project is just registering to a endpoint,
            // The user are not logged in, and will not be able to fetch the projectId.
            if (ProductSettings.IsFreeBIM)
            {
                return;
            }

            if (!NotificationsEnabled)
            {
                return;
            }

            // The keys and tags are read at call time, so the tags reflect whichever user, project
            // and endpoint UserData holds when Start runs.
            var (pushName, pushConnectionString) = GetPushConnectionKeys();
            var tags = GetTags();

            await PushNotifications.Start(pushName, pushConnectionString, tags.ToArray());
        }

        /// <summary>
        /// Unlike Start, this ignores NotificationsEnabled, so unregistering is still attempted
        /// after the setting has been turned off; only the free product skips it.
        /// </summary>
        public static void Stop()
        {
            if (ProductSettings.IsFreeBIM)
            {
                return;
            }

            var (pushName, pushConnectionString) = GetPushConnectionKeys();
            PushNotifications.Stop(pushName, pushConnectionString);
        }

        /// <summary>
        /// Returns the fixed name and connection string shared by Start and Stop, so both calls
        /// address the same registration target.
        /// </summary>
        private static (string pushName, string pushConnectionString) GetPushConnectionKeys()
        {
            var pushConnectionString = "Endpoint=sb://<namespace>.servicebus.windows.net/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=<shared-access-key>";

            return ("CalbedexFieldApp", pushConnectionString);
        }

        private static List<string> GetTags()
        {
            string GetUserIDTagFromEmail(string email)
            {
                // userid must be on the form userid_<user email@domain.> and replace all invalid characters with an '-'
                return "userid_" + SanitizeTag(email);
            }

            string GetUserIDTagFromCompositionKey(string compositionKey)
            {
                // userid must be on the form userid_<user email@domain.com>_<user guid>, and replace all invalid characters with an '-'
                return "userid_" + SanitizeTag(compositionKey);
            }

            var userIdEmailTag = GetUserIDTagFromEmail(UserData.Email);
            var userIdCompositionTag = GetUserIDTagFromCompositionKey(UserData.Email + "_" + UserData.Guid);
            // The prefixes are written as literals matching the UserTags constants, and this
            // project tag is not passed through SanitizeTag because it holds only the numeric ID.
            var projectIDTag = "projectid_" + UserData.ProjectID;
            var tags = new List<string> { userIdEmailTag, userIdCompositionTag, projectIDTag };
            if (!string.IsNullOrWhiteSpace(UserData.EndPoint))
            {
                tags.Add("endpoint_" + UserData.EndPoint);
            }
            return tags;
        }

        private static string SanitizeTag(string tag)
        {
            var regex = new System.Text.RegularExpressions.Regex(@"[^a-zA-Z0-9_@#\.:\-]");

            // Azure failed to add any tags if they did not conform to the below format:
            var sanitizedTag = regex.Replace(tag, "-");

            // must be 120 char or less
            if (sanitizedTag.Length > 120) { sanitizedTag = sanitizedTag.Substring(0, 120); }
            return sanitizedTag;
        }

        #region Local Notifications

        /// <summary>
        /// Schedules only when the total outbox count is positive; with an empty outbox nothing is
        /// scheduled or cleared here.
        /// </summary>
        public static void SetOutboxNotificationIfNeeded()
        {
            var totalOutboxCount = RegistrationUtilities.GetTotalOutboxCount();
            if (totalOutboxCount > 0)
            {
                // Value is in seconds: super admins get the 10-second delay, and every other user
                // gets the 900-second value set below.
                var delayBeforeTriggeringNotification = 10;
                if (!UserData.IsSuperAdmin)
                    // 15 minutes
                    delayBeforeTriggeringNotification = 15 * 60;
                
                var title = L.T("Outbox");
                // Singular and plural are separate whole sentences passed to L.T, so each is
                // looked up as its own translation key. Example: a count of 3 gives "You have 3
                // unsent registrations in your outbox.".
                var message = totalOutboxCount == 1
                    ? L.T("You have 1 unsent registration in your outbox.")
                    : string.Format(L.T("You have {0} unsent registrations in your outbox."), totalOutboxCount);
                SendOutboxLocalNotification(title, message, delayBeforeTriggeringNotification);
            }
        }

        // Should only be triggered by submit failed registrations when there is still registrations left in the outbox for the current endpoint
        public static void SendOutboxFailedNotification()
        {
            // Zero delay posts the notice at once. It reuses OutboxNotificationID, so
            // ClearScheduledOrDeliveredOutboxNotification removes it along with the delayed
            // reminder.
            var title = L.T("Outbox");
            var message = L.T("Failed to send registration");
            const int postNotificationAfterSeconds = 0;
            SendOutboxLocalNotification(title, message, postNotificationAfterSeconds);
        }

        /// <summary>
        /// When NotificationsEnabled is off, the notification is dropped without any signal.
        /// Otherwise the data always carries action open_outbox and the current project ID, written
        /// as literals that equal Actions.OPENOUTBOX and DataKeys.PROJECTID.
        /// </summary>
        private static void SendOutboxLocalNotification(string title, string message, int secondsAfterNow = 0)
        {
            if (!NotificationsEnabled)
                return;

            var notificationData = new Dictionary<string, string> {
                {"action", "open_outbox"},
                {"project_id", UserData.ProjectID.ToString()}
            };

            var notification = new Common.Models.Notification(title, message, notificationData, secondsAfterNow);
            notification.Schedule(OutboxNotificationID);
        }

        /// <summary>
        /// Posts immediately under SiteWalkNotificationID. The data holds only the project ID with
        /// no action key, and the title is passed untranslated while the message goes through L.T.
        /// </summary>
        public static void SendSiteWalkRecordingStoppedNotification()
        {
            if (!NotificationsEnabled)
                return;

            var notificationData = new Dictionary<string, string> {
                {"project_id", UserData.ProjectID.ToString()}
            };

            var title = "SiteWalk";
            var message = L.T("The recording stopped because the device was locked or the app was minimized.");
            long secondsAfterNow = 0L; // immediately
            var notification = new Common.Models.Notification(title, message, notificationData, secondsAfterNow);
            notification.Schedule(SiteWalkNotificationID);
        }

        /// <summary>
        /// Resolves the platform ILocalNotificationService through DependencyService on every call,
        /// so a platform implementation must be registered before this runs.
        /// </summary>
        public static void ClearScheduledOrDeliveredOutboxNotification() =>
            DependencyService.Get<ILocalNotificationService>()
                             .ClearScheduledOrDeliveredNotification(OutboxNotificationID);

        /// <summary>
        /// Uses the same scheduled-or-delivered clearing as the outbox variant, here applied to
        /// SiteWalkNotificationID.
        /// </summary>
        public static void ClearScheduledSiteWalkNotification() =>
            DependencyService.Get<ILocalNotificationService>()
                             .ClearScheduledOrDeliveredNotification(SiteWalkNotificationID);

        #endregion Local Notifications

        #region Silent Notifications

        /// <summary>
        /// Handlers are stored in this static WeakEventManager instead of a delegate field;
        /// SendCachedSilentNotifications raises the event through it with a null sender.
        /// </summary>
        private static readonly WeakEventManager<FieldSilentNotification> SilentNotificationReceivedWeakEventManager = new WeakEventManager<FieldSilentNotification>();
        public static event EventHandler<FieldSilentNotification> SilentNotificationReceived
        {
            add => SilentNotificationReceivedWeakEventManager.AddEventHandler(value);
            remove => SilentNotificationReceivedWeakEventManager.RemoveEventHandler(value);
        }
        
        /// <summary>
        /// Keys read from incoming notification data. CACHETYPES, CACHELISTIDS, CHECKLISTTYPEID and
        /// CONTROLPLANITEMID are also reused as keys in the parsed Parameters dictionary.
        /// </summary>
        public class DataKeys
        {
            public const string PROJECTID = "project_id";
            public const string TASKID = "task_id";
            public const string CHECKLISTID = "checklist_id";
            public const string ANNOUNCEMENTID = "announcement_id";
            public const string SOLDUNITID = "soldunit_id";
            public const string ACTION = "action";
            public const string ACTIVITYID = "activity_id";
            public const string CACHETYPES = "cache_types";
            public const string CACHELISTIDS = "cachelist_ids";
            public const string CHECKLISTTYPEID = "checklist_typeid";
            public const string ALL = "all";
            public const string CONTROLPLANITEMID = "controlplan_itemid";
        }
        
        /// <summary>
        /// Values of the action key; in this class only UPDATECACHE triggers extra parameter
        /// parsing and buffering.
        /// </summary>
        public class Actions
        {
            public const string OPENTASK = "open_task";
            public const string OPENCHECKLIST = "open_checklist";
            public const string OPENOUTBOX = "open_outbox";
            public const string OPENANNOUNCEMENT = "open_announcement";
            public const string OPENACTIVITY = "open_activity";
            public const string UPDATECACHE = "update_cache";
        }

        /// <summary>
        /// Prefixes matching the tags that GetTags builds for registration.
        /// </summary>
        public class UserTags
        {
            public const string USERID = "userid_";
            public const string ENDPOINT = "endpoint_";
            public const string PROJECTID = "projectid_";
        }
        
        /// <summary>
        /// Members are matched case-insensitively by name against the comma-separated cache_types
        /// value, so the member names form the incoming format. Enum.TryParse also accepts numeric
        /// text, so "100" yields ProjectConfigurationCache.
        /// </summary>
        public enum CacheTypes
        {
            /// <summary>
            /// Project specific configuration cache per endpoint. Used for most services like userroles, and multiple forms configurations.
            /// </summary>
            ProjectConfigurationCache = 100,
            /// <summary>
            /// The top lvl task lists user has access to
            /// </summary>
            TaskFolderCache = 200,
            /// <summary>
            /// Task configuration cache for each task list
            /// </summary>
            TaskConfigurationCache = 201,
            /// <summary>
            /// Cache for tasks, folders and drawings for a task list
            /// </summary>
            TaskListCache = 202,
            /// <summary>
            /// The top lvl checklist lists the user has access to
            /// </summary>
            ChecklistFolderCache = 300,
            /// <summary>
            /// Checklist configuration for each checklist list
            /// </summary>
            ChecklistConfigurationCache = 301,
            /// <summary>
            /// Cache for checklists, folders and drawings for a checklist list
            /// </summary>
            ChecklistListCache = 302,
            /// <summary>
            /// Control plan configuration including the top lvl conditional folder, the folder config and the control plan configuration.
            /// </summary>
            ControlPlanConfigurationCache = 400,
            /// <summary>
            /// Cache for the registered items for a control plan
            /// </summary>
            ControlPlanRegistrationListCache = 401,
            CaptureListCache = 500,
            DraftListCache = 600,
            DraftCache = 601,
            /// <summary>
            /// Field InMemoryBimGeometries cache, used for rendering
            /// </summary>
            BimCache = 700

        }
        
        /// <summary>
        /// Adds the project ID to the base action and parameters. Instances are expected to come
        /// from From, which rejects notifications for other projects.
        /// </summary>
        public class FieldSilentNotification : Common.Models.PushNotifications.SilentNotification
        {
            public int ProjectID;

            public FieldSilentNotification(string action, Dictionary<string, object> parameters, int projectID) : base(action, parameters)
            {
                ProjectID = projectID;
            }

            /// <summary>
            /// Returns null when parsing fails or when the payload's project differs from
            /// UserData.ProjectID, so callers see only notifications for the open project. Example:
            /// project_id "42" while project 7 is open yields null.
            /// </summary>
            public static FieldSilentNotification From(Dictionary<string, string> notificationData)
            {
                var notification = ParseSilentNotificationData(notificationData);

                if (notification == null)
                    return null;

                if (UserData.ProjectID != notification.ProjectID)
                    return null;

                return notification;
            }

            /// <summary>
            /// When action is empty, or project_id is missing or non-numeric, it reports the raw
            /// data to CrashReporting and returns null. For update_cache it also returns null,
            /// without a report, when cache_types is absent or checklist_typeid is not an integer.
            /// </summary>
            private static FieldSilentNotification ParseSilentNotificationData(IDictionary<string, string> data)
            {
                if (data == null)
                    return null;

                data.TryGetValue(DataKeys.ACTION, out var action);

                var projectID = 0;
                // projectID stays 0 when parsing fails. Validity is decided by hasProjectID rather
                // than by the value, so an explicit "0" is accepted.
                var hasProjectID = data.TryGetValue(DataKeys.PROJECTID, out var actionProjectID) && int.TryParse(actionProjectID, out projectID);

                var parameters = new Dictionary<string, object>();

                if (action == Actions.UPDATECACHE)
                {
                    if (!data.TryGetValue(DataKeys.CACHETYPES, out var cacheTypes))
                        return null;

                    // Names that do not match a member are skipped. Example: "TaskListCache,Foo"
                    // stores a list holding only TaskListCache, and an all-unknown value stores an
                    // empty list.
                    var cacheTypesList = ParseSilentNotificationCacheTypeString(cacheTypes);

                    if (cacheTypesList != null)
                        parameters.Add(DataKeys.CACHETYPES, cacheTypesList);

                    // List IDs stay as the raw comma-separated string and TryGetIDs parses them
                    // later. Their presence is what makes ShouldCacheNotification buffer the
                    // notification.
                    if (data.TryGetValue(DataKeys.CACHELISTIDS, out var cacheListIDs))
                        parameters.Add(DataKeys.CACHELISTIDS, cacheListIDs);

                    if (data.TryGetValue(DataKeys.CHECKLISTTYPEID, out var typeIDString))
                    {
                        try
                        {
                            // int.Parse throws on empty or non-numeric text, and the catch turns
                            // that into a null result for the whole payload.
                            var checklistTypeID = int.Parse(typeIDString);
                            parameters.Add(DataKeys.CHECKLISTTYPEID, checklistTypeID);
                        }
                        catch (Exception)
                        {
                            return null;
                        }
                    }

                    if (data.TryGetValue(DataKeys.CONTROLPLANITEMID, out var controlPlanItemID))
                        parameters.Add(DataKeys.CONTROLPLANITEMID, controlPlanItemID);
                }

                if (string.IsNullOrEmpty(action) || !hasProjectID)
                {
                    // The whole raw dictionary is serialized with Json.NET into the report, so the
                    // rejected payload can be inspected.
                    var dataString = JsonConvert.SerializeObject(data);
                    CrashReporting.ReportError($"Failed to parse and convert notification data. Data dictionary: {dataString}");
                    return null;
                }

                return new FieldSilentNotification(action, parameters, projectID);
            }

            private static List<CacheTypes> ParseSilentNotificationCacheTypeString(string types)
            {
                var cacheTypeStrings = types.Split(',');
                if (!cacheTypeStrings.Any())
                    return null;
                var cacheTypes = new List<CacheTypes>();
                foreach (var cacheTypeString in cacheTypeStrings)
                {
                    if (Enum.TryParse<CacheTypes>(cacheTypeString, true, out var state))
                        cacheTypes.Add(state);
                }
                return cacheTypes;
            }

            /// <summary>
            /// True only for update_cache notifications whose parsed cache types include the given
            /// value.
            /// </summary>
            public bool IsUpdateCachesAndHasCacheType(CacheTypes cacheType)
            {
                if (Action != Actions.UPDATECACHE)
                    return false;

                if (!TryGetCacheTypes(out var cacheTypes))
                    return false;

                return cacheTypes.Contains(cacheType);
            }

            /// <summary>
            /// Succeeds only when Parameters holds a List&lt;CacheTypes&gt; under cache_types, as
            /// stored during parsing. An empty list still counts as success.
            /// </summary>
            public bool TryGetCacheTypes(out List<CacheTypes> outCacheTypes)
            {
                outCacheTypes = null;

                if (!Parameters.TryGetValue(DataKeys.CACHETYPES, out var versionString))
                    return false;

                if (versionString is List<CacheTypes> cacheTypes)
                    outCacheTypes = cacheTypes;

                return outCacheTypes != null;
            }

            /// <summary>
            /// Splits a string parameter on commas into ints, keeping duplicates; "12,7,12" gives
            /// [12,7,12]. Returns false when the key is missing, the value is not a string, or the
            /// list is empty. int.Parse throws FormatException on a non-numeric part, which
            /// CollapseUpdateCacheSilentNotifications catches.
            /// </summary>
            public bool TryGetIDs(string dataKey, out List<int> ids)
            {
                ids = new List<int>();
                
                Parameters.TryGetValue(dataKey, out var parameter);
                ids = parameter is string s ? s.Split(',').Select(int.Parse).ToList() : null;

                return ids != null && ids.Any();
            }

            /// <summary>
            /// Reads an int parameter, as stored for checklist_typeid. A missing key, a non-int
            /// value or 0 all return false.
            /// </summary>
            public bool TryGetTypeIDs(string dataKey, out int typeID)
            {
                typeID = 0;
                
                Parameters.TryGetValue(dataKey, out var parameter);
                if (parameter is int id)
                    typeID = id;

                return typeID != 0;
            }
        }

        /// <summary>
        /// Collects silent notifications for up to 3 seconds before sending them out.
        /// </summary>
        public static class FieldSilentNotificationCache
        {
            /// <summary>
            /// Buckets of pending notifications keyed by GetDictionaryKey; read and written only
            /// under CacheLock.
            /// </summary>
            private static readonly Dictionary<string, List<FieldSilentNotification>> SilentNotificationCache = new Dictionary<string, List<FieldSilentNotification>>();

            private const int SilentNotificationCacheMS = 3000;
            /// <summary>
            /// Set by the first notification of a window and cleared by the flush. It is guarded by
            /// ScheduledLock so that each window starts only one delay task.
            /// </summary>
            private static bool NotificationsAreScheduled;

            private static readonly object ScheduledLock = new object();
            private static readonly object CacheLock = new object();

            // returns true if the notification was cached and should not be handled directly
            public static bool CacheSilentNotification(FieldSilentNotification notification)
            {
                // Notifications that fail ShouldCacheNotification return false at once and are
                // left for the caller; cached ones return true, whether or not they started the
                // timer.
                if (!ShouldCacheNotification(notification))
                    return false;

                lock (CacheLock)
                {
                    var key = GetDictionaryKey(notification);

                    if (SilentNotificationCache.TryGetValue(key, out var list))
                        list.Add(notification);
                    else
                        SilentNotificationCache.Add(key, new List<FieldSilentNotification> { notification });
                }
                
                lock (ScheduledLock)
                {
                    if (NotificationsAreScheduled)
                        return true;

                    NotificationsAreScheduled = true;
                }

                // The flush runs in a continuation after 3000 ms, so SilentNotificationReceived is
                // raised from that continuation rather than from the caller of this method.
                Task.Delay(SilentNotificationCacheMS).ContinueWith(t => SendCachedSilentNotifications());

                return true;
            }

            /// <summary>
            /// Notifications that share an action, a cache type and a checklist type id fall into
            /// one bucket and are merged. All parsed cache types are joined into the key.
            /// </summary>
            private static string GetDictionaryKey(FieldSilentNotification n)
            {
                // unique notifications per action, cacheType, checklist typeid
                var actionString = n.Action;
                // Example key: action update_cache with cache types [TaskListCache] and checklist
                // type 5 gives "update_cacheTaskListCache5".
                var cacheTypesString = "";
                var checklistTypeIDString = "";
                if (n.TryGetCacheTypes(out var cacheTypes))
                    cacheTypesString = string.Join(",", cacheTypes);
                if (n.TryGetTypeIDs(DataKeys.CHECKLISTTYPEID, out var typeID))
                    checklistTypeIDString = typeID.ToString();

                return actionString + cacheTypesString + checklistTypeIDString;
            }

            /// <summary>
            /// Single-item buckets pass through unchanged and multi-item update_cache buckets are
            /// collapsed into one notification. Events are raised only after CacheLock is released,
            /// so a handler that caches new notifications can take the lock.
            /// </summary>
            private static void SendCachedSilentNotifications()
            {
                var notificationsToSend = new List<FieldSilentNotification>();

                // Collect all notifications and enable scheduling to be able to receive new notifications while handling these
                lock (CacheLock)
                {
                    foreach (var notifications in SilentNotificationCache.Values)
                    {
                        if (notifications.Count == 1)
                        {
                            notificationsToSend.Add(notifications.Single());
                        }
                        else if (notifications.First().Action == Actions.UPDATECACHE)
                        {
                            var collapsedNotification = CollapseUpdateCacheSilentNotifications(notifications);
                            notificationsToSend.Add(collapsedNotification);
                        }
                        else
                        {
                            throw new ArgumentOutOfRangeException();
                        }
                    }

                    // The flag is reset while CacheLock is still held. A notification waiting on
                    // CacheLock is therefore added after Clear, finds the flag false and starts a
                    // new window.
                    lock (ScheduledLock)
                    {
                        NotificationsAreScheduled = false;
                    }

                    SilentNotificationCache.Clear();
                }

                foreach (var notification in notificationsToSend)
                    SilentNotificationReceivedWeakEventManager.RaiseEvent(null, notification, nameof(SilentNotificationReceived));
            }

            /// <param name="cachedNotifications"> All notifications with action: Actions.UPDATECACHE </param>
            private static FieldSilentNotification CollapseUpdateCacheSilentNotifications(
                List<FieldSilentNotification> cachedNotifications)
            {
                var allIDs = cachedNotifications.SelectMany(n =>
                {
                    try
                    {
                        return n.TryGetIDs(DataKeys.CACHELISTIDS, out var ids) ? ids : new List<int>();
                    }
                    catch (FormatException)
                    {
                        return new List<int>();
                    }
                }).Distinct();

                var first = cachedNotifications.First();
                // Overwrites the first notification's Parameters in place instead of building a
                // new notification.
                first.Parameters[DataKeys.CACHELISTIDS] = string.Join(",", allIDs);
                
                return first;
            }

            /// <summary>
            /// Only update_cache notifications carrying cachelist_ids are buffered; an update_cache
            /// without list IDs is handled directly by the caller.
            /// </summary>
            private static bool ShouldCacheNotification(FieldSilentNotification notification)
            {
                // Currently we only want to cache
                return notification.Action == Actions.UPDATECACHE && notification.Parameters.ContainsKey(DataKeys.CACHELISTIDS);
            }
        }
        
        #endregion
    }
}
