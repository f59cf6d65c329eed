/*
 * Fills a popup's title, link-parsed description, creation text and expired flag for one
 * announcement. It works either directly from an APP_Announcement or by fetching one by ID from
 * the web service. Both paths end in SetDataFromAnnouncement, which sets every displayed property
 * and clears NoData. The remote path also drives the busy and error status inherited from
 * ViewModelBase. Its outcomes are a filled view, a deleted-announcement message, an offline
 * message or a generic error.
 */
using Common.Controls;
using Common.Controls.Form.Entries;
using Common.DependencyServices;
using Common.Utilities;
using Common.ViewModels;
using Field.Service;
using Field.Services;
using Xamarin.Forms;
using System;
using System.Net;

namespace Field.ViewModels.Popups
{
    public class AnnouncementDetailsViewModel : ViewModelBase
    {
        string _CreatedString;
        public string CreatedString
        {
            get => _CreatedString;
            set { _CreatedString = value; OnPropertyChanged("CreatedString"); }
        }

        FormattedString _Description;
        public FormattedString Description
        {
            get => _Description;
            set { _Description = value; OnPropertyChanged("Description"); }
        }

        string _Title;
        public string Title
        {
            get => _Title;
            set { _Title = value; OnPropertyChanged("Title"); }
        }

        bool _IsInactive;
        public bool IsInactive
        {
            get => _IsInactive;
            set { _IsInactive = value; OnPropertyChanged("IsInactive"); }
        }

        /// <summary>
        /// Evaluated through L.T on each read rather than stored in a field.
        /// </summary>
        public string InactiveText { get => L.T("The announcement has expired"); }

        public AnnouncementDetailsViewModel(APP_Announcement announcement)
        {
            SetDataFromAnnouncement(announcement);
        }

        /// <summary>
        /// The fetch starts here but is not awaited, so the constructor returns at once and the
        /// properties fill in later through their change notifications.
        /// </summary>
        public AnnouncementDetailsViewModel(int announcementID)
        {
            SetDataFromRemoteAnnouncement(announcementID);
        }

        /// <summary>
        /// Being async void, nothing can await it; failures during the fetch are caught inside,
        /// reported, and shown as an error status.
        /// </summary>
        async void SetDataFromRemoteAnnouncement(int announcementID)
        {
            // The connectivity check comes before UpdateStatus(true), so the offline case never
            // enters the busy state.
            if (!DependencyServiceFactory.AppUtils.IsInternetAvailable())
            {
                ShowErrorStatus(L.T("No internet connection"));
                return;
            }

            UpdateStatus(true);
            try
            {
                // Value unwraps the service response; a null value is treated below as the
                // announcement having been deleted.
                var announcement = (await global::Field.Services.WS.Field.GetAnnouncementAsync(announcementID)).Value;
                if (announcement != null)
                {
                    SetDataFromAnnouncement(announcement);
                    // On success the busy flag is cleared directly and SetStatusChanged notifies
                    // bindings; the null and exception branches call ShowErrorStatus instead.
                    IsBusy = false;
                    SetStatusChanged();
                }
                else
                    ShowErrorStatus(L.T("The announcement has been deleted"));
            }
            catch (Exception e)
            {
                CrashReporting.ReportError(e);
                ShowErrorStatus();
            }
        }

        void SetDataFromAnnouncement(APP_Announcement announcement)
        {
            Title = announcement.Title;
            // The description arrives HTML-encoded, so it is decoded before links are detected;
            // otherwise entities such as &amp; would break URLs.
            string text = WebUtility.HtmlDecode(announcement.Description);
            // Only the FormattedText of the parsed label is kept, so detected URLs reach the view
            // as formatted spans.
            Description = HelpTextViewEntry.GetLabelParsedForUrls(text).FormattedText;
            CreatedString = announcement.CreatedString;
            // The view model stores the negation of the announcement's IsActive flag.
            IsInactive = !announcement.IsActive;
            // Clearing NoData marks data as present on both the local and the remote path.
            NoData = false;
        }

    }
}
