/*
 * Drives the screen for recording a SiteWalk video between a start and an end location on a 2D
 * drawing, and queues each finished walk in the outbox. It can start a new walk, which gets fresh
 * walk and batch GUIDs, or reopen a stored action, keeping that action's GUIDs. After a recording,
 * `ValidateAndPrepareAction` checks both locations and the recording, copies metadata into the
 * post, and commits the action to the outbox. The button handlers then either start another walk
 * in the same batch or raise `OpenTransferPage` with the batch GUID. Bindable properties raise
 * change events for the labels derived from them, so the UI follows state changes.
 */
using Common.Caching.Synchronization;
using Common.Cameras;
using Common.DependencyServices;
using Common.Models;
using Common.Utilities;
using Common.ViewModels;
using Common.Views.Popups;
using RalsaRo.Geometry2D;
using MiraTro.Shared;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Models;
using Field.Service;
using Field.Utilities;
using Field.Views;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using static Common.Utilities.RecordingResult;
using Action = Field.Caching.Synchronization.CaptureSiteWalkAction;
using System.Runtime.InteropServices;
using Field.Views.Popups;

namespace Field.ViewModels
{
    public class CaptureSiteWalkViewModel : ViewModelBase
    {
        private Models.BimSelection _StartLocation;
        private Models.BimSelection _EndLocation;
        private FormattedString _RecordDetailText;

        public bool _IsProcessingRecording;
        public bool _HasProcessingFailed;
        public bool _ShowRecordDetailLabel;

        private ObservableCollection<HelpTextItem> _HelpTextItems;

        private int _HelpTextItemsAutoplayInterval = 10;
        private int _CurrentPosition;

        private string _PrimaryButtonText;
        private bool _IsFailedAction;
        private int _SiteWalksInBatch;
        private bool _ShowPrimaryButton;
        private bool _ShowSecondaryButton;
        private bool _PrimaryButtonEnabled;
        private bool _SecondaryButtonEnabled;
        private string _PendingLabel;
        private bool _ShowHelpTextItems = true;

        /// <summary>
        /// Read by key ("manufacturer", "model", "serialNumber", "firmwareVersion") in
        /// `PrepareAction`; when null those metadata fields are left as they are.
        /// </summary>
        public dynamic DeviceInfo;
        public bool OverrideFileParts;
        public bool IsFromOutbox;
        public bool HasFailedInOutboxPopUp;
        public bool IsRecordingChanged;
        public bool IsLocationChanged;
        /// <summary>
        /// Must be set before `PrepareAction` runs with `Action.IsRecordingChanged` true, since
        /// that branch reads its remaining seconds, options and state.
        /// </summary>
        public RecordingResult RecordingResult;
        public double ProcessingFileProgress;
        public string RecordingFileName;
        public string RecordingThumbnailPath;

        /// <summary>
        /// Its JSON form is written into `PostCaptureVideoWalk.MetadataJson` each time
        /// `PrepareAction` runs.
        /// </summary>
        public MiraTro.Shared.SiteWalkMetadata Metadata = new MiraTro.Shared.SiteWalkMetadata();
        /// <summary>
        /// The outbox item being edited; `RecordAnotherSiteWalkHandler` replaces it with a new
        /// action after each saved walk.
        /// </summary>
        public Action Action;

        private const int CHUNK_SIZE_MIN = 10484320;
        private const uint PROGRESS_ANIMATION_DURATION = 250;

        public readonly APP_PostCaptureSiteWalk PostCaptureVideoWalk;
        /// <summary>
        /// Identifies one walk; a stored action supplies it from its data, and a new view model
        /// makes a fresh one.
        /// </summary>
        private readonly string Guid;
        /// <summary>
        /// Shared by every walk recorded in one session: the outbox is filtered by it to count
        /// pending walks, and it is passed to the transfer page.
        /// </summary>
        public readonly string SiteWalkBatchUploadGuid;
        private List<APP_CaptureSiteWalkFilePart> FileParts;

        public Models.BimSelection StartLocation
        {
            get => _StartLocation;
            set
            {
                _StartLocation = value;
                // Mirrors the selection into the post as its location. A null value clears only
                // the selection; the post keeps its last location.
                if (value != null && PostCaptureVideoWalk != null)
                {
                    PostCaptureVideoWalk.StartCommentLocation = LocationUtilities.ToPostLocation(value);
                }
                OnPropertyChanged("StartLocationTextFormatted");
                OnPropertyChanged("ShowStartLocationLabel");
            }
        }

        public Models.BimSelection EndLocation
        {
            get => _EndLocation;
            set
            {
                _EndLocation = value;
                if (value != null && PostCaptureVideoWalk != null)
                {
                    PostCaptureVideoWalk.EndCommentLocation = LocationUtilities.ToPostLocation(value);
                }
                OnPropertyChanged("EndLocationTextFormatted");
                OnPropertyChanged("ShowEndLocationLabel");
            }
        }
        public FormattedString RecordDetailText
        {
            get => _RecordDetailText;
            set
            {
                _RecordDetailText = value;
                OnPropertyChanged("RecordDetailText");
            }
        }
        public bool IsProcessingRecording
        {
            get => _IsProcessingRecording;
            set
            {
                _IsProcessingRecording = value;
                OnPropertyChanged("IsProcessingRecording");
                OnPropertyChanged("ShowRecordingHelpText");
            }
        }
        public bool HasProcessingFailed
        {
            get => _HasProcessingFailed;
            set
            {
                _HasProcessingFailed = value;
                OnPropertyChanged("HasProcessingFailed");
                OnPropertyChanged("ShowRecordingHelpText");
            }
        }
        /// <summary>
        /// `StartLocationTextFormatted` falls back to an empty `FormattedString`, so a missing
        /// location hides the label instead of throwing.
        /// </summary>
        public bool ShowStartLocationLabel => !string.IsNullOrWhiteSpace(StartLocationTextFormatted.ToString());
        public bool ShowRecordDetailLabel
        {
            get => _ShowRecordDetailLabel;
            set
            {
                _ShowRecordDetailLabel = value;
                OnPropertyChanged("ShowRecordDetailLabel");
                OnPropertyChanged("ShowRecordingHelpText");
            }
        }

        public ObservableCollection<HelpTextItem> HelpTextItems
        {
            get => _HelpTextItems;
            set
            {
                _HelpTextItems = value;
                OnPropertyChanged("HelpTextItems");
                OnPropertyChanged("HelpTextItemCount");
            }
        }

        public int CurrentPosition
        {
            get => _CurrentPosition;
            set
            {
                _CurrentPosition = value;
                OnPropertyChanged("CurrentPosition");
            }
        }

        public int HelpTextItemsAutoplayInterval
        {
            get => _HelpTextItemsAutoplayInterval;
            set
            {
                _HelpTextItemsAutoplayInterval = value;
                OnPropertyChanged("HelpTextItemsAutoplayInterval");
            }
        }


        /// <summary>
        /// The getter returns true whatever was stored. The setter saves the choice in app
        /// settings, logs an analytics event and refreshes `DisableAutomaticConnectionText`.
        /// </summary>
        public bool IsAutomaticCameraConnectionDisabled
        {

            get => true;

            set
            {
                AppSettings.SetBoolean("DisableAutomaticCameraConnection", value);
                Analytics.TrackEvent(
                    "SiteWalk",
                    value ? "Automatic camera connection disabled" : "Automatic camera connection enabled"
                );
                OnPropertyChanged(nameof(DisableAutomaticConnectionText));
            }
        }

        public string PrimaryButtonText
        {
            get
            {
                // The getter recomputes the text on every read, so the setter only triggers a
                // refresh. The checks run in order, and an IMU error wins over every other case.
                // For example, a walk opened from the outbox without binary items reads "Transfer
                // video"; a new walk reads "Save and continue SiteWalk".
                if (Action.ErrorType == CaptureSiteWalkError.IMU)
                {
                    _PrimaryButtonText = L.T("Save changes");
                }
                else if (IsFailedAction || (IsFromOutbox && !Action.HasBinaryitems()))
                {
                    _PrimaryButtonText = L.T("Transfer video");
                }
                else if (Action.IsRecordingChanged && IsFromOutbox)
                {
                    _PrimaryButtonText = L.T("Transfer and save");
                } 
                else if (!IsFromOutbox)
                {
                    _PrimaryButtonText = L.T("Save and continue SiteWalk");
                }
                else
                {
                    _PrimaryButtonText = L.T("Save changes");
                }

                return _PrimaryButtonText;
            }
            set
            {
                _PrimaryButtonText = value;
                OnPropertyChanged("PrimaryButtonText");
            }
        }

        public bool IsFailedAction
        {
            get => _IsFailedAction;
            set
            {
                _IsFailedAction = value;
                OnPropertyChanged("IsFailedAction");
            }
        }

        public int SiteWalksInBatch
        {
            get => _SiteWalksInBatch;
            set
            {
                _SiteWalksInBatch = value;
                OnPropertyChanged("SiteWalksInBatch");
                OnPropertyChanged("PendingLabel");
            }
        }

        public bool ShowPrimaryButton
        {
            get => _ShowPrimaryButton;
            set
            {
                _ShowPrimaryButton = value;
                OnPropertyChanged("ShowPrimaryButton");
            }
        }

        public bool ShowSecondaryButton
        {
            get => _ShowSecondaryButton;
            set
            {
                _ShowSecondaryButton = value;
                OnPropertyChanged("ShowSecondaryButton");
            }
        }
        public bool PrimaryButtonEnabled
        {
            get => _PrimaryButtonEnabled;
            set
            {
                _PrimaryButtonEnabled = value;
                OnPropertyChanged("PrimaryButtonEnabled");
            }
        }

        public bool SecondaryButtonEnabled
        {
            get => _SecondaryButtonEnabled;
            set
            {
                _SecondaryButtonEnabled = value;
                OnPropertyChanged("SecondaryButtonEnabled");
            }
        }

        public string PendingLabel
        {
            get
            {
                // Rebuilt from `SiteWalksInBatch` on each read; a count of 3 gives the localized
                // form of "3 pending transfer".
                _PendingLabel = string.Format(L.T("{0} pending transfer"), SiteWalksInBatch);
                return _PendingLabel;
            }
            set
            {
                _PendingLabel = value;
                OnPropertyChanged("PendingLabel");
            }
        }

        public bool ShowHelpTextItems
        {
            get => _ShowHelpTextItems;
            set
            {
                _ShowHelpTextItems = value;
                OnPropertyChanged("ShowHelpTextItems");
            }
        }

        public ICommand SendCommand { get; set; }
        public event EventHandler<Action> RecordAnotherSiteWalk;
        public event EventHandler<(string guid, bool isFromOutbox)> OpenTransferPage;

        public ICommand SecondaryButtonCommand { get; set; }
        public ICommand PrimaryButtonCommand { get; set; }

        public FormattedString DisableAutomaticConnectionText =>
            IsAutomaticCameraConnectionDisabled
                ? L.T("Enable automatic connection")
                : L.T("Disable automatic connection");

        public FormattedString DisableCameraOnboardingText =>
            L.T("Show camera connection guide");
        public int HelpTextItemCount => HelpTextItems?.Count ?? 0;
        /// <summary>
        /// The tips show only while there is no recording detail, nothing is being processed and
        /// nothing has failed; the three setters above raise this property for that reason.
        /// </summary>
        public bool ShowRecordingHelpText =>
            !ShowRecordDetailLabel
            && !IsProcessingRecording
            && !HasProcessingFailed;
        public bool ShowEndLocationLabel => !string.IsNullOrWhiteSpace(EndLocationTextFormatted.ToString());
        public FormattedString StartLocationTextFormatted => StartLocation?.ToLocationTextFormatted("\n") ?? new FormattedString();
        public FormattedString EndLocationTextFormatted => EndLocation?.ToLocationTextFormatted("\n") ?? new FormattedString();

        /// <summary>
        /// Tested by `TransferVideosInOutboxHandler` to decide whether the walk has to be validated
        /// and saved again before it is transferred.
        /// </summary>
        public bool IsChanged => IsRecordingChanged || IsLocationChanged || IsProcessingRecording;

        /// <summary>
        /// Starts a new walk. The post is created before `StartLocation` is set, so the setter can
        /// copy the location into it. The primary button saves and starts the next walk, and the
        /// secondary button goes to the transfer page.
        /// </summary>
        public CaptureSiteWalkViewModel(Models.BimSelection selectedStartLocation)
        {
            SetupUI();
            PostCaptureVideoWalk = new APP_PostCaptureSiteWalk() { ProjectID = ProjectCache.Instance.ProjectID };
            Guid = System.Guid.NewGuid().ToString();
            SiteWalkBatchUploadGuid = System.Guid.NewGuid().ToString();
            StartLocation = selectedStartLocation;
            Action = new CaptureSiteWalkAction(ProjectCache.Instance.ProjectID, Guid, SiteWalkBatchUploadGuid);
            SecondaryButtonCommand = new ClickCommand(TransferVideosHandler);
            PrimaryButtonCommand = new ClickCommand(RecordAnotherSiteWalkHandler);
        }

        /// <summary>
        /// Reopens a stored action and rebuilds the locations, metadata and duration text from its
        /// post data. Only an IMU-failed action that is not opened from the outbox gets the update
        /// handler. No secondary command is set, so `SetVideoRecorded` keeps that button hidden.
        /// </summary>
        public CaptureSiteWalkViewModel(Action action, bool isFromOutbox)
        {
            SetupUI();
            Action = action;
            SiteWalkBatchUploadGuid = action.SiteWalkBatchUploadGuid;
            PostCaptureVideoWalk = action.Data;
            StartLocation = BimSelection.From(action.Data.StartCommentLocation);
            EndLocation = BimSelection.From(action.Data.EndCommentLocation);
            Guid = action.Data.Guid;
            Metadata = CaptureUtilities.GetMetadata(action.Data);
            RecordDetailText = action.AuxiliaryData?.RecordingDuration;
            IsFromOutbox = isFromOutbox;

            if (Action.ErrorType == CaptureSiteWalkError.IMU && !IsFromOutbox)
            {
                PrimaryButtonCommand = new ClickCommand(UpdateFailedVideoHandler);
            }
            else
            {
                PrimaryButtonCommand = new ClickCommand(TransferVideosInOutboxHandler);   
            }
            ShowRecordDetailLabel = true;
            ShowPrimaryButton = true;
            DisableHelpTextItems();

            ShowSecondaryButton = false;
            // Cleared here so that a stored action counts as a changed recording again only after
            // a new one is made.
            Action.IsRecordingChanged = false;
            UpdateSiteWalksInBatch();
        }

        /// <summary>
        /// Called once a recording exists or a stored walk is shown; an interval of 0 stops the
        /// tips from cycling.
        /// </summary>
        public void DisableHelpTextItems()
        {
            ShowHelpTextItems = false;
            HelpTextItemsAutoplayInterval = 0;
        }

        private void SetupUI()
        {
            PageTitle = L.T("SiteWalk");
            HelpTextItems = GetHelpTextItems();
            OnPropertyChanged("IsProcessingRecording");
        }

        public void SetVideoRecorded(int recordingDurationInSeconds)
        {
            HasProcessingFailed = false;
            ShowRecordDetailLabel = true;
            IsProcessingRecording = false;
            // Formatted as minutes and seconds: 75 seconds gives "01:15". Only the minutes part of
            // the span is used, so 3600 seconds would show "00:00".
            RecordDetailText = L.T(TimeSpan.FromSeconds(recordingDurationInSeconds).ToString(@"mm\:ss"));
            // A recorded walk can be saved: the buttons take the tips' place. Only a new walk has
            // the transfer button; a stored walk reopened to be fixed has no next walk.
            ShowPrimaryButton = true;
            ShowSecondaryButton = SecondaryButtonCommand != null;
            DisableHelpTextItems();
            OnPropertyChanged("PendingLabel");
            OnPropertyChanged("PrimaryButtonText");
        }

        private void UpdateSiteWalksInBatch()
        {
            // Counts the outbox actions in this batch, including walks saved earlier in the
            // session; `PendingLabel` changes with it.
            SiteWalksInBatch = Outbox<CaptureSiteWalkAction>.Instance.GetActions(x => x.SiteWalkBatchUploadGuid == SiteWalkBatchUploadGuid).Count;
        }

        /// <summary>
        /// Returns true only after the action has been committed to the outbox. Each failed check
        /// shows an alert and returns false. Unexpected exceptions are reported and rethrown to the
        /// caller.
        /// </summary>
        public async Task<bool> ValidateAndPrepareAction()
        {
            try
            {
                // While a recording is still processing, no other check runs.
                if (IsProcessingRecording)
                {
                    AppUtils.DisplayAlert(null, L.T("The file is processing. Try again later."));
                    return false;
                }
                var missingFields = new List<string>();

                if (StartLocation == null)
                {
                    missingFields.Add(L.T("Start location"));
                }

                // A recording also counts as missing when the action holds no download
                // information, even if a duration text is shown.
                if (RecordDetailText == null || !Action.HasDownloadInformation())
                {
                    missingFields.Add(L.T("Recording (noun)"));
                }

                if (EndLocation == null)
                {
                    missingFields.Add(L.T("End location"));
                }

                if (missingFields.Any())
                {
                    // All missing fields are listed in one alert, for example "• Start location"
                    // and "• End location" on separate lines when both are absent.
                    var message = L.T("The following fields are required") + "\n\n" + "• " + string.Join("\n• ", missingFields);

                    await Navigation.DisplayAlert(L.T("Missing fields"), message, L.T("OK"));
                    return false;
                }
                // These checks run only after the null checks above have passed, so both
                // selections are non-null here.
                if (!IsValidLocation(StartLocation))
                {
                    await Navigation.DisplayAlert(
                        L.T("Invalid start location"),
                        L.T("The location must be on a placed drawing in 2D."),
                        L.T("OK")
                    );
                    return false;
                }

                if (!IsValidLocation(EndLocation))
                {
                    await Navigation.DisplayAlert(
                        L.T("Invalid end location"),
                        L.T("The location must be on a placed drawing in 2D."),
                        L.T("OK")
                    );
                    return false;
                }

                // The drawings are compared by `ExternalID` only.
                if (!AreBothLocationsOnSameDrawing(StartLocation, EndLocation))
                {
                    await Navigation.DisplayAlert(
                        L.T("Invalid locations"),
                        L.T("Both locations must be on the same drawing."),
                        L.T("OK")
                    );
                    return false;
                }

                PrepareAction();
                return true;
            }
            catch (Exception e)
            {
                CrashReporting.ReportError(e);
                throw;
            }
        }

        /// <summary>
        /// Returns the screen to the no-recording state, which brings `ShowRecordingHelpText` back.
        /// It does not touch the outbox.
        /// </summary>
        public void ResetRecording()
        {
            HasProcessingFailed = false;
            IsProcessingRecording = false;
            RecordDetailText = null;
            Metadata.FileCreationTime = null;
        }

        void PrepareAction()
        {
            // Recording details are copied only for a new recording, so re-saving a stored walk
            // with only changed locations keeps its earlier metadata.
            if (Action.IsRecordingChanged)
            {
                Metadata.IsStitched = "true";
                Metadata.RemainingVideoSecondsOnCamera = RecordingResult.RemainingVideoSeconds.ToString();
                // Joins the part file names with commas, for example "a.mp4,b.mp4"; with no parts
                // the result is an empty string.
                Metadata.FilesForProcessing = string.Join(",", (PostCaptureVideoWalk.FileParts?.Select(filePart => filePart.FileName) ?? Array.Empty<string>()));
                Metadata.Options = RecordingResult.AllOptions.options;
                Metadata.State = RecordingResult.State;
                Metadata.DeviceOS = Device.RuntimePlatform;
                Metadata.AppVersion = VersionCheckBase.AppVersion;
                if (DeviceInfo != null)
                {
                    Metadata.Manufacturer = DeviceInfo["manufacturer"];
                    Metadata.ModelName = DeviceInfo["model"];
                    Metadata.SerialNumber = DeviceInfo["serialNumber"];
                    Metadata.FirmwareVersion = DeviceInfo["firmwareVersion"];
                }
            }

            // Serialized after the updates above, so the post carries the current metadata.
            PostCaptureVideoWalk.MetadataJson = Metadata.SerializeToJson();


            Action.SetPostSiteWalkItem(PostCaptureVideoWalk);
            Action.AuxiliaryData = new CaptureSiteWalkAuxiliaryData
            {
                RecordingDuration = RecordDetailText?.ToString(),
                OverrideFileParts = OverrideFileParts,
            };
            // Committing stores the post, the duration text and the `OverrideFileParts` flag
            // together as one outbox action.
            Outbox<CaptureSiteWalkAction>.Instance.CommitAction(Action);
        }

        /// <summary>
        /// A location is valid only for the wall or non-wall type, on a placed level, and only when
        /// its drawing is mapped or its level is cut; all other cases return false.
        /// </summary>
        private bool IsValidLocation(BimSelection selection)
        {
            if ((selection.LocationType == LocationType.Wall || selection.LocationType == LocationType.NonWall))
            {
                if (selection.Level != null && selection.Level.IsPlaced())
                {
                    return selection.IsDrawingMapped || selection.IsLevelCut;
                }
            }
            return false;
        }

        private bool AreBothLocationsOnSameDrawing(BimSelection startLocation, BimSelection endLocation)
        {
            return startLocation.BimDrawing.ExternalID == endLocation.BimDrawing.ExternalID;
        }


        /// <summary>
        /// Measures the distance between the two 2D targets using the start selection. For example,
        /// a distance of 9.5 fails and 10 passes.
        /// </summary>
        private bool AreSelectedLocationsSufficientlySeparated(BimSelection startLocation, BimSelection endLocation)
        {
            var refLocation = startLocation;
            var startLocation2D = startLocation.Target2D.Value;
            var endLocation2D = endLocation.Target2D.Value;
            var distance = refLocation.GetDistance(startLocation2D, endLocation2D);
            return distance >= 10d;
        }

        public ObservableCollection<HelpTextItem> GetHelpTextItems()
        {
            // Both bounds come from localized settings with fallbacks of 15 and 300, and
            // `int.Parse` throws on a non-numeric value. The limit is divided as an integer, so
            // 300 gives 5 minutes and 330 also gives 5.
            var durationText = string.Format(
                L.T("The video must be between {0} seconds and {1} minutes long."),
                int.Parse(L.T("calbedex_app_sitewalk_recording_duration_minimum", "15")),
                int.Parse(L.T("calbedex_app_sitewalk_recording_duration_limit", "300")) / 60
            );
            var items = new ObservableCollection<HelpTextItem>
            {
                new HelpTextItem
                {
                    Header = L.T("Start and finish"),
                    Text = L.T("Choose easily recognizable places on the drawings (e.g. doorways) that are at least 10 meters apart."),
                    Image = "SiteWalkDistance.png",

                },
                new HelpTextItem
                {
                    Header = L.T("Avoid darkness"),
                    Text = L.T("Turn on lights if possible."),
                    Image = "SiteWalkLightOn.png",
                },
                new HelpTextItem
                {
                    Header = L.T("Stay on the same floor"),
                    Text = L.T("Only record one floor per video."),
                    Image = "SiteWalkNoStairs.png",
                },
                new HelpTextItem
                {
                    Header = L.T("Duration"),
                    Text = durationText,
                    Image = "SiteWalkDurationGeneric.png",
                },
                new HelpTextItem
                {
                    Header = L.T("Charge the camera"),
                    Text = L.T("Avoid running out of battery while recording."),
                    Image = "SiteWalkChargeBattery.png",
                }
            };

            return items;
        }

        /// <summary>
        /// Returns null without trying to connect when the phone is on a named Wi-Fi network that
        /// is neither "&lt;unknown ssid&gt;" nor contains "THETA" in any letter case.
        /// </summary>
        public async Task<Camera360?> GetExistingCameraConnection()
        {
            var wifiManager = DependencyService.Get<IWiFiManager>();
            var ssid = await wifiManager.GetCurrentWifiSsid();
            // An empty or whitespace SSID still leads to a connection attempt, as does "<unknown
            // ssid>"; a network named "Office" does not.
            if (!string.IsNullOrWhiteSpace(ssid) && !ssid.Equals("<unknown ssid>") && !ssid.ToUpper().Contains("THETA")) {
                return null;
            }

            return await TryConnectingToCamera();
        }

        /// <summary>
        /// Shows a loading popup while it looks for the camera. The popup is hidden once
        /// `TryGetCamera` returns; a null result means no camera was found.
        /// </summary>
        private static async Task<Camera360?> TryConnectingToCamera()
        {
            await LoadingPopup.Show(L.T("Trying to connect..."));
            var oscClient = new SharedOscClient(Camera360.YI);
            var camera = await oscClient.TryGetCamera();
            LoadingPopup.Hide();
            return camera;
        }

        /// <summary>
        /// The camera is found over Bluetooth LE, which needs the location permission; it is asked
        /// for when missing, and a refusal is explained with a way to the settings.
        /// </summary>
        public async void CheckLocationBluetooth()
        {
            if (await PermissionUtil.HasLocationAccess())
                return;

            if (!await PermissionUtil.RequestPermission(Permission.Location))
                PermissionUtil.ShowPermissionDeniedAlert(Permission.Location);
        }

        /// <summary>
        /// Unlike `CheckLocationBluetooth`, it only reports whether access is present and never
        /// asks the user.
        /// </summary>
        public async Task<bool> HasRequiredPermissionForAutoConnecting()
        {
            return await PermissionUtil.HasLocationAccess(true);
        }

        /// <summary>
        /// Bound to the primary button of a reopened walk. An unchanged walk goes straight to the
        /// transfer page; a changed one must pass validation first.
        /// </summary>
        public async void TransferVideosInOutboxHandler()
        {
            if (IsChanged)
            {
                // The old files are dropped and processing is disabled, then the action is saved
                // before validation. The stored action stays in that state even if validation then
                // fails.
                if (IsRecordingChanged)
                {
                    Action.DeleteActionFolder();
                    Action.DisableProcessing = true;
                    Outbox<CaptureSiteWalkAction>.Instance.CommitAction(Action);
                }

                if (await ValidateAndPrepareAction())
                {
                    OpenTransferPage?.Invoke(this, (guid: SiteWalkBatchUploadGuid, isFromOutbox: IsFromOutbox));
                }   
            }
            else
            {
                OpenTransferPage?.Invoke(this, (guid: SiteWalkBatchUploadGuid, isFromOutbox: IsFromOutbox));
            }
            
        }
        
        /// <summary>
        /// Bound to the secondary button of a new walk. A pending recording that has not been saved
        /// must be kept or discarded before the transfer page opens.
        /// </summary>
        public void TransferVideosHandler()
        {
            if (IsRecordingChanged)
            {
                DependencyServiceFactory.AppUtils.DisplayAlert(
                    L.T("Incomplete SiteWalk"),
                    L.T("Do you want to cancel and finish the current SiteWalk or proceed without it?"),
                    new AlertButton(L.T("Cancel"), AlertButton.Type.Cancel,() =>
                    {
                        return;
                    }),
                    new AlertButton(L.T("Discard"), AlertButton.Type.Destructive,async () =>
                    {
                        ResetRecording();
                        
                        ((IOutbox)Outbox<CaptureSiteWalkAction>.Instance).DeleteAction(Action.ObjectGuid, false);
                        // `SiteWalksInBatch` is not recounted after the delete. It still holds the
                        // count from the last saved walk, which stays 0 if no walk in this session
                        // has been saved.
                        if (SiteWalksInBatch > 0)
                        {
                            OpenTransferPage?.Invoke(this, (guid: SiteWalkBatchUploadGuid, isFromOutbox: IsFromOutbox));
                        }
                        else
                        {
                            await Navigation.PopModalAsync();
                        }
                        
                        return;
                    })
                );
            }
            else
            {
                OpenTransferPage?.Invoke(this, (guid: SiteWalkBatchUploadGuid, isFromOutbox: IsFromOutbox));
            }
        }

        /// <summary>
        /// After a successful save it moves to a fresh action in the same batch and clears the
        /// recording. Listeners of `RecordAnotherSiteWalk` receive the new action, and the transfer
        /// button is enabled.
        /// </summary>
        public async void RecordAnotherSiteWalkHandler()
        {
            if (await ValidateAndPrepareAction())
            {
                IsLocationChanged = true;
                var newGuid = System.Guid.NewGuid().ToString();
                Action = new CaptureSiteWalkAction(ProjectCache.Instance.ProjectID, newGuid, SiteWalkBatchUploadGuid);
                ResetRecording();
                UpdateSiteWalksInBatch();
                RecordAnotherSiteWalk?.Invoke(this, Action);
                SecondaryButtonEnabled = true;
            }
        }

        /// <summary>
        /// Used only for an IMU-failed walk opened outside the outbox. When a new recording exists
        /// and the action still has an error, the error is cleared, the recording is marked
        /// changed, and the action is saved with a message before the modal closes. Otherwise the
        /// modal closes without saving.
        /// </summary>
        public async void UpdateFailedVideoHandler()
        {
            if (IsRecordingChanged)
            {
                if (Action.ErrorType != null)
                {
                    Action.IsRecordingChanged = true;
                    Action.ErrorType = null;
                    Action.DisableProcessingMessage = L.T("Video not transferred.");
                    Outbox<CaptureSiteWalkAction>.Instance.CommitAction(Action);
                    await Navigation.PopModalAsync();
                    return;
                }
            }
            await Navigation.PopModalAsync();
        }

        /// <summary>
        /// When the video will not be processed, its FPS must match the `_frameRate` the camera
        /// reports in its file format options, for example 30 against 30. When it will be
        /// processed, any FPS passes.
        /// </summary>
        public bool IsVideoFPSValid(RecordingResult recordingResult)
        {
            if (!CaptureUtilities.ShouldProcessVideo(recordingResult.VideoFps))
            {
                var frameRate = recordingResult.AllOptions["options"]["fileFormat"]["_frameRate"] as JToken;
                var videoFPS = frameRate.Value<int>();

                return recordingResult.VideoFps == videoFPS;
            }
            else
            {
                return true;
            }
        }

        public bool IsVideoLengthValid(RecordingResult recordingResult)
        {
            // A 10-second margin is added to the limit. With the default of 300, a 309-second
            // recording passes and a 310-second one fails.
            var buffer = 10;
            var maximumRecordingLength = int.Parse(L.T("calbedex_app_sitewalk_recording_duration_limit", "300")) + buffer;
            return recordingResult.RecordingDurationInSeconds < maximumRecordingLength;
        }
    }
}
