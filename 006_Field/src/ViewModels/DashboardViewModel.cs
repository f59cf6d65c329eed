/*
 * Page-level dashboard view model that exposes visibility flags for cards and buttons from the
 * current project and triggers cache refreshes. Refreshes come from the refresh command,
 * pull-to-refresh and connectivity changes. Each refresh raises OnUpdate with the loadFromCache
 * flag and then updates the project caches on a background task. Permission flags are re-announced
 * whenever the project item cache changes, and DisposeViewModel detaches from the connectivity
 * event and the shared cache.
 */
using System;
using System.Threading.Tasks;
using Common.Utilities;
using Common.ViewModels;
using Field.Caching;
using Field.Service;
using Field.Utilities;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace Field.ViewModels
{
    class DashboardViewModel : ViewModelBase
    {
        string _FooterText;

        public ProjectItem CurrentProject => UserCache.Instance.ProjectItemCache.CurrentProject;

        /// <summary>
        /// Raised before the background cache update starts, with the loadFromCache flag as the
        /// argument.
        /// </summary>
        public event EventHandler<bool> OnUpdate;

        public bool ShowTestPlansCard => CurrentProject?.TestPlansEnabled ?? false;
        public bool ShowInspectionPlansCard => CurrentProject?.InspectionPlansEnabled ?? false;
        public bool ShowFormsCard => CurrentProject?.FormsEnabled ?? false;
        /// <summary>
        /// The tasks card appears only for projects that have tasks and no inbox. A null project
        /// hides it.
        /// </summary>
        public bool ShowTasksCard => (CurrentProject?.HasTasks ?? false) && CurrentProject?.HasInbox == false;
        public bool ShowSafetyObservationButton => CurrentProject?.CanCreateSafetyObservations ?? false;
        public bool ShowSoldUnitObservationButton => CurrentProject?.CanCreateSoldUnitIssues ?? false;

        public string FooterText
        {
            get { return _FooterText; }
            set
            {
                _FooterText = value;
                OnPropertyChanged("FooterText");
            }
        }

        public bool ShowAppRaterCard => CalbedexUtil.AppRater.ShouldShowRatingPopup();

        public DashboardViewModel()
        {
            // An empty name is passed when there is no current project.
            PageTitle = ModulesUtilities.GetNameWithEndPoint(CurrentProject?.Name ?? "");

            PullToRefreshCommand = new Command(ExecutePullToRefresh);

            RefreshCommand = new ClickCommand(() =>
            {
                Update();
            });

            ConnectivityUtilities.ConnectivityChanged += ConnectivityOnConnectivityChanged;
            UserCache.Instance.ProjectItemCache.CacheChanged += ProjectItemCacheChanged;
        }

        /// <summary>
        /// Only the project-derived flags are raised again here; the app-rater flag does not depend
        /// on the project cache.
        /// </summary>
        void ProjectItemCacheChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(ShowFormsCard));
            OnPropertyChanged(nameof(ShowInspectionPlansCard));
            OnPropertyChanged(nameof(ShowTestPlansCard));
            OnPropertyChanged(nameof(ShowTasksCard));
            OnPropertyChanged(nameof(ShowSafetyObservationButton));
            OnPropertyChanged(nameof(ShowSoldUnitObservationButton));
        }

        void ConnectivityOnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            Update();
        }

        public void Update(bool loadFromCache = false)
        {
            OnUpdate?.Invoke(this, loadFromCache);

            // Cache work runs off the calling thread and is not awaited, so Update returns before
            // the caches finish.
            Task.Run(() =>
            {
                ProjectCache.Instance.UpdateCaches(loadFromCache, false);
            });
        }

        void ExecutePullToRefresh()
        {
            // Sets the refreshing flag, then reloads the project item cache alongside the project
            // caches.
            IsPullingToRefresh = true;
            UserCache.Instance.ProjectItemCache.Update(false, true, true);
            Update();
        }

        protected override void DisposeViewModel()
        {
            // Both events outlive this view model, so the handlers must be removed here.
            ConnectivityUtilities.ConnectivityChanged -= ConnectivityOnConnectivityChanged;
            UserCache.Instance.ProjectItemCache.CacheChanged -= ProjectItemCacheChanged;
            base.DisposeViewModel();
        }
    }
}
