/*
 * An alert card asking the user to turn on push notifications, shown only while the user hasn't
 * dismissed it and notifications are not enabled. Close records the dismissal, refreshes
 * visibility and shows an alert about the profile page. Yes also records the dismissal, then tries
 * to start notifications. On success it marks them enabled and calls Start.
 */
using Common.Controls;
using Common.Utilities;
using System;
using Xamarin.Forms;

namespace Field.Controls
{
    public class NotificationPermissionCard : AlertCard
    {
        /// <summary>
        /// Both flags live in FieldPushNotifications, so the card hides once either of them is set.
        /// </summary>
        public override bool ShowAlertCard => !Field.Utilities.FieldPushNotifications.UserDismissedNotificationCard && !Field.Utilities.FieldPushNotifications.NotificationsEnabled;

        public NotificationPermissionCard() : base()
        {
            YesClicked += NotificationPermissionCard_YesClicked;
            CloseClicked += NotificationPermissionCard_CloseClicked;

            //We need to do some manual checks, as we might have gotten an OS request already, and if so, it wouldn't be shown again
            if (!Field.Utilities.FieldPushNotifications.UserDismissedNotificationCard && !Field.Utilities.FieldPushNotifications.NotificationsEnabled)
            {
                // The icon is looked up by name in the base card's layout and shown only when the
                // card itself would be shown.
                var icon = (Xamarin.Forms.Image)FindByName("IconImage");
                icon.IsVisible = true;
                icon.Source = "Notification.png";
            }
        }

        private async void NotificationPermissionCard_CloseClicked(object sender, EventArgs e)
        {
            Field.Utilities.FieldPushNotifications.UserDismissedNotificationCard = true;
            UpdateVisibility();

            //Show alert saying you can change back in the profile
            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Notifications are turned off".T(), "Push notifications settings can always be changed in your profile page.".T(), "OK".T());
        }

        private async void NotificationPermissionCard_YesClicked(object sender, EventArgs e)
        {
            // The dismissal is recorded before the request, so the card is not offered again even
            // if starting fails.
            Field.Utilities.FieldPushNotifications.UserDismissedNotificationCard = true;

            bool success = await Field.Utilities.FieldPushNotifications.TryStartingNotifications();

            if (success)
            {
                // The dismissal flag set above already makes ShowAlertCard false, so the card
                // hides before NotificationsEnabled is written.
                UpdateVisibility();

                Field.Utilities.FieldPushNotifications.NotificationsEnabled = true;
                // Start registers the device only once notifications are enabled.
                await Field.Utilities.FieldPushNotifications.Start();
            }
        }

        /// <summary>
        /// Runs the base cleanup and then detaches both click handlers added in the constructor.
        /// </summary>
        public void Dispose()
        {
            base.Dispose();
            YesClicked -= NotificationPermissionCard_YesClicked;
            CloseClicked -= NotificationPermissionCard_CloseClicked;
        }
    }
}
