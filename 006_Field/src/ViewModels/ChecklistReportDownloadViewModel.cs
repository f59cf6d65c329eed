/*
 * Shows a popup that requests a printed report for one checklist and closes it once the report URL
 * is known. If the checklist still has an action in the outbox, the request waits until that
 * action raises a change event. The report's file name is taken from the returned URL.
 */
using System;

using Common.Caching.Synchronization;
using Common.Utilities;
using Common.ViewModels;
using Field.Caching.Synchronization;
using Field.Service;
using Field.Services;

namespace Field.ViewModels {
    class ChecklistReportDownloadViewModel : ActivityPopupViewModelBase {
        public string ReportURL { get; private set; }
        public string LocalFilePath { get; private set; }
        public string Filename { get; set; }
        public int ChecklistID;
        public ChecklistExportSettings ChecklistPrintSettings;

        /// <summary>
        /// The popup's button stays hidden while the report is prepared.
        /// </summary>
        public ChecklistReportDownloadViewModel(int checklistID, ChecklistExportSettings checklistPrintSettings) : base() {
            ChecklistID = checklistID;
            ChecklistPrintSettings = checklistPrintSettings;
            ShowButton = false;
        }

        public override void Start() {
            IsBusy = true;
            // A pending outbox action means the checklist is still being saved. The report is
            // requested only after the outbox reports a change for it.
            if (Outbox<ChecklistAction>.Instance.ContainsAction(ChecklistID)) {
                HeaderLabel = L.T("Saving checklist");
                Outbox<ChecklistAction>.Instance.Changed2 += Outbox_Changed;
            } else {
                DownloadReport();
            }
        }

        private void Outbox_Changed(object sender, ActionStateChangedEventArgs<ChecklistAction> e) {
            // The handler removes itself on the first change for this checklist, whatever the
            // action's state, so the report is requested only once.
            if (e.Action.Data.ID == ChecklistID) {
                Outbox<ChecklistAction>.Instance.Changed2 -= Outbox_Changed;
                DownloadReport();
            }
        }

        private async void DownloadReport() {
            HeaderLabel = L.T("Preparing report");
            try {
                var service = await WS.GetPrintService();
                var response = await service.PrintChecklistAsync(ChecklistID, ChecklistPrintSettings);
                var relativeUrl = response.Value;
                if (!String.IsNullOrWhiteSpace(relativeUrl)) {
                    // The file name is the last path segment with "%20" turned into spaces. For
                    // example, "reports/Site%20A.pdf" gives "Site A.pdf".
                    Filename = relativeUrl.Substring(relativeUrl.LastIndexOf('/') + 1).Replace("%20", " ");
                    ReportURL = relativeUrl;
                    // Closing is posted to the main thread because this code resumes after awaits.
                    // With a blank URL the popup stays open and only stops being busy.
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                        DispatchClosedEvent(ClosedEvent.Done);
                    });
                }
                IsBusy = false;
            }
            catch (Exception ex) {
                ShowErrorMessage(L.T("Could not download report."), null, ex, true);
            }
        }
    }
}
