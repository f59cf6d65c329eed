/*
 * Dashboard card listing the project's daily log entries, shown when the project allows reading
 * daily logs and backed by a per-project daily log cache. Besides the base refresh flow, the
 * constructor subscribes to the shared task outbox, and the card refreshes whenever a queued
 * daily-log action changes state. DisposeViewModel removes that subscription so the outbox stops
 * calling into a disposed card.
 */
using System.Linq;
using Common.Caching.Synchronization;
using Common.Utilities;
using Common.ViewModels;
using Field.Caching;
using Field.Caching.Synchronization;

namespace Field.ViewModels
{
    public class DashboardDailyLogCardViewModel : DashboardCardViewModel<DashboardDailyLogItem>
    {
        DashboardDailyLogCardCache Cache => base.Cache as DashboardDailyLogCardCache;

        public override bool ShowCard
        {
            get
            {
                // Every read of ShowCard also raises a change for ShowFooterButton, so bindings
                // re-read the create permission whenever card visibility is evaluated.
                OnPropertyChanged(nameof(ShowFooterButton));
                return CurrentProject?.CanReadDailyLogs ?? false;
            }
        }

        /// <summary>
        /// A null project hides the footer button.
        /// </summary>
        public bool ShowFooterButton => CurrentProject?.CanCreateDailyLogs ?? false;

        public override System.DateTime? LastUpdated => Cache.LastUpdated;
        protected override string NoItemsText => "No entries".T();

        public DashboardDailyLogCardViewModel() : base()
        {
            SetCache(ProjectCache.Instance.GetDashboardDailyLogCardCache(ProjectID));

            // Listen to outbox changes
            Outbox<TaskAction>.Instance.Changed2 += TaskOutbox_Changed;
        }

        void TaskOutbox_Changed(object sender, ActionStateChangedEventArgs<TaskAction> e)
        {
            // Other task actions in the shared outbox are ignored by this card.
            if (e.Action.IsDailyLog)
                Update(false);
        }

        protected override void UpdateItems()
        {
            // Title is the formatted entry date and Detail is the work package text. A null
            // CardData leaves Items null.
            Items = Cache.CardData?.Logs
                .Select(log => new DashboardDailyLogItem
                {
                    DailyLogID = log.ID,
                    CreatorRoleID = log.CreatorRoleID,
                    EntryDate = log.EntryDate,
                    Title = DateUtilities.FormatDate(log.EntryDate),
                    Detail = log.WorkPackageText,
                    StatusColor = CalbedexColors.UIntToColor(log.StatusColor),
                    StatusText = log.StatusText
                });
        }

        protected override void DisposeViewModel()
        {
            // Unhooks from the outbox before the base disposal runs.
            Outbox<TaskAction>.Instance.Changed2 -= TaskOutbox_Changed;
            base.DisposeViewModel();
        }
    }
}
