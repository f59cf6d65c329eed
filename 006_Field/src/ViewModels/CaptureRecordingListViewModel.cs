/*
 * Loads the list of videos stored on a 360 camera and lets the user check and delete them. The
 * constructor starts loading in the background. Each load creates a new SharedOscClient,
 * initializes it for video, then fetches the file list and the remaining recording seconds and
 * turns each file into a CaptureRecordingListItem. Deletion sends the checked items' URLs through
 * the last load's client in batches and then reloads. Load and delete failures both go through
 * InvokeExceptionOccurred, which clears the list and raises ExceptionOccurred.
 */
using Xamarin.Forms;
using Common.Controls;
using Common.Models;
using Common.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Field.Controls.Cells;
using Common.Extensions;
using Common.ViewModels;
using Newtonsoft.Json.Linq;

namespace Field.ViewModels
{
    public class CaptureRecordingListViewModel : SelectItemViewModel
    {
        SharedOscClient OscClient;
        string _RetryButtonTitle;
        public Camera360 SelectedCamera360;

        string _CenterToolbarLabelText;
        string _CenterToolbarDescriptionLabelText;

        public CaptureRecordingListViewModel(Camera360 selectedCamera360)
        {
            PageTitle = L.T("Select videos");

            RetryButtonTitle = L.T("Retry");

            SelectedCamera360 = selectedCamera360;
            // The load is not awaited, so the constructor returns before any items exist. Results
            // reach the view only through property change notifications.
            Task.Run(LoadCamera360Videos);
        }

        public event EventHandler<Exception> ExceptionOccurred;
        public event EventHandler DeleteVideoException;

        public List<ListItem> SelectedItems = new List<ListItem>();

        public string RetryButtonTitle
        {
            get { return _RetryButtonTitle; }
            set
            {
                _RetryButtonTitle = value;
                OnPropertyChanged(nameof(RetryButtonTitle));
            }
        }

        public string CenterToolbarLabelText
        {
            get => _CenterToolbarLabelText;
            set
            {
                _CenterToolbarLabelText = value;
                OnPropertyChanged(nameof(CenterToolbarLabelText));
            }
        }

        public string CenterToolbarDescriptionLabelText
        {
            get => _CenterToolbarDescriptionLabelText;
            set
            {
                _CenterToolbarDescriptionLabelText = value;
                OnPropertyChanged(nameof(CenterToolbarDescriptionLabelText));
            }
        }

        #region Commands

        /// <summary>
        /// If UngroupedItems is null, the comparison is null == true, which is false, so the button
        /// stays disabled.
        /// </summary>
        public bool DeleteButtonEnabled => UngroupedItems?.Any(item => item.Checked) == true && IsBusy == false;
        public bool SelectAllButtonEnabled => UngroupedItems?.Any() == true && IsBusy == false;

        #endregion

        #region Methods

        public async Task LoadCamera360Videos()
        {
            UpdateStatus(true);

            var (videos, remainingRecordingTime) = await GetVideoData();

            // On failure GetVideoData returns null videos after InvokeExceptionOccurred has
            // already shown the error state, so nothing more is set.
            if (videos != null) SetVideoData(videos, remainingRecordingTime);
        }

        private async Task<(List<VideoFileJson> , int)> GetVideoData()
        {
            // Each load replaces OscClient. DeleteFile uses whichever client the most recent load
            // created.
            OscClient = new SharedOscClient(SelectedCamera360);

            try
            {
                var isInitialized = await OscClient.Init(CaptureType.Video);
                // Throwing here routes an uninitialized camera through the same catch path as a
                // failed request.
                if (!isInitialized) throw new ArgumentException("Not connected to camera");

                var availableVideos = await OscClient.GetCameraVideos();
                var remainingSeconds = await OscClient.GetRemainingVideoSeconds();

                return (availableVideos, remainingSeconds);
            }
            catch (Exception)
            {
                InvokeExceptionOccurred();
                return (null, 0);
            }
        }

        private void SetVideoData(List<VideoFileJson> videos, int remainingRecordingTime)
        {
            SetVideoFiles(videos);

            CenterToolbarLabelText = $"{L.T("Available (singular)")}\n{DateUtilities.FormatTimeFromSeconds(remainingRecordingTime)}";

            // An empty list shows a "No videos" error status instead of clearing the busy state.
            if (videos?.Any() != true) ShowErrorStatus(L.T("No videos"), L.T("There are no videos on the selected device"));
            else UpdateStatus(false);

            UpdateButtons();
        }

        private void SetVideoFiles(List<VideoFileJson> videos)
        {
            var list = new List<ListItem>();

            foreach (var video in videos)
            {
                // The stream factory runs when the image is loaded, so the base64 thumbnail is
                // decoded then, not while building the list.
                var thumbnailImageSource = ImageSource.FromStream(() => new System.IO.MemoryStream(Convert.FromBase64String(video.Thumbnail)));
                var sizeString = FileUtilities.FormatFileSize(double.Parse(video.Size));
                // Record time is treated as a duration in seconds, not as a timestamp.
                var recordDate = DateUtilities.FormatTimeFromSeconds(int.Parse(video._RecordTime));

                var detailFormatted = string.Empty;
                DateTime recordDateTime;
                // The expected format uses colons in the date part and a trailing zone offset. If
                // parsing fails, detailFormatted stays empty and the detail line starts with the
                // separator.
                if (DateTime.TryParseExact(video.DateTimeZone, "yyyy:MM:dd HH:mm:ssK", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out recordDateTime))
                {
                    detailFormatted = DateUtilities.FormatDateDifferenceDetailed(recordDateTime, true);
                }

                // Data holds the file URL, which DeleteSelectedItems reads back as a string.
                var newVideo = new CaptureRecordingListItem
                {
                    Name = video.Name,
                    Data = video.FileUrl,
                    Thumbnail = thumbnailImageSource,
                    VerticalDetail = $"{detailFormatted} ∙ {sizeString} ∙ {recordDate}"
                };

                list.Add(newVideo);
            }

            SetCollectionFromList(list);
        }

        public async Task DeleteSelectedItems()
        {
            var selectedItems = UngroupedItems?.Where(x => x.Checked);

            // Where returns an empty sequence rather than null, so this returns only when
            // UngroupedItems is null.
            if (selectedItems == null) return;

            var fileUrls = selectedItems.Select(video => video.Data as string).ToList();

            if (fileUrls.Any())
            {
                await DeleteFile(fileUrls);
                // Reloading refreshes both the list and the remaining recording time after
                // deletion.
                await LoadCamera360Videos();
            }
        }

        async Task DeleteFile(List<string> fileUrls)
        {
            UpdateStatus(true);

            UpdateButtons();

            try
            {
                // The delete loop continues only while IsBusy is true; the status is cleared once
                // after all batches of at most 128 URLs have been sent.
                await fileUrls.BatchForEachAsync(128, shouldStop: () => IsBusy, async batchedFileUrls =>
                {
                    var result = await OscClient.DeleteVideo(batchedFileUrls) as Newtonsoft.Json.Linq.JObject;
                    // A batch counts as failed when the response is not a JObject or its state is
                    // not "done". DeleteVideoException is raised once per failed batch, and later
                    // batches still run.
                    if (result == null || result["state"].Value<string>() != "done")
                    {
                        DeleteVideoException?.Invoke(this, null);
                    }
                });

                // This is skipped if a batch throws; the catch shows the error status instead.
                UpdateStatus(false);
            }
            catch (Exception)
            {
                InvokeExceptionOccurred();
            }
        }

        public void ToggleSelectedItems()
        {
            // With 3 items and 2 checked, All is false, so !false == true checks every item. When
            // all are checked, every item is unchecked. A null list gives !null == true, which is
            // false.
            var allIsSelected = UngroupedItems?.All(item => item.Checked);
            UpdateItems(item => item.Checked = !allIsSelected == true);
        }

        void InvokeExceptionOccurred()
        {
            ShowErrorStatus(L.T("Camera not found"), L.T("Please connect to the selected camera and try again."));
            CenterToolbarLabelText = "";
            CenterToolbarDescriptionLabelText = "";
            // Clearing the items makes both button conditions false before UpdateButtons raises
            // the notifications.
            UngroupedItems = null;

            UpdateButtons();

            // This passes the client's CameraConnectionException, not the exception that was
            // caught.
            ExceptionOccurred?.Invoke(this, OscClient.CameraConnectionException);
        }

        /// <summary>
        /// DeleteButtonEnabled is computed and has no setter, so callers must notify through this
        /// method after changing an item's check.
        /// </summary>
        public void UpdateDeleteButton()
        {
            OnPropertyChanged(nameof(DeleteButtonEnabled));
        }

        void UpdateButtons()
        {
            OnPropertyChanged(nameof(SelectAllButtonEnabled));
            OnPropertyChanged(nameof(DeleteButtonEnabled));

        }

        #endregion
    }
}
