using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.DependencyServices;
using Xamarin.Forms;

namespace Common.Models
{
    /// <summary>
    /// Hands push notifications from the platform to the app. A pressed notification whose
    /// handler is not set yet (the app is still starting) is kept until the app asks for it with
    /// TryConsumeCachedNotification.
    /// </summary>
    public static class PushNotifications
    {
        static readonly object s_lock = new object();
        static Dictionary<string, string> s_cachedNotification;

        /// <summary>
        /// Called with the data of a notification the user pressed.
        /// </summary>
        public static Action<Dictionary<string, string>> NotificationReceived { get; set; }

        /// <summary>
        /// Called with the data of a notification meant for the app only (nothing is shown).
        /// </summary>
        public static Action<Dictionary<string, string>> SilentNotificationReceived { get; set; }

        /// <summary>
        /// A silent notification carries the "silent" flag, or no text to show.
        /// </summary>
        public static bool IsSilentNotification(IDictionary<string, string> data)
        {
            if (data == null)
                return false;
            if (data.TryGetValue("silent", out var flag))
                return string.Equals(flag, "true", StringComparison.OrdinalIgnoreCase) || flag == "1";
            return !data.ContainsKey("title") && !data.ContainsKey("body") && !data.ContainsKey("message");
        }

        /// <summary>
        /// Registers the device with the notification hub for the given tags.
        /// </summary>
        public static Task Start(string hubName, string connectionString, params string[] tags)
        {
            return DependencyService.Get<IPushNotificationService>()?.Start(hubName, connectionString, tags) ?? Task.CompletedTask;
        }

        /// <summary>
        /// Unregisters the device, so no more notifications arrive.
        /// </summary>
        public static Task Stop(string hubName, string connectionString)
        {
            return DependencyService.Get<IPushNotificationService>()?.Stop(hubName, connectionString) ?? Task.CompletedTask;
        }

        public static void ReceivedSilentNotification(Dictionary<string, string> data)
        {
            SilentNotificationReceived?.Invoke(data);
        }

        public static void NotificationPressed(Dictionary<string, string> data)
        {
            if (data == null || data.Count == 0)
                return;
            var handler = NotificationReceived;
            if (handler != null)
            {
                handler(data);
                return;
            }
            lock (s_lock)
                s_cachedNotification = data;
        }

        /// <summary>
        /// Takes the notification pressed before the app could handle it, if any.
        /// </summary>
        public static bool TryConsumeCachedNotification(out Dictionary<string, string> data)
        {
            lock (s_lock)
            {
                data = s_cachedNotification;
                s_cachedNotification = null;
            }
            return data != null;
        }

        /// <summary>
        /// A silent notification: what to do (Action) and with what (Parameters).
        /// </summary>
        public class SilentNotification
        {
            public string Action { get; set; }
            public Dictionary<string, object> Parameters { get; set; }

            public SilentNotification(string action, Dictionary<string, object> parameters)
            {
                Action = action;
                Parameters = parameters ?? new Dictionary<string, object>();
            }
        }
    }
}
