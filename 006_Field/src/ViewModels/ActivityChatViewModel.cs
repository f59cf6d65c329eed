/*
 * Runs an activity's chat: it loads comments grouped by day and flattens them into list items. It
 * sends new comments with attachments and chosen notification recipients. It also tracks a
 * ChatMode that sets the status bar text, colour and editor placeholder. One constructor starts in
 * a given mode, the other in roadblock-update mode for a given roadblock. After a successful send,
 * the draft, attachments, roadblock IDs and recipient choices are reset to a plain new comment.
 * MessagesLoaded and RoadblocksChanged let the page react after loads and roadblock changes.
 */
using Common.DependencyServices;
using Common.Models;
using Common.Utilities;
using Common.ViewModels;
using Field.Models;
using Field.Service;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Field.Services;
using Field.ModuleFileStore.Utilities;

namespace Field.ViewModels
{
    public class ActivityChatViewModel : ViewModelBase
    {
        #region Constructors

        /// <summary>
        /// Restores an unsent draft: text longer than TEXTLIMIT is refused by the TextToSend setter
        /// with an alert. UpdateVisibility then pushes the starting mode to the bindings.
        /// </summary>
        public ActivityChatViewModel(int activityID, ChatMode mode, string unsentText, List<APP_ActivityFile> unsentAttachments)
        {
            ActivityID = activityID;
            Mode = mode;
            if (unsentText != null)
            {
                TextToSend = unsentText;
            }
            if (unsentAttachments?.Count > 0)
            {
                AddAttachments(unsentAttachments);
            }

            SetupViewModel();
            UpdateVisibility();
        }

        /// <summary>
        /// Restores the draft in the same way, then StartUpdatingRoadblock puts the chat into
        /// RoadblockUpdate mode for the given roadblock.
        /// </summary>
        public ActivityChatViewModel(int activityID, int projectRoadblockID, int roadblockID, string unsentText, List<APP_ActivityFile> unsentAttachments)
        {
            ActivityID = activityID;
            if (unsentText != null)
            {
                TextToSend = unsentText;
            }
            if (unsentAttachments?.Count > 0)
            {
                AddAttachments(unsentAttachments);
            }

            SetupViewModel();
            StartUpdatingRoadblock(projectRoadblockID, roadblockID);
        }

        private void SetupViewModel()
        {
            // After a reload, roadblock-update mode is entered again when both roadblock IDs are
            // positive, which also clears recipient choices. Otherwise the current mode is only
            // announced again.
            RefreshCommand = new Command(async () =>
            {
                await LoadChatMessages();
                if(ProjectRoadblockID > 0 && RoadblockID > 0)
                {
                    StartUpdatingRoadblock(ProjectRoadblockID, RoadblockID);
                }
                else
                {
                    UpdateVisibility();
                }
            });
        }

        #endregion Constructor(s)

        #region Properties

        public const int TEXTLIMIT = 200;
        public readonly int ActivityID;
        /// <summary>
        /// Shown to the user after '#' in the status bar. Zero means no roadblock.
        /// </summary>
        public int ProjectRoadblockID;
        /// <summary>
        /// Sent with the comment and used to mark that roadblock's messages as closed. Zero means
        /// no roadblock.
        /// </summary>
        public int RoadblockID;
        string _RecipientText = L.T("Choose");
        bool _SendButtonEnabled = true;
        string _TextToSend;
        bool _RoadblockButtonSelected;
        bool _CloseRoadblockButtonSelected;
        APP_ActivityItemNotificationData _NotificationData;
        List<APP_ActivityFile> _Attachments = new List<APP_ActivityFile>();
        ChatMode _Mode;

        public string RecipientText
        {
            get { return _RecipientText; }
            set
            {
                _RecipientText = value;
                OnPropertyChanged(nameof(RecipientText));
            }
        }

        public string TextToSend
        {
            get { return _TextToSend; }
            set
            {
                // Null or up to 200 characters is stored. Longer text brings up an alert and keeps
                // the previous text, but the change is still announced so the bound editor falls
                // back to the stored value. For example, pasting 201 characters leaves the old
                // draft in place.
                if ((value == null) || (value.Length <= TEXTLIMIT))
                {
                    _TextToSend = value;
                }
                else
                {
                    AppUtils.DisplayAlert(L.T("The message is too long"), L.T("The message must not be longer than 200 characters."));
                }

                OnPropertyChanged(nameof(TextToSend));
            }
        }

        public bool SendButtonEnabled
        {
            get
            {
                return _SendButtonEnabled;
            }
            set
            {
                _SendButtonEnabled = value;
                OnPropertyChanged(nameof(SendButtonEnabled));
            }
        }

        public bool RoadblockButtonSelected
        {
            get { return _RoadblockButtonSelected; }
            set
            {
                _RoadblockButtonSelected = value;
                OnPropertyChanged(nameof(RoadblockButtonSelected));

                // Selecting the roadblock button also selects the first management recipient, and
                // deselecting it deselects that recipient, before the mode switches between
                // NewRoadblock and NewComment.
                SetManagementRecipient(value);

                Mode = RoadblockButtonSelected ? ChatMode.NewRoadblock : ChatMode.NewComment;
            }
        }

        public bool CloseRoadblockButtonSelected
        {
            get { return _CloseRoadblockButtonSelected; }
            set
            {
                _CloseRoadblockButtonSelected = value;
                OnPropertyChanged(nameof(CloseRoadblockButtonSelected));

                // Toggling between CompletingRoadblock and RoadblockUpdate decides whether the
                // next send closes the roadblock.
                Mode = CloseRoadblockButtonSelected ? ChatMode.CompletingRoadblock : ChatMode.RoadblockUpdate;
            }
        }

        public ObservableCollection<ChatListItem> ChatListItems { get; set; } = new ObservableCollection<ChatListItem>();

        public List<APP_ActivityFile> Attachments
        {
            get { return _Attachments; }
            set
            {
                _Attachments = value;
                OnPropertyChanged(nameof(Attachments));
            }
        }

        /// <summary>
        /// None reads like NewComment. Both roadblock modes append the project roadblock number,
        /// for example "#12" for ID 12. Enum values not listed here throw.
        /// </summary>
        public string StatusBarMessage
        {
            get
            {
                switch (Mode)
                {
                    case ChatMode.None:
                    case ChatMode.NewComment:
                        return L.T("New comment");
                    case ChatMode.NewRoadblock:
                        return L.T("New roadblock");
                    case ChatMode.RoadblockUpdate:
                        return $"{L.T("Update roadblock")} #{ProjectRoadblockID}";
                    case ChatMode.CompletingRoadblock:
                        return $"{L.T("Remove roadblock")} #{ProjectRoadblockID}";
                    default:
                        throw new InvalidEnumArgumentException("StatusBarMessage case not handled");
                }
            }
        }

        public string EditorPlaceholder
        {
            get
            {
                switch (Mode)
                {
                    case ChatMode.None:
                    case ChatMode.NewComment:
                        return L.T("Write a comment");
                    case ChatMode.NewRoadblock:
                        return L.T("Describe the roadblock");
                    case ChatMode.RoadblockUpdate:
                    case ChatMode.CompletingRoadblock:
                        return L.T("Add comment to roadblock");
                    default:
                        throw new InvalidEnumArgumentException("EditorPlaceholder case not handled");
                }
            }
        }

        public Color StatusBarBackgroundColor
        {
            get
            {
                switch (Mode)
                {
                    case ChatMode.None:
                    case ChatMode.NewComment:
                        return CalbedexColors.GrayLight;
                    case ChatMode.NewRoadblock:
                    case ChatMode.RoadblockUpdate:
                        return CalbedexColors.Red;
                    case ChatMode.CompletingRoadblock:
                        return CalbedexColors.Green;
                    default:
                        throw new InvalidEnumArgumentException("StatusBarBackgroundColor case not handled");
                }
            }
        }

        /// <summary>
        /// The setter announces every mode-derived property; Mode itself is announced only by
        /// UpdateVisibility.
        /// </summary>
        public ChatMode Mode
        {
            get
            {
                return _Mode;
            }
            set
            {
                _Mode = value;
                OnPropertyChanged(nameof(StatusBarBackgroundColor));
                OnPropertyChanged(nameof(StatusBarMessage));
                OnPropertyChanged(nameof(EditorPlaceholder));
                OnPropertyChanged(nameof(IsUpdatingRoadblock));
            }
        }

        public bool IsNewRoadblockComment => Mode == ChatMode.NewRoadblock;

        public bool IsClosingRoadblockComment => Mode == ChatMode.CompletingRoadblock;

        public bool IsUpdatingRoadblock => Mode == ChatMode.RoadblockUpdate || Mode == ChatMode.CompletingRoadblock;
        /// <summary>
        /// Setting this rebuilds RecipientText from the management entries; no change is raised for
        /// NotificationData itself.
        /// </summary>
        public APP_ActivityItemNotificationData NotificationData
        {
            get { return _NotificationData; }
            set
            {
                _NotificationData = value;
                UpdateRecipientText();
            }
        }

        #endregion Properties

        #region Events

        public event EventHandler MessagesLoaded;

        public event EventHandler RoadblocksChanged;

        #endregion Events

        #region API

        /// <summary>
        /// MessagesLoaded is raised before the new notification data is assigned, so handlers see
        /// the new messages while recipients still hold the old data. On failure, no-data stays set
        /// and the error is reported; busy is cleared either way.
        /// </summary>
        public async Task LoadChatMessages()
        {
            IsBusy = NoData = true;
            SetStatusChanged();

            try
            {
                var response = await WS.Field.GetActivityChatDataAsync(ActivityID);
                var viewActivityChat = response.Value;
                SetChatListItems(viewActivityChat.ActivityComments);

                MessagesLoaded?.Invoke(this, EventArgs.Empty);

                NotificationData = viewActivityChat.NotificationData;

                NoData = false;
            }
            catch (Exception e)
            {
                NoData = true;
                UpdateNoData(false, false);
                CrashReporting.ReportError(e);
            }
            finally
            {
                IsBusy = false;
                SetStatusChanged();
            }
        }

        /// <summary>
        /// Sends nothing and returns false when the text is blank and there are no attachments. The
        /// send button is turned off during the request. The roadblock flags follow Mode:
        /// NewRoadblock adds a roadblock and CompletingRoadblock removes the one in RoadblockID. On
        /// failure the draft is kept, the button is turned back on and false is returned.
        /// </summary>
        public async Task<bool> SendMessage()
        {
            if (!string.IsNullOrWhiteSpace(TextToSend) || Attachments.Count > 0)
            {
                SendButtonEnabled = false;
                var postComment = new APP_PostActivityComment
                {
                    ActivityID = ActivityID,
                    AddRoadBlock = IsNewRoadblockComment,
                    RemoveRoadBlock = IsClosingRoadblockComment,
                    RoadblockId = RoadblockID,
                    Comment = TextToSend,
                    Files = RemoveUnnecessaryFields(Attachments),
                    Notifications = NotificationData
                };

                APP_ViewActivityComment activityComment;

                try
                {
                    var response = await WS.Field.AddCommentToActivityAsync(postComment);
                    activityComment = response.Value;

                    var chatListItem = new ChatListItem();

                    // Only the local time in short-time format is shown for the user's own new
                    // comment, matching how own comments are shown on load.
                    chatListItem.DetailText = $"{activityComment.CreatedTime.ToLocalTime():t}";
                    chatListItem.Comment = activityComment;

                    ChatListItems.Add(chatListItem);
                }
                catch (Exception e)
                {
                    CrashReporting.ReportError(e);
                    SendButtonEnabled = true;
                    return false;
                }

                OnPropertyChanged(nameof(ChatListItems));

                // This must run before ResetChat, which sets RoadblockID to zero and switches the
                // mode to NewComment.
                if (IsClosingRoadblockComment)
                {
                    SetRoadblocksAsClosed(RoadblockID);
                }
                if (IsClosingRoadblockComment || IsNewRoadblockComment)
                {
                    RoadblocksChanged?.Invoke(this, EventArgs.Empty);
                }

                ResetChat();
                SendButtonEnabled = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gallery photos carry their bytes. A blank caption is replaced by the file's Guid
        /// followed by its extension, so the file always has a name.
        /// </summary>
        public void AddAttachments(List<PhotoFile> documentFiles)
        {
            var tempAttachments = documentFiles.Select(documentFile =>
                new APP_ActivityFile
                {
                    URL = documentFile.OriginalPath,
                    ThumbnailURL = documentFile.ThumbnailPath,
                    FileName = string.IsNullOrWhiteSpace(documentFile.Caption) ? documentFile.Guid + documentFile.FileExtension : documentFile.Caption,
                    Extension = documentFile.FileExtension,
                    Data = documentFile.FileBytes
                }).ToList();

            AddAttachments(tempAttachments);
        }

        /// <summary>
        /// File-store documents carry no bytes. AreaFileRevisionID is taken when Data is a
        /// FileStoreAttachment and is null otherwise.
        /// </summary>
        public void AddAttachmentsFromBox(List<DocumentFile> documentFiles)
        {
            var tempAttachments = documentFiles.Select(documentFile =>
                new APP_ActivityFile
                {
                    URL = documentFile.OriginalPath,
                    ThumbnailURL = documentFile.ThumbnailPath,
                    FileName = documentFile.Caption,
                    Extension = documentFile.FileExtension,
                    AreaFileRevisionID = ((documentFile.Data as FileStoreAttachment)?.AreaFileRevisionID)
                }).ToList();

            AddAttachments(tempAttachments);
        }

        #endregion API

        #region Helpers

        /// <summary>
        /// Only the first management entry is touched; other recipients keep their choice. Nothing
        /// happens when no management list is loaded.
        /// </summary>
        public void SetManagementRecipient(bool notify)
        {
            if (NotificationData?.Management.Count > 0)
            {
                NotificationData.Management.First().IsSelected = notify;
                UpdateRecipientText();
            }
        }

        void UpdateVisibility()
        {
            OnPropertyChanged(nameof(Mode));
            OnPropertyChanged(nameof(StatusBarMessage));
            OnPropertyChanged(nameof(EditorPlaceholder));
            OnPropertyChanged(nameof(IsUpdatingRoadblock));
            OnPropertyChanged(nameof(StatusBarBackgroundColor));
        }

        /// <summary>
        /// Only selected management entries are listed, not previous or next crews. For example,
        /// two selected names become "name1, name2", and none gives the localized "Choose".
        /// </summary>
        void UpdateRecipientText()
        {
            var recipients = NotificationData.Management.Where(crew => crew.IsSelected).Select(crew => crew.Name).ToList();
            RecipientText = (recipients.Count > 0) ? string.Join(", ", recipients) : L.T("Choose");
        }

        /// <summary>
        /// Each day group gives a header item with a month-and-day timestamp, followed by one item
        /// per comment. Change entries become status lines. Comments by others get the author's
        /// name before the time. Other comment types give an empty item. The whole collection is
        /// replaced and announced.
        /// </summary>
        void SetChatListItems(List<APP_ViewActivityComments> viewComments)
        {
            var listItems = new ObservableCollection<ChatListItem>();

            foreach (var activityComments in viewComments)
            {
                listItems.Add(new ChatListItem
                {
                    IsTimeStamp = true,
                    TimestampText = $"{activityComments.TimeStamp:M}"
                });

                foreach (var activityComment in activityComments.ActivityComments)
                {
                    var chatListItem = new ChatListItem();

                    if (activityComment.Type == APP_ActivityCommentTypeEnum.Change)
                    {
                        chatListItem.IsStatusChange = true;
                        chatListItem.StatusText = activityComment.Content;
                    }
                    else if (activityComment.Type == APP_ActivityCommentTypeEnum.Comment)
                    {
                        if (!activityComment.IsOwnComment)
                        {
                            chatListItem.DetailText = activityComment.Username + " " + $"{activityComment.CreatedTime.ToLocalTime():t}";
                        }
                        else
                        {
                            chatListItem.DetailText = $"{activityComment.CreatedTime.ToLocalTime():t}";
                        }

                        chatListItem.Comment = activityComment;
                    }

                    listItems.Add(chatListItem);
                }
            }

            ChatListItems = listItems;
            OnPropertyChanged(nameof(ChatListItems));
        }

        void SetRoadblocksAsClosed(int roadblockId)
        {
            foreach (var item in ChatListItems)
            {
                // Items without a comment, such as headers and status lines, are skipped by the
                // null check.
                if (item.Comment?.RoadblockId == roadblockId)
                {
                    item.Comment.RoadblockIsActive = false;
                }
            }

            // The collection is replaced with a copy and announced so the bound list re-reads the
            // changed items.
            ChatListItems = new ObservableCollection<ChatListItem>(ChatListItems);

            OnPropertyChanged(nameof(ChatListItems));
        }

        /// <summary>
        /// Builds what goes to the server without changing Attachments. File-store items send only
        /// their revision ID, and other items send their name and bytes. URL, thumbnail and
        /// extension are left out.
        /// </summary>
        List<APP_ActivityFile> RemoveUnnecessaryFields(List<APP_ActivityFile> attachments)
        {
            return attachments.Select(attachment => 
            {
                if(attachment.AreaFileRevisionID != null)
                {
                    return new APP_ActivityFile() { AreaFileRevisionID = attachment.AreaFileRevisionID };
                }
                else
                {
                    return new APP_ActivityFile() { FileName = attachment.FileName, Data = attachment.Data };
                }
            }).ToList();
        }

        /// <summary>
        /// Clearing the roadblock buttons runs their setters, which deselect the first management
        /// recipient and change the mode for a moment. The IDs and recipients are then cleared, and
        /// Mode is set to NewComment last. When notification data exists, ResetRecipients puts
        /// "Choose" back into the RecipientText that was just emptied.
        /// </summary>
        void ResetChat()
        {
            TextToSend = RecipientText = string.Empty;
            RoadblockButtonSelected = CloseRoadblockButtonSelected = false;
            ProjectRoadblockID = 0;
            RoadblockID = 0;
            Attachments = new List<APP_ActivityFile>();
            ResetRecipients();
            Mode = ChatMode.NewComment;
        }

        /// <summary>
        /// Clearing both button flags passes through NewComment and RoadblockUpdate, and Mode is
        /// then set to RoadblockUpdate explicitly. Recipient choices are cleared before the final
        /// announcement.
        /// </summary>
        public void StartUpdatingRoadblock(int projectRoadblockID, int roadblockID)
        {
            ProjectRoadblockID = projectRoadblockID;
            RoadblockID = roadblockID;
            RoadblockButtonSelected = false;
            CloseRoadblockButtonSelected = false;
            Mode = ChatMode.RoadblockUpdate;
            ResetRecipients();
            UpdateVisibility();
        }

        /// <summary>
        /// Clears selections in all three crew groups, then rebuilds the recipient text. Does
        /// nothing before notification data has loaded.
        /// </summary>
        void ResetRecipients()
        {
            if (NotificationData == null)
            {
                return;
            }

            foreach (var crew in NotificationData.PreviousCrews)
            {
                crew.IsSelected = false;
            }

            foreach (var crew in NotificationData.NextCrews)
            {
                crew.IsSelected = false;
            }

            foreach (var crew in NotificationData.Management)
            {
                crew.IsSelected = false;
            }

            UpdateRecipientText();
        }

        /// <summary>
        /// Builds a new list so the Attachments setter raises a change. New files are added at the
        /// end, with no check for duplicates.
        /// </summary>
        void AddAttachments(List<APP_ActivityFile> newAttachments)
        {
            List<APP_ActivityFile> tempAttachments = new List<APP_ActivityFile>(Attachments);
            tempAttachments.AddRange(newAttachments);
            Attachments = tempAttachments;
        }

        #endregion Helpers
    }
}
