/*
 * Dashboard inbox card that shows the project's inbox tasks from a per-project cache. Three
 * sources keep it fresh: the base refresh flow, task outbox changes, and silent push notifications
 * asking for task list cache updates. UpdateItems rebuilds the list only when an outbox change
 * touched a displayed task or the cached tasks differ from the displayed ones, then prefetches
 * those tasks into the task list cache. Each rebuild loads thumbnails under a fresh dispose tag so
 * the previous batch of cached images can be released. DisposeViewModel releases the last batch
 * and unhooks all handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Caching.Synchronization;
using Common.Controls;
using Common.Models;
using Common.Utilities;
using Common.ViewModels;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Service;
using Field.Utilities;
using Field.Views;
using Xamarin.Forms;

namespace Field.ViewModels
{
    public class DashboardInboxCardViewModel : DashboardCardViewModel<DashboardTaskItem>
    {
        DashboardInboxCardCache Cache => (DashboardInboxCardCache)base.Cache;

        /// <summary>
        /// Tag of the thumbnail batch currently displayed, empty until the first rebuild.
        /// </summary>
        string InboxCardThumbnailsDisposeTag;
        /// <summary>
        /// Set by an outbox change on a shown task, so the next UpdateItems rebuilds even if the
        /// cache looks unchanged.
        /// </summary>
        bool ShouldUpdateItems;

        public override bool ShowCard => CurrentProject?.HasInbox ?? false;
        public override DateTime? LastUpdated => Cache.LastUpdated;
        protected override string NoItemsText => "Inbox is empty".T();

        public DashboardInboxCardViewModel() : base()
        {
            SetCache(ProjectCache.Instance.GetDashboardInboxCardCache(ProjectID));

            // Listen to outbox changes
            Outbox<TaskAction>.Instance.Changed2 += TaskOutbox_Changed;

            FieldPushNotifications.SilentNotificationReceived += FieldPushNotifications_SilentNotificationReceived;
        }

        void TaskOutbox_Changed(object sender, ActionStateChangedEventArgs<TaskAction> e)
        {
            // Assigned on every event, so only the latest action decides whether the rebuild is
            // forced.
            ShouldUpdateItems = Items?.Any(i => i.Task.TaskID == e.Action.ObjectID) ?? false;
            Update(false);
        }

        protected override void UpdateItems()
        {
            // Skipping here leaves the existing items and thumbnail tag untouched.
            if (!ShouldUpdateItems && !HasItemsChanged())
                return;

            // Sold-unit projects use the task title as Title and the description history as
            // Detail. Other projects use the identification field as Title and the task title as
            // Detail.
            var isSoldUnitProject = UserData.SoldUnitID > 0;
            ShouldUpdateItems = false;

            // One new tag per rebuild, shared by every item in this batch.
            var newDisposeTag = GetNewThumbnailDisposeTag();
            var outboxTaskIDs = Outbox<TaskAction>.Instance.GetAllActionIDs();
            Items = Cache.CardData?.Tasks
                .Select(task =>
                {
                    // Tasks still waiting in the outbox get dark blue instead of their status
                    // colour. OR-ing 0xFF000000 forces a full alpha byte, so a colour stored as
                    // 0x00FF0000 becomes opaque 0xFFFF0000.
                    return new DashboardTaskItem
                    {
                        Detail = isSoldUnitProject ? task.DescriptionHistory : task.TaskTitle,
                        Title = isSoldUnitProject ? task.TaskTitle : task.IdentificationField,
                        TaskColor = Color.FromUint(
                            (outboxTaskIDs.Contains(task.TaskID) ? CalbedexColors.ColorToUInt(CalbedexColors.BlueDark) : task.StatusColor)
                            | 0xFF000000),
                        ModifiedString = DateUtilities.FormatDateDifference(task.ModifiedDate.ToLocalTime()),
                        Task = task,
                        ThumbnailUrl = task.ThumbnailUrl,
                        ThumbnailDisposeTag = newDisposeTag
                    };
                });

            // Falls back to an empty list when there is no card data.
            var taskIDs = Items?.Select(task => task.Task.TaskID) ?? new List<int>();

            // Start loading remote COL items before we enter the Task List page
            var taskListCache = ProjectCache.Instance.GetTaskListCache(ProjectID);
            taskListCache.UpdateRemoteItems(taskIDs.ToList());

            BadgeValue = Cache.CardData?.BadgeCount ?? 0;

            // Releases the previous batch's images first and then stores the new tag. Reversing
            // that order would release the images just assigned.
            DisposeInboxImages(newDisposeTag);
        }

        bool HasItemsChanged()
        {
            var cacheTasks = Cache.CardData?.Tasks;

            // This logic is to decide if we need to update the items based on
            // if there are changes in the number of items in the cache
            // or if the modified date of any items have been changed
            var viewModelTasks = Items?.ToList();

            // The comparison is by index, so the same tasks in a new order also count as a change.
            return viewModelTasks == null
                || cacheTasks == null
                || viewModelTasks.Count != cacheTasks.Count
                || viewModelTasks
                    .Where((t, i) =>
                        t.Task.TaskID != cacheTasks[i].TaskID || t.Task.ModifiedDate != cacheTasks[i].ModifiedDate)
                    .Any();
        }

        /// <summary>
        /// Called with no tag at disposal, it releases the current batch and keeps the stored tag.
        /// </summary>
        void DisposeInboxImages(string newTag = null)
        {
            if (!string.IsNullOrWhiteSpace(InboxCardThumbnailsDisposeTag))
                CachedImage.DisposeImagesWithTag(InboxCardThumbnailsDisposeTag);

            if (!string.IsNullOrWhiteSpace(newTag))
                InboxCardThumbnailsDisposeTag = newTag;
        }

        /// <summary>
        /// The GUID suffix makes each tag unique, so disposing one batch never touches images
        /// tagged by another rebuild or card instance.
        /// </summary>
        static string GetNewThumbnailDisposeTag() => $"dispose_inbox_card_images_{Guid.NewGuid()}";

        void FieldPushNotifications_SilentNotificationReceived(object sender, FieldPushNotifications.FieldSilentNotification notification)
        {
            // Ignored unless the dashboard is the current tab and is shown, and the notification
            // asks to update the task list cache.
            if (!ModulesTabbedPage.TryGetCurrentTabbedPageAs(out DashboardPage dashboardPage)
                || dashboardPage.IsShown == false
                || !notification.IsUpdateCachesAndHasCacheType(FieldPushNotifications.CacheTypes.TaskListCache))
                return;

            // Task has been added to Inbox
            Update(false);
        }

        protected override void DisposeViewModel()
        {
            // Releases the last batch of thumbnails before unhooking the handlers.
            DisposeInboxImages();
            Outbox<TaskAction>.Instance.Changed2 -= TaskOutbox_Changed;
            FieldPushNotifications.SilentNotificationReceived -= FieldPushNotifications_SilentNotificationReceived;
            base.DisposeViewModel();
        }
    }
}
