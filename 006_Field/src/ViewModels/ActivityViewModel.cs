/*
 * Holds the state of one activity's detail page: its overview data, its status, the status button
 * and the breadcrumbs. The constructor stores the ID and title, starts RefreshActivityData on a
 * background task and wires the refresh, pull-to-refresh and breadcrumb commands. Setting
 * ActivityOverviewData raises change notifications for the derived detail properties, and
 * RefreshActivityData then copies the status and unread count and recomputes NextStatus and the
 * button. Status changes go through SetStatus, which moves CurrentStatus before the service call,
 * puts it back if the call throws, and raises StatusChanged on success.
 */
using BimServer.Model;
using Common.DependencyServices;
using Common.Utilities;
using Common.ViewModels;
using Field.Controls;
using Field.Service;
using Field.Services;
using Field.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Field.ViewModels
{
    public class ActivityViewModel : ViewModelBase
    {
        private string _StatusButtonTitle;
        public string StatusButtonTitle
        {
            get => _StatusButtonTitle;
            set
            {
                _StatusButtonTitle = value;
                OnPropertyChanged(nameof(StatusButtonTitle));
            }
        }

        private bool _IsStatusButtonEnabled;
        public bool IsStatusButtonEnabled
        {
            get => _IsStatusButtonEnabled;
            set
            {
                _IsStatusButtonEnabled = value;
                OnPropertyChanged(nameof(IsStatusButtonEnabled));
                // StatusButtonBackgroundColor is computed from this flag, so it is notified here
                // as well.
                OnPropertyChanged(nameof(StatusButtonBackgroundColor));
            }
        }

        private ActivityStatusEnum _CurrentStatus;
        public ActivityStatusEnum CurrentStatus
        {
            get => _CurrentStatus;
            set
            {
                _CurrentStatus = value;
                // Only the breadcrumb index is notified, because it is computed from the status.
                // No change is raised for CurrentStatus itself.
                OnPropertyChanged(nameof(SelectedBreadcrumbButtonIndex));
            }
        }

        private int _NumberOfUnreadMessages;
        public int NumberOfUnreadMessages
        {
            get => _NumberOfUnreadMessages;
            set
            {
                _NumberOfUnreadMessages = value;
                OnPropertyChanged(nameof(NumberOfUnreadMessages));
            }
        }

        private APP_ActivityOverview _ActivityOverviewData;
        public APP_ActivityOverview ActivityOverviewData
        {
            get => _ActivityOverviewData;
            set
            {
                _ActivityOverviewData = value;
                // Control plan items are seeded from the overview's counts, and a null overview
                // clears them. GetControlPlanItems can replace them later.
                ControlPlanItems = value?.SelectedControlItemCounts;

                OnPropertyChanged(nameof(ShowAttachments));
                OnPropertyChanged(nameof(DetailsTitleText));
                OnPropertyChanged(nameof(DetailsLocationText));
                OnPropertyChanged(nameof(DetailsPlannedDatesText));
                OnPropertyChanged(nameof(DetailsDescriptionText));
                OnPropertyChanged(nameof(Level));
                OnPropertyChanged(nameof(ZoneName));
                OnPropertyChanged(nameof(NumberOfUnreadMessages));
                OnPropertyChanged(nameof(RoadblockItems));
                OnPropertyChanged(nameof(ShowRoadblocks));
                OnPropertyChanged(nameof(ShowControlPlan));
                OnPropertyChanged(nameof(ControlPlanName));
            }
        }

        private List<APP_ActivityControlPlanItem> _ControlPlanItems;
        public List<APP_ActivityControlPlanItem> ControlPlanItems
        {
            get => _ControlPlanItems;
            set
            {
                _ControlPlanItems = value;
                OnPropertyChanged(nameof(ControlPlanItems));
            }
        }

        public ObservableCollection<Breadcrumb> Breadcrumbs { get; set; }
        /// <summary>
        /// The index is the enum's numeric value, and the breadcrumbs are built in Planned,
        /// Started, Finished order, so both must line up for the right crumb to be selected.
        /// </summary>
        public int SelectedBreadcrumbButtonIndex => (int)CurrentStatus;

        public int ActivityID;
        public ActivityStatusEnum NextStatus;

        public string UnsentText;
        public List<APP_ActivityFile> UnsentAttachments;



        public string ZoneName => ActivityOverviewData?.ZoneName;
        public string Level => ActivityOverviewData?.Floor;
        public string DetailsTitleText => ActivityOverviewData?.Title;
        /// <summary>
        /// With no overview loaded, both parts are null and this yields ", ".
        /// </summary>
        public string DetailsLocationText => $"{ZoneName}, {Level}";
        public string DetailsPlannedDatesText => ActivityUtilities.GetDetailForActivityOverview(ActivityOverviewData);
        public string DetailsDescriptionText
        {
            get
            {
                // Null or empty descriptions fall back to the placeholder, but a whitespace-only
                // description is shown as it is.
                if (!string.IsNullOrEmpty(ActivityOverviewData?.Description))
                    return ActivityOverviewData?.Description;
                return L.T("No description");
            }
        }

        public List<APP_ActivityRoadBlockItem> RoadblockItems => ActivityOverviewData?.RoadBlockItems;
        /// <summary>
        /// A null list counts as no roadblocks.
        /// </summary>
        public bool ShowRoadblocks => RoadblockItems?.Any() ?? default;

        /// <summary>
        /// Comparing with true turns a null overview or null list into false.
        /// </summary>
        public bool ShowControlPlan => ActivityOverviewData?.SelectedControlItemCounts?.Any() == true;
        public string ControlPlanName => ActivityOverviewData?.ControlPlanName;

        public APP_ActivityLocation Location => ActivityOverviewData?.Location;
        public bool ShowAttachments => ActivityOverviewData?.Files?.Any() == true;

        public event EventHandler StatusChanged;
        public event EventHandler AttachmentsChanged;

        public Color StatusButtonBackgroundColor => IsStatusButtonEnabled ? CalbedexColors.CalbedexGreen : CalbedexColors.Gray;
        public ICommand BreadcrumbSelectedCommand { get; set; }

        public ActivityViewModel(int activityID, string title)
        {
            ActivityID = activityID;
            PageTitle = title;

            // Loads the data in the background, so the properties stay null until the request
            // finishes.
            Task.Run(RefreshActivityData);

            RefreshCommand = new Command(async () =>
            {
                await RefreshActivityData();
            });

            PullToRefreshCommand = new Command(async () =>
            {
                IsPullingToRefresh = true;
                await RefreshActivityData();
                IsPullingToRefresh = false;
            });

            // The tapped position is cast straight to the enum, which relies on the breadcrumb
            // order matching the enum values.
            BreadcrumbSelectedCommand = new Command<object>(async (index) =>
            {
                if (!DependencyServiceFactory.AppUtils.IsInternetAvailable())
                {
                    await Navigation.DisplayAlert(L.T("Could not change status"), L.T("Make sure you have an internet connection and try again."), L.T("OK"));
                    return;
                }

                var newStatus = (ActivityStatusEnum)index;
                // Tapping the status that is already current does nothing and asks nothing.
                if (newStatus == CurrentStatus)
                {
                    return;
                }

                var answer = await Navigation.DisplayAlert(string.Format(L.T("Are you sure you want to change status to {0}?"),
                    ActivityUtilities.GetDisplayValue(newStatus)), null, L.T("Change"), L.T("Cancel"));
                if (answer)
                {
                    //Allows going backwards as well
                    await SetStatus(newStatus);
                }
            });

            Breadcrumbs = new ObservableCollection<Breadcrumb>
            {
                new Breadcrumb { Text = ActivityUtilities.GetDisplayValue(ActivityStatusEnum.Planned) },
                new Breadcrumb { Text = ActivityUtilities.GetDisplayValue(ActivityStatusEnum.Started) },
                new Breadcrumb { Text = ActivityUtilities.GetDisplayValue(ActivityStatusEnum.Finished) }
            };
        }

        /// <summary>
        /// Gets an updated version of the activity
        /// </summary>
        public async Task RefreshActivityData()
        {
            // Busy and no-data are set before the request. The finally block clears IsBusy after
            // both success and failure.
            IsBusy = NoData = true;
            SetStatusChanged();

            try
            {
                ActivityOverviewData = (await WS.Field.GetActivityOverviewAsync(ActivityID)).Value;

                // A null Value makes this line throw, and that is then handled by the catch like
                // any other failure.
                CurrentStatus = ActivityOverviewData.Status;
                NumberOfUnreadMessages = ActivityOverviewData.NumberOfUnreadMessages;
                // A title given to the constructor is kept, and only a null title falls back to
                // the activity's own title.
                PageTitle = PageTitle ?? ActivityOverviewData.Title;
                // This must come after CurrentStatus is set, because GetNextStatus reads it, and
                // UpdateStatusButton reads both values.
                NextStatus = GetNextStatus();
                UpdateStatusButton();

                NoData = false;
                // Attachment listeners are notified only after a successful load.
                AttachmentsChanged?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception e)
            {
                NoData = true;

                string errorMessage = "";
                // Only invalid-user-input exceptions supply a message; any other failure passes an
                // empty string.
                if (CalbedexUtil.IsInvalidUserInputException(e, out string clientmessage))
                {
                    errorMessage = clientmessage;
                }
                UpdateNoData(loading: true, message: null, pullRefresh: false, error: true, errorMessage: errorMessage);

                CrashReporting.ReportError(e);
            }
            finally
            {
                IsBusy = false;
                SetStatusChanged();
            }
        }

        public async Task GetControlPlanItems()
        {
            try
            {
                // A failure is only reported, and ControlPlanItems keeps its previous value.
                var response = (await WS.Field.GetControlPlanItemsAsync(ActivityID));
                ControlPlanItems = response.Value;
            }
            catch (Exception e)
            {
                CrashReporting.ReportError(e);
            }
        }

        /// <summary>
        /// Null advances to NextStatus, while an explicit value sets that status, which may be an
        /// earlier one.
        /// </summary>
        public async Task SetStatus(ActivityStatusEnum? status = null)
        {
            var lastStatus = CurrentStatus;

            try
            {
                if (status == null)
                {
                    // CurrentStatus is changed before the request so the breadcrumb moves at once;
                    // the catch below undoes this.
                    CurrentStatus = NextStatus;
                    await WS.Field.SetStatusForActivityAsync(ActivityID, NextStatus);
                }
                else
                {
                    CurrentStatus = status.Value;
                    await WS.Field.SetStatusForActivityAsync(ActivityID, status.Value);
                }
                NextStatus = GetNextStatus();
                UpdateStatusButton();
                StatusChanged?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception)
            {
                // Only the status is restored. NextStatus, the button and StatusChanged stay as
                // they were, and the error is neither shown nor reported.
                CurrentStatus = lastStatus;
            }
        }

        private ActivityStatusEnum GetNextStatus()
        {
            // GetValues lists the enum values in ascending numeric order, and the next status is
            // the value after the current one. If the values were Planned, Started, Finished, then
            // Planned gives Started and Finished gives Finished. A value not in the list gives an
            // index of -1, which then becomes 0, the first value.
            var status = Enum.GetValues(typeof(ActivityStatusEnum));
            var nextIndex = Array.IndexOf(status, CurrentStatus);

            if (nextIndex == status.Length - 1)
            {
                return CurrentStatus;
            }

            nextIndex++;

            return (ActivityStatusEnum)status.GetValue(nextIndex);
        }

        private void UpdateStatusButton()
        {
            // At the last status, NextStatus equals CurrentStatus, so the button is disabled and
            // shown grey.
            IsStatusButtonEnabled = NextStatus != CurrentStatus;
            StatusButtonTitle = GetDisplayValue(NextStatus);
        }

        /// <summary>
        /// Only Started and Finished have labels, and any other value throws. Because
        /// UpdateStatusButton calls this for every NextStatus, NextStatus must always be Started or
        /// Finished.
        /// </summary>
        public static string GetDisplayValue(ActivityStatusEnum status)
        {
            switch (status)
            {
                case ActivityStatusEnum.Started:
                    return L.T("Start activity");
                case ActivityStatusEnum.Finished:
                    return L.T("Finish activity");
                default:
                    throw new InvalidEnumArgumentException("ActivityStatusEnum case not handled");
            }
        }
    }
}
