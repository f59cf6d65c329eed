using System.Collections.Generic;
using Common.DependencyServices;
using Xamarin.Forms;

namespace Common.Models
{
    /// <summary>
    /// A local notification: title, message, the data handed to the app when it is opened, and
    /// the delay before it shows.
    /// </summary>
    public class Notification
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public Dictionary<string, string> Data { get; set; }
        public long SecondsAfterNow { get; set; }

        public Notification(string title, string message, Dictionary<string, string> data = null, long secondsAfterNow = 0)
        {
            Title = title;
            Message = message;
            Data = data ?? new Dictionary<string, string>();
            SecondsAfterNow = secondsAfterNow;
        }

        /// <summary>
        /// Hands the notification to the platform; a later one with the same ID replaces it.
        /// </summary>
        public void Schedule(int notificationID)
        {
            DependencyService.Get<ILocalNotificationService>()?.ScheduleNotification(this, notificationID);
        }
    }
}
