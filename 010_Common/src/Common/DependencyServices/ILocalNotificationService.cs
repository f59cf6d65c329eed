/*
 * Schedules and clears local notifications by an integer ID that the caller chooses and must
 * repeat for later cancel or remove calls.
 */
using Common.Models;

namespace Common.DependencyServices
{
    public interface ILocalNotificationService
    {
        void ScheduleNotification(Notification notif, int notificationID);
        void ClearScheduledOrDeliveredNotification(int notificationID);
        void CancelScheduledNotification(int notificationID);
        void RemoveDeliveredNotification(int notificationID);
    }
}
