/*
 * Watches the task, checklist, control plan registration and capture outboxes. Once none of them
 * is still updating, it sends a push notification about failed actions, or clears that
 * notification when nothing has failed. All four Finished events share one handler, which runs on
 * the thread pool. OutboxHash remembers the set of failures last notified, so the same failures
 * don't trigger a second notification, and Detach removes the subscriptions so the outbox
 * singletons stop referencing this listener.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Caching;
using Common.Caching.Synchronization;
using Field.Caching.Synchronization;
using Field.Utilities.FieldWorkspaceUtilities;
using Xamarin.Forms;

namespace Field.Utilities
{
    public class OutboxListener
    {
        /// <summary>
        /// Hash of the failed actions at the last notification sent; starts at 0.
        /// </summary>
        int OutboxHash;
        
        public OutboxListener()
        {
            // listen to any of the outboxes to catch all possible events (avoid multiple)
            Outbox<TaskAction>.Instance.Finished += OutboxOnFinished;
            Outbox<ChecklistAction>.Instance.Finished += OutboxOnFinished;
            Outbox<ControlPlanRegistrationAction>.Instance.Finished += OutboxOnFinished;
            Outbox<CaptureAction>.Instance.Finished += OutboxOnFinished;
        }

        /// <summary>
        /// Listening on any outbox that is finished to send push notifications when failed.
        /// </summary>
        void OutboxOnFinished(object sender, EventArgs e)
        {
            Task.Run(() =>
            {
                // A handler fired while another outbox is still processing exits early, leaving
                // the decision to the outbox that finishes last.
                if (IsAnyOutboxUpdating())
                {
                    // Actions are not completed yet. Another outbox is still resolving..
                    return;
                }

                var (failed, hash) = HasAnyOutboxActionFailed();
                
                // Notifies only when the set of failed actions differs from the one last notified.
                if (failed && hash != OutboxHash)
                {
                    OutboxHash = hash;
                    FieldPushNotifications.SendOutboxFailedNotification();
                } 
                else if (!failed)
                {
                    FieldPushNotifications.ClearScheduledOrDeliveredOutboxNotification();
                }
            });
        }

        static bool IsAnyOutboxUpdating()
        {
            return ((ICache)Outbox<TaskAction>.Instance).Updating || ((ICache)Outbox<ChecklistAction>.Instance).Updating || ((ICache)Outbox<ControlPlanRegistrationAction>.Instance).Updating || ((ICache)Outbox<CaptureAction>.Instance).Updating; 
        }

        static (bool hasFailedActions, int failedCountHash) HasAnyOutboxActionFailed()
        {
            // Failed draft task actions are left out and do not count as failures.
            var taskActions = Outbox<TaskAction>.Instance.GetActions(a => a.Failed && !a.IsDraft);
            var checklistActions  = Outbox<ChecklistAction>.Instance.GetActions(a => a.Failed);
            var registrationActions  = Outbox<ControlPlanRegistrationAction>.Instance.GetActions(a => a.Failed);
            var captureActions = Outbox<CaptureAction>.Instance.GetActions(a => a.Failed);

            var failedActionsCount = taskActions.Count + checklistActions.Count + registrationActions.Count + captureActions.Count;

            if (failedActionsCount == 0)
            {
                return (false, 0);
            }

            var aggStart = 0;
            // XORing the hash codes of each failed action's ObjectGuid makes the result
            // independent of order: hashes 5 and 3 give 6 either way.
            var aggregatedFailedCountHash = taskActions.Aggregate(aggStart, (int c, TaskAction a) => c ^ a.ObjectGuid.GetHashCode());
            aggregatedFailedCountHash ^= checklistActions.Aggregate(aggStart, (int c, ChecklistAction a) => c ^ a.ObjectGuid.GetHashCode());
            aggregatedFailedCountHash ^= registrationActions.Aggregate(aggStart, (int c, ControlPlanRegistrationAction a) => c ^ a.ObjectGuid.GetHashCode());
            aggregatedFailedCountHash ^= captureActions.Aggregate(aggStart, (int c, CaptureAction a) => c ^ a.ObjectGuid.GetHashCode());

            return (true, aggregatedFailedCountHash);
        }

        public void Detach()
        {
            Outbox<TaskAction>.Instance.Finished -= OutboxOnFinished;
            Outbox<ChecklistAction>.Instance.Finished -= OutboxOnFinished;
            Outbox<ControlPlanRegistrationAction>.Instance.Finished -= OutboxOnFinished;
            Outbox<CaptureAction>.Instance.Finished -= OutboxOnFinished;
        }
    }
}
