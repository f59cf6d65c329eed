/*
 * Copies a batch of recorded site-walk videos from a 360 camera to the phone and stores them back
 * in the outbox as upload-ready file parts. The constructor loads the batch's actions from the
 * shared outbox. A caller then sets TotalBytesToDownload and awaits CreateAndSetFileParts once per
 * action. That method checks the camera connection, streams the video to a temporary file,
 * validates its trailing metadata, optionally re-encodes it, splits it into parts and commits the
 * action. The Set* methods switch the bound properties between preparing, downloading, error and
 * done screens, and bottom-button commands raise TryConnect or TransferDone for the page. The
 * camera client, part list, metadata and post object are instance fields that each call
 * overwrites, so per-action calls must run one after another.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Common.Caching.Synchronization;
using Common.DependencyServices;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using Common.ViewModels;
using MiraTro.Shared;
using Field.Caching.Synchronization;
using Field.DependencyServices;
using Field.Service;
using Field.Utilities;

using Xamarin.Forms;

namespace Field.ViewModels
{
    using System.Text;

    public class TransferSiteWalkViewModel : ViewModelBase
    {
        /// <summary>
        /// Carries an absolute batch progress value rather than an increment, plus the fixed
        /// animation duration; each action contributes its share of the batch's total bytes.
        /// </summary>
        public event EventHandler<(double currentProgress, uint ProgressAnimationDuration)> FileProcessingProgressUpdated;
        public event EventHandler CloseTransferPage;
        public event EventHandler TransferDone;
        public event EventHandler TryConnect;

        /// <summary>
        /// One-based index of the video being transferred, shown as the first number in the
        /// "Transferring video {0} of {1}" text built by SetDownloading.
        /// </summary>
        private int _CurrentVideo = 1;
        public int CurrentVideo { get => _CurrentVideo; 
            set 
            {
                _CurrentVideo = value;
                OnPropertyChanged(nameof(CurrentVideo));
                OnPropertyChanged(nameof(TransferringVideoText));
            } 
        }
        private double _CurrentProgress;
        public double CurrentProgress { get => _CurrentProgress; set { _CurrentProgress = value; OnPropertyChanged(nameof(CurrentProgress)); } }

        private int _TotalVideosInBatch;
        public int TotalVideosInBatch { get => _TotalVideosInBatch; set { _TotalVideosInBatch = value; OnPropertyChanged(nameof(TotalVideosInBatch)); } }

        private bool _IsProcessingRecording;
        public bool IsProcessingRecording { 
            get => _IsProcessingRecording;
            set {
                _IsProcessingRecording = value;
                OnPropertyChanged(nameof(this.IsProcessingRecording));
                OnPropertyChanged(nameof(IsProcessingRecording)); 
            }
        }
        private bool _ShowFailedRegistrations;
        public bool ShowFailedRegistrations { get => _ShowFailedRegistrations; set { _ShowFailedRegistrations = value; OnPropertyChanged(nameof(ShowFailedRegistrations)); } }

        private List<SiteWalkActionItem> _ActionItems;
        public List<SiteWalkActionItem> ActionItems { get => _ActionItems; set { _ActionItems = value; OnPropertyChanged(nameof(ActionItems)); } }

        private bool _FinishedDownloadingAllFiles;
        public bool FinishedDownloadingAllFiles { get => _FinishedDownloadingAllFiles; set { _FinishedDownloadingAllFiles = value; OnPropertyChanged(nameof(FinishedDownloadingAllFiles)); } }

        private string _TransferringVideoText;
        public string TransferringVideoText { get => _TransferringVideoText; set { _TransferringVideoText = value; OnPropertyChanged(nameof(TransferringVideoText)); } }

        private string _Heading;
        /// <summary>
        /// A null heading makes the status text bold, so it stands in as the headline; any non-null
        /// heading turns bold off. For example, InitializeUI clears the heading, giving bold text,
        /// and SetDownloadDone sets one, giving plain text.
        /// </summary>
        public string Heading { get => _Heading; set { _Heading = value; OnPropertyChanged(nameof(Heading));
                if (value != null)
                {
                    TransferringVideoTextFontAttribute = FontAttributes.None;
                    OnPropertyChanged(nameof(TransferringVideoTextFontAttribute));
                }
                else
                {
                    TransferringVideoTextFontAttribute = FontAttributes.Bold;
                    OnPropertyChanged(nameof(TransferringVideoTextFontAttribute));
                }
                
            } }

        private string _IconSource;
        public string IconSource { get => _IconSource; set { _IconSource = value; OnPropertyChanged(nameof(IconSource)); } }
        
        private Color _IconColor;
        public Color IconColor { get => _IconColor; set { _IconColor = value; OnPropertyChanged(nameof(IconColor)); } }

        private bool _ShowBottomButton;
        public bool ShowBottomButton { get => _ShowBottomButton; set { _ShowBottomButton = value; OnPropertyChanged(nameof(ShowBottomButton)); } }

        private string _BottomButtonText;
        public string BottomButtonText { get => _BottomButtonText; set { _BottomButtonText = value; OnPropertyChanged(nameof(BottomButtonText)); } }

        private bool _ShowDownloadingIcons;
        public bool ShowDownloadingIcons { get => _ShowDownloadingIcons; set{ _ShowDownloadingIcons = value; OnPropertyChanged(nameof(ShowDownloadingIcons)); } }

        private ICommand _BottomButtonCommand;
        public ICommand BottomButtonCommand { get => _BottomButtonCommand; set { _BottomButtonCommand = value; OnPropertyChanged(nameof(BottomButtonCommand)); } }
        
        /// <summary>
        /// Size at which accumulated video bytes are cut into a part. Half of it is the per-read
        /// buffer and twice it is the accumulator size, so one part always fits in the accumulator
        /// before it is emitted.
        /// </summary>
        const int CHUNK_SIZE_MIN = 10484320;

        const uint PROGRESS_ANIMATION_DURATION = 250;

        private FontAttributes _TransferringVideoTextFontAttribute;
        public FontAttributes TransferringVideoTextFontAttribute { get => _TransferringVideoTextFontAttribute; set { _TransferringVideoTextFontAttribute = value; OnPropertyChanged(nameof(TransferringVideoTextFontAttribute)); } }

        private ObservableCollection<SiteWalkActionItem> _FailedActions;
        public ObservableCollection<SiteWalkActionItem> FailedActions { get => _FailedActions; set { _FailedActions = value; OnPropertyChanged(nameof(FailedActions)); } }

        private long _TotalBytesToDownload;
        public long TotalBytesToDownload { get => _TotalBytesToDownload; set { _TotalBytesToDownload = value; OnPropertyChanged(nameof(TotalBytesToDownload)); } }

        public string ArrowSource => "ArrowRight.png";

        public string DeviceSource => "SmartphoneLarge.png";

        /// <summary>
        /// Shared outbox instance; every CommitAction here persists the action's current error
        /// type, flags and binary items.
        /// </summary>
        private readonly Outbox<CaptureSiteWalkAction> _siteWalkOutbox = Outbox<CaptureSiteWalkAction>.Instance;
        /// <summary>
        /// Recreated by each CheckConnection call, which disposes the previous client first; the
        /// download and the power-mode calls use whichever client the last check created.
        /// </summary>
        private SharedOscClient _client;

        

        public object DeviceInfo;
        public bool OverrideFileParts = false;
        public bool IsFromOutbox = false;
        public bool HasFailedInOutboxPopUp = false;

        /// <summary>
        /// Rebuilt at the start of every download and filled by AddFilePart; its file names become
        /// the metadata's FilesForProcessing list.
        /// </summary>
        private List<APP_CaptureSiteWalkFilePart> _fileParts;
        private APP_PostCaptureSiteWalk _postCaptureSiteWalk;
        private SiteWalkMetadata _metadata;
        

        public TransferSiteWalkViewModel(string siteWalkBatchGuid)
        {
            // Only outbox actions whose batch GUID matches are shown, so the screen's count and
            // completion checks cover just this batch.
            ActionItems = _siteWalkOutbox.GetActions(x => x.SiteWalkBatchUploadGuid == siteWalkBatchGuid)
                .Select(action => new SiteWalkActionItem(action)).ToList();

            TotalVideosInBatch = ActionItems.Count;
            InitializeUI();

            // A batch whose actions all already have stored parts opens straight on the completion
            // screen without contacting the camera.
            if (IsFinishedDownloadingAllFiles())
            {
                SetDownloadDone();
            }  
        }

        public void InitializeUI()
        { 
            IconSource = "ThetaXLarge.png";
            IconColor = CalbedexColors.GrayDarker;
            TransferringVideoText = L.T("Preparing transfer...");
            Heading = null;
            ShowDownloadingIcons = true;
            ShowBottomButton = false;
            ShowFailedRegistrations = false;
        }

        /// <summary>
        /// Returns true only if every action has binary items and processing is not disabled; with
        /// no actions the loop never runs and the result is true.
        /// </summary>
        public bool IsFinishedDownloadingAllFiles()
        {
            var check = true;
            foreach (var actionItem in ActionItems)
            {
                // A single action without stored parts, or one whose processing is disabled (for
                // example after the IMU check fails), keeps the whole batch unfinished.
                if (!(actionItem.Action.HasBinaryitems() && !actionItem.Action.DisableProcessing)) check = false;
            }
            return check;
        }

        /// <summary>
        /// Completion screen: hides the progress icons, shows a green checkmark and a Done button
        /// that raises TransferDone.
        /// </summary>
        public void SetDownloadDone()
        {
            FinishedDownloadingAllFiles = true;
            ShowDownloadingIcons = false;
            IconSource = "CheckmarkCircleLarge.png";
            IconColor = CalbedexColors.Green;
            Heading = L.T("Transfer complete");
            TransferringVideoText = L.T("SiteWalks will be uploaded next time you are online");
            IsProcessingRecording = false;
            ShowBottomButton = true;
            BottomButtonText = L.T("Done");
            BottomButtonCommand = new ClickCommand(TransferDoneHandler);
        }

        /// <summary>
        /// Device names starting with "YR" were mapped to ThetaXL in CheckConnection, which picks
        /// the XL icon here; every other model uses the Z1 icon.
        /// </summary>
        public void SetDownloading(Camera360 camera)
        {
            if (camera == Camera360.ThetaXL)
            {
                IconSource = "ThetaXLarge.png";
            }
            else
            {
                IconSource = "ThetaZ1Large.png";
            }
            ShowDownloadingIcons = true;
            IsProcessingRecording = true;
            IconColor = CalbedexColors.GrayDarker;
            // CreateAndSetFileParts calls this before it advances CurrentVideo, so the text shows
            // the current index of the action being processed.
            TransferringVideoText = string.Format(L.T("Transferring video {0} of {1}..."), CurrentVideo, TotalVideosInBatch);
            FinishedDownloadingAllFiles = false;
            Heading = null;
            ShowBottomButton = false;
        }

        /// <summary>
        /// Builds the error screen from the ErrorType that CheckConnection stored. WrongCamera
        /// replaces the red error icon with a gray switch-camera icon; Connection and Storage keep
        /// the red icon.
        /// </summary>
        public void SetErrorOccurred(SiteWalkActionItem actionItem)
        {
            ShowDownloadingIcons = false;
            IconSource = "ErrorLarge.png";
            IconColor = CalbedexColors.Red;
            IsProcessingRecording = false;
            
            // An action without an error type only gets a Close button, which raises TransferDone
            // rather than a retry.
            if (actionItem.Action.ErrorType != null)
            {
                switch (actionItem.Action.ErrorType)
                {
                    case CaptureSiteWalkError.WrongCamera:
                        IconSource = "SwitchCameraLarge.png";
                        IconColor = CalbedexColors.GrayDarker;
                        Heading = L.T("Switch camera");
                        TransferringVideoText = string.Format(L.T("A different camera was used for this recording. Please connect to {0}"), actionItem.Action.DeviceName);
                        BottomButtonText = L.T("Switch camera");
                        BottomButtonCommand = new ClickCommand(TryConnectHandler);
                        break;
                    case CaptureSiteWalkError.Connection:
                        Heading = L.T("No connection");
                        TransferringVideoText = string.Format(L.T("Please re-connect to {0}."), actionItem.Action.DeviceName);
                        BottomButtonText = L.T("Try again");
                        BottomButtonCommand = new ClickCommand(TryConnectHandler);
                        break;
                    case CaptureSiteWalkError.Storage:
                        Heading = L.T("Device storage full");
                        // Converts bytes to decimal megabytes rounded to two places, e.g.
                        // 1,234,567,890 bytes gives 1234.57 MB.
                        TransferringVideoText = string.Format(L.T("Please free up at least {0} MB on your device by deleting some unnecessary files."), Math.Round(actionItem.Action.FileSizeInBytes / 1000000m, 2));
                        BottomButtonText = L.T("Try again");
                        BottomButtonCommand = new ClickCommand(TryConnectHandler);
                        break;
                    // Error types without their own case, such as IMU, leave the heading unchanged
                    // and offer only Close.
                    default:
                        BottomButtonText = L.T("Close");
                        BottomButtonCommand = new ClickCommand(TransferDoneHandler);
                        break;
                }
            }
            else
            {
                BottomButtonText = L.T("Close");
                BottomButtonCommand = new ClickCommand(TransferDoneHandler);
            }

            // Persists the action with its error type before the retry or close button is shown.
            _siteWalkOutbox.CommitAction(actionItem.Action);
            ShowBottomButton = true;
        }

        public void SetValidationErrorOccurred()
        {
            // Lists only actions flagged as needing fixing, and ShowFailedRegistrations makes that
            // list visible; the Try again button raises TryConnect.
            FailedActions = new ObservableCollection<SiteWalkActionItem>(ActionItems.Where(actionItem => actionItem.HasErrorThatNeedsFixing));
            ShowDownloadingIcons = false;
            IconSource = "ErrorLarge.png";
            IconColor = CalbedexColors.Red;
            IsProcessingRecording = false;
            Heading = L.T("Invalid videos");
            TransferringVideoText = L.T("The following videos encountered errors and will need to be re-recorded. Please record a new video from the same position.");
            BottomButtonText = L.T("Try again");
            ShowFailedRegistrations = true;
            ShowBottomButton = true;
            BottomButtonCommand = new ClickCommand(TryConnectHandler);
        }

        /// <summary>
        /// Processes one action in four progress steps worth 10%, 30%, 30% and 30% of its byte
        /// share: after connecting, after downloading, after optional conversion, and after
        /// splitting into parts. Returning early on cancellation or invalid IMU data leaves
        /// progress short of the full share.
        /// </summary>
        public async Task CreateAndSetFileParts(SiteWalkActionItem actionItem, CancellationTokenSource downloadCts)
        {
            var action = (CaptureSiteWalkAction)actionItem.Action;
            // Fraction of the whole batch this action represents; e.g. a 50,000,000-byte video in
            // a 200,000,000-byte batch gives 0.25, so the first step adds 0.025.
            // TotalBytesToDownload must already be set, because with zero the double division
            // gives a non-finite value.
            var actionProgressSegment = (100.00 * action.FileSizeInBytes / TotalBytesToDownload) / 100;
            double currentProgressSegment = CurrentProgress;
            currentProgressSegment += 0.1 * actionProgressSegment;

            FileProcessingProgressUpdated?.Invoke(this, (currentProgressSegment, PROGRESS_ANIMATION_DURATION));
            CurrentProgress = currentProgressSegment;

            // Already stored parts are skipped unless the action's auxiliary data asks to override
            // them, in which case the video is downloaded and split again.
            if (this.IsVideoAlreadyDownloaded(action))
            {
                if (!action.AuxiliaryData.OverrideFileParts)
                {
                    // When the skipped video is the last one in the batch, the done screen is
                    // shown directly.
                    if (CurrentVideo == TotalVideosInBatch)
                    {
                        SetDownloadDone();
                    }

                    // Reports this action's share on its own as the progress value, e.g. 0.25 in
                    // the 50 MB of 200 MB example, instead of adding to the running total.
                    currentProgressSegment = (1.00 * actionProgressSegment);
                    FileProcessingProgressUpdated?.Invoke(this, (currentProgressSegment, PROGRESS_ANIMATION_DURATION));
                    CurrentProgress = currentProgressSegment;
                    return;
                }
            }
            
            // CheckConnection has already recorded the error type and committed the action, so
            // SetErrorOccurred only has to pick the screen for it.
            if (!await CheckConnection(action, downloadCts))
            {
                SetErrorOccurred(actionItem);
                return;
            }

            if (this._client != null)
            {
                // Power-off modes stay disabled from here until the parts have been created, so
                // the camera stays on during a long download.
                await this._client.DisablePowerOffModes();
            }

            // Metadata and post object are taken from the action before the background work so the
            // later steps can fill in the file list and the FFmpeg flag and attach them back.
            _metadata = action.Data.GetMetadata();
            _postCaptureSiteWalk = action.Data;

            SetDownloading(action.GetRicohCameraModel());

            // CurrentVideo stops at the action count, so the last video never shows an index past
            // the total.
            if (CurrentVideo != ActionItems.Count)
            {
                CurrentVideo += 1;
            }

            // The transfer, conversion and splitting run on a worker thread; exceptions thrown
            // inside, such as EndOfStreamException, surface through this await to the caller.
            await Task.Run(async () => 
            {
                _fileParts = new List<APP_CaptureSiteWalkFilePart>();
                // Taken once per video, so every part of the same video shares this timestamp in
                // its file name and only the part number differs.
                var videoTimeStamp = DateTime.Now;
                string downloadedFilePath = DocumentFileUtilities.GetTemporaryDocumentFilePath(".MP4", "");
                int thresholdSize = 20000000; // ~20 MB
                var updateThreshold = thresholdSize;
                long videoFileSizeInBytes = action.FileSizeInBytes;

                // The camera requests run inside a scope obtained from the Wi-Fi manager and
                // released when the using block ends.
                using (await DependencyService
                     .Get<IWiFiManager>()
                     .RequestsOnlyOnWiFi())
                 {
                    using (Stream stream = await this._client.GetFileStream(action.FilePath)) // Getting the stream of the .MP4
                    {
                        using (FileStream fs = File.Open(downloadedFilePath, FileMode.Create, FileAccess.ReadWrite)) // FileMode.Create because the file will not contain metadata.
                        {
                            long byteCountTransferred = 0;
                            // 80 KB buffer (8192 × 10 bytes) for copying from the camera stream to
                            // the temporary file.
                            byte[] mBuffer = new byte[8192 * 10]; // buffer
                            // The loop ends on the expected byte count from the action rather than
                            // at end of stream, so a stream shorter than FileSizeInBytes is
                            // treated as a failure below.
                            while (byteCountTransferred < videoFileSizeInBytes)
                            {
                                if (downloadCts.IsCancellationRequested)
                                {
                                    return;
                                }

                                var bytesRead = stream.Read(mBuffer, 0, mBuffer.Length);
                                if (bytesRead == 0)
                                {
                                    // A zero-byte read before the expected size is reached would
                                    // otherwise loop forever, so it aborts the transfer with an
                                    // exception.
                                    throw new EndOfStreamException("Camera stream ended before the expected file size was received.");
                                }
                                fs.Write(mBuffer, 0, bytesRead);
                                byteCountTransferred += bytesRead;
                                
                                if (byteCountTransferred > updateThreshold)
                                {
                                    updateThreshold += thresholdSize;
                                }
                            }

                            // Second progress step: the download is complete.
                            currentProgressSegment += 0.3 * actionProgressSegment;
                            FileProcessingProgressUpdated?.Invoke(this, (currentProgressSegment, PROGRESS_ANIMATION_DURATION));
                            CurrentProgress = currentProgressSegment;

                            // The check runs on the still-open read/write stream, before the file
                            // is converted or split, so a corrupt recording is never turned into
                            // parts.
                            if (!IsImuDataValid(fs))
                            {
                                // Disabling data is stored on the action and committed, so
                                // IsFinishedDownloadingAllFiles keeps reporting the batch as
                                // unfinished and the action can be listed as needing a
                                // re-recording.
                                action.ErrorType = CaptureSiteWalkError.IMU;
                                action.DisableProcessingMessage = L.T("The video is corrupt and needs to be re-recorded.");
                                action.IsRecordingChanged = false;
                                this._siteWalkOutbox.CommitAction(action);
                                return;
                            }
                        }
                    }
               }

                string videoFilePath = "";

                // The recording's frame rate from metadata decides whether the video is
                // re-encoded; int.Parse throws if Fps is not an integer string.
                if (int.Parse(_metadata.Fps).ShouldProcessVideo())
                {
                    var framesPerSecond = double.Parse(L.T("calbedex_app_sitewalk_recording_fps", "0.0"));
                    videoFilePath = DependencyService.Get<IVideoUtils>().ConvertVideo(downloadedFilePath, framesPerSecond, downloadCts);
                    // Stored as the text of a bool, "True" here and "False" in the other branch,
                    // because the metadata holds strings.
                    _metadata.IsProcessedByFFmpeg = true.ToString();
                }
                else
                {
                    videoFilePath = downloadedFilePath; 
                    _metadata.IsProcessedByFFmpeg = false.ToString(); 
                }

                currentProgressSegment += 0.3 * actionProgressSegment;
                FileProcessingProgressUpdated?.Invoke(this, (currentProgressSegment, PROGRESS_ANIMATION_DURATION));
                CurrentProgress = currentProgressSegment;

                // Super-admin users also get a copy of the processed file: saved to Downloads on
                // Android only if under 400,000,000 bytes, and offered through the share sheet
                // elsewhere. Any failure is swallowed so this export never stops the transfer.
                if (UserData.IsSuperAdmin)
                {
                    try
                    {
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            if (new FileInfo(videoFilePath)?.Length < 400000000)
                            {
                                byte[] fileData = File.ReadAllBytes(videoFilePath);
                                DependencyServiceFactory.AppUtils.SaveFileToDownloadsFolder(fileData, "converted file.mp4");
                            }
                        }
                        else
                        {
                            await Common.DependencyServices.AppUtils.OpenShareSheet("converted file", videoFilePath);
                        }
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }

                // Splits the processed video (or the raw download when no conversion ran) into
                // parts of at least CHUNK_SIZE_MIN bytes.
                using (FileStream fs = File.OpenRead(videoFilePath))
                {
                    long bytesChunked = 0;
                    // Each read takes up to 5,242,160 bytes, half a part, and is appended to
                    // totalChunk at copyIdx.
                    int mBufferChunk = CHUNK_SIZE_MIN / 2; // 5242160
                    long partThreshold = CHUNK_SIZE_MIN; // 10484320
                    var vidFileLength = fs.Length;
                    int counter = 1;

                    // At most one part plus one read can be pending before a part is emitted, less
                    // than 1.5 × CHUNK_SIZE_MIN, so this double-sized accumulator never overflows.
                    byte[] totalChunk = new byte[CHUNK_SIZE_MIN * 2];
                    byte[] stream = new byte[mBufferChunk]; //buffer chunk
                     
                    // Number of bytes waiting in totalChunk for the next part; reset to zero after
                    // each part is emitted.
                    int copyIdx = 0;

                    while (bytesChunked < vidFileLength)
                    {
                        if (downloadCts.IsCancellationRequested)
                        {
                            return;
                        }
                        
                        // read bytes from file
                        var bytesRead = fs.Read(stream, 0, mBufferChunk);
                        // Copy the read stream into the totalfile byte.
                        Array.Copy(stream, 0, totalChunk, copyIdx, bytesRead);

                        // Update progress.
                        bytesChunked += bytesRead;
                        copyIdx += bytesRead;

                        // When the threshold for size generation is hit, create and store the file part, continue with the file.
                        if (bytesChunked >= partThreshold)
                        {
                            // A part is cut once the running total reaches the threshold, and the
                            // next threshold is CHUNK_SIZE_MIN beyond the current total. For a
                            // 25,000,000-byte file, reads of 5,242,160 bytes cut part 1 at
                            // 10,484,320 and part 2 at 20,968,640, and the remaining 4,031,360
                            // bytes become part 3 after the loop.
                            partThreshold = bytesChunked + CHUNK_SIZE_MIN;
                            byte[] _tempChunkArray = new byte[copyIdx];
                            Array.Copy(totalChunk, _tempChunkArray, copyIdx);
                            // Parts are numbered from 1 in file order; the copy holds exactly
                            // copyIdx bytes so part length matches the data.
                            AddFilePart(counter, _tempChunkArray, bytesChunked, vidFileLength, videoTimeStamp, action);
                            counter++;
                            copyIdx = 0;
                        }
                    }

                    // A cancellation during the last read stops here, before a partial final part
                    // is added.
                    if (downloadCts.IsCancellationRequested)
                    {
                        return;
                    }

                    // If all bytes has been chunked, handle the reminder of bytes that have not been chunked.
                    if (copyIdx != 0)
                    {
                        // The leftover bytes below the threshold become the last, smaller part; a
                        // file of exact threshold multiples leaves nothing here.
                        byte[] lastChunkArray = new byte[copyIdx];
                        Array.Copy(totalChunk, lastChunkArray, copyIdx);
                        AddFilePart(counter, lastChunkArray, bytesChunked, vidFileLength, videoTimeStamp, action);
                    }
                }

                // Re-enables the camera's power-off modes that were disabled before the download.
                if (this._client != null)
                {
                    await this._client.EnablePowerOffModes();
                }

                // Fourth progress step: the parts are created, completing this action's share.
                currentProgressSegment += 0.3 * actionProgressSegment;
                FileProcessingProgressUpdated?.Invoke(this, (currentProgressSegment, PROGRESS_ANIMATION_DURATION));
                CurrentProgress = currentProgressSegment;

                action.IsRecordingChanged = true;
                // Part names are joined with commas, e.g.
                // "guid_20240101120000000_part1,guid_20240101120000000_part2"; a null part list
                // gives an empty string.
                _metadata.FilesForProcessing = string.Join(",", _fileParts?.Select(filePart => filePart.FileName) ?? Array.Empty<string>());
                _postCaptureSiteWalk.Guid = action.ObjectGuid;
                _postCaptureSiteWalk.FileParts = _fileParts;
                _postCaptureSiteWalk.MetadataJson = _metadata.SerializeToJson();
                action.SetPostSiteWalkItem(_postCaptureSiteWalk);
                // The post object with its parts and metadata JSON is attached before processing
                // is enabled and the action is committed, so the outbox stores a complete item.
                action.EnableProcessingIfReady();
                _siteWalkOutbox.CommitAction(action);

                // Re-checks the whole batch after each commit, so the done screen appears as soon
                // as the last missing action is stored.
                if (IsFinishedDownloadingAllFiles())
                {
                    SetDownloadDone();
                }
                
            });
        }

        /// <summary>
        /// A null FileParts list makes the null-conditional Count null, and null &gt; 0 is false,
        /// so such an action counts as not downloaded.
        /// </summary>
        private bool IsVideoAlreadyDownloaded(CaptureSiteWalkAction action)
        {
            var postCaptureSiteWalk = action.Data;
            return postCaptureSiteWalk.FileParts?.Count > 0;
        }

        private void AddFilePart(int partCounter, byte[] chunkArray, long bytesChunked, long totalFileSize,
            DateTime videoTimeStamp, CaptureSiteWalkAction action)
        {
            // Name pattern is ObjectGuid, download timestamp to milliseconds and part number, e.g.
            // "guid_20240101120000000_part3".
            var filePart = new APP_CaptureSiteWalkFilePart
            {
                FileName = $"{action.ObjectGuid}_{videoTimeStamp:yyyyMMddHHmmssfff}_part{partCounter}",
                FilePartLength = chunkArray.Length
            };

            // Kept in _fileParts so the post object and the metadata file list match the binary
            // items added to the action.
            _fileParts.Add(filePart);

            // The part bytes are stored as a binary item with the action's video file extension,
            // which is what IsFinishedDownloadingAllFiles later checks for.
            var binaryItem = new ActionBinaryItem<APP_CaptureSiteWalkFilePart>(filePart, chunkArray, action.VideoFileExtension);
            action.AddBinaryItems(binaryItem.LYield(), false);
        }

        /// <summary>
        /// Returns false after recording and committing an error type on the action, so callers
        /// only need to choose the error screen. Cancellation raises OperationCanceledException,
        /// which the catch records as a Connection error.
        /// </summary>
        public async Task<bool> CheckConnection(CaptureSiteWalkAction action, CancellationTokenSource downloadCts)
        {
            try
            {
                // Only one camera client is kept; the previous one is disposed before a new one is
                // created for this action's camera model.
                if (this._client != null) this._client.Dispose();

                // Models are told apart only by the device name prefix: "YR" means ThetaXL,
                // anything else ThetaZ1. A null DeviceName throws here and is recorded as a
                // Connection error by the catch.
                Camera360 camera = action.DeviceName.StartsWith("YR") ? Camera360.ThetaXL : Camera360.ThetaZ1;
                this._client = new SharedOscClient(camera);

                // Failing to start the client in video mode counts as no connection.
                if (!await this._client.Init(CaptureType.Video))
                {
                    action.ErrorType = CaptureSiteWalkError.Connection;
                    _siteWalkOutbox.CommitAction(action);
                    return false;
                }

                // A different connected camera than the one that made the recording is recorded as
                // WrongCamera, which later shows the switch-camera screen.
                if (await this._client.GetConnectedCameraName() != action.DeviceName)
                {
                    action.ErrorType = CaptureSiteWalkError.WrongCamera;
                    _siteWalkOutbox.CommitAction(action);
                    return false;
                }
                // Checked after the connection steps so a cancelled transfer stops before any
                // camera info is requested.
                downloadCts.Token.ThrowIfCancellationRequested();

                dynamic info = await this._client.GetInfo();
                // An info result whose text is "error" is also treated as a lost connection.
                if (info.ToString() == "error")
                {
                    action.ErrorType = CaptureSiteWalkError.Connection;
                    _siteWalkOutbox.CommitAction(action);
                    return false;
                }
            }
            catch (Exception e)
            {
                // An ArgumentException is recorded as a wrong camera. Any other exception is
                // recorded as a connection error.
                if (e is ArgumentException)
                {
                    action.ErrorType = CaptureSiteWalkError.WrongCamera;
                    _siteWalkOutbox.CommitAction(action);
                    return false;
                }
                // Every exception other than ArgumentException, including cancellation, ends up
                // here.
                action.ErrorType = CaptureSiteWalkError.Connection;
                _siteWalkOutbox.CommitAction(action);
                return false;
            } 

            return true;
        }

        /// <summary>
        /// The Done and Close buttons use this; the page subscribed to TransferDone decides what
        /// happens next.
        /// </summary>
        public void TransferDoneHandler()
        {
            TransferDone?.Invoke(this, EventArgs.Empty);
        }

        public void ClosePageHandler()
        {
            CloseTransferPage?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The retry and switch-camera buttons use this, so the page can reconnect and restart the
        /// transfer.
        /// </summary>
        public void TryConnectHandler()
        {
            TryConnect?.Invoke(this, EventArgs.Empty);
        }
        
        /// <summary>
        /// Rebuilds the failed list from the current action flags, for example after actions were
        /// re-recorded or fixed.
        /// </summary>
        public void ReloadFailedActions()
        {
            FailedActions = new ObservableCollection<SiteWalkActionItem>(ActionItems.Where(actionItem => actionItem.HasErrorThatNeedsFixing));
        }

        public bool IsImuDataValid(FileStream fileStream)
        {
            try
            {
                long fileLength = fileStream.Length;
                // Files smaller than 4 KB get a buffer of their own length.
                byte[] buffer = new byte[Math.Min(fileLength, 4096)]; // Read in chunks of 4 KB
                StringBuilder metadataContent = new StringBuilder();
                bool foundModSection = false;
                
                // Each window starts 4 bytes before the end of the previous one, so a
                // four-character marker split across two windows is still found whole in one of
                // them. The first window begins at the file end and reads nothing.
                for (long position = fileLength; position >= 0; position -= buffer.Length - 4)
                {
                    fileStream.Seek(position, SeekOrigin.Begin);
                    int bytesRead = fileStream.Read(buffer, 0, buffer.Length);
                    string chunk = Encoding.UTF8.GetString(buffer, 0, bytesRead);
                    
                    int modIndex = chunk.IndexOf("@mod", StringComparison.Ordinal);
                    if (modIndex != -1)
                    {
                        foundModSection = true;
                        // Text after "@mod" is cut away, so collection starts at the end of that
                        // marker.
                        chunk = chunk.Substring(0, modIndex + "@mod".Length);
                        
                    }
                    
                    if (foundModSection)
                    {
                        // Scanning stops at the first "RDTA" seen going backwards, i.e. the last
                        // one before "@mod"; windows without it are prepended whole.
                        int rdtaIndex = chunk.IndexOf("RDTA", StringComparison.Ordinal);
                        if (rdtaIndex != -1)
                        {
                            chunk = chunk.Substring(rdtaIndex);
                            metadataContent.Insert(0, chunk);
                            break; // Stop after finding the last occurrence of RDTA
                        }
                        metadataContent.Insert(0, chunk);
                    }
                }
                
                // Length is counted in characters decoded as UTF-8, not in bytes, and includes the
                // bytes repeated by the window overlap.
                var check = metadataContent.Length > 10000;
                if (!check)
                {
                    CrashReporting.ReportError("SiteWalk IMU data invalid", "metadataContentLength = " + metadataContent.Length);
                }

                return check;
            }
            catch (Exception e)
            {
                // The exception is reported, and the method returns true so a file that cannot be
                // read is not marked as corrupt.
                CrashReporting.ReportError(e);
                // There was an issue with reading the file. We should not change the outcome here and just return true
                return true;
            }
        }
    }
}
