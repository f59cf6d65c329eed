/*
 * Drives the editing of one checklist, whose checklist and template live on the ChecklistManager
 * and are read through it. Either constructor starts LoadAsync without awaiting it. Once both are
 * loaded, LoadAsync builds the manager's ChecklistPhotos from the attachment and photo items, sets
 * IsReady and calls OnDataReady. Item edits go through UpdateItem, which marks the item as changed
 * and writes a recovery copy. Save runs only when the view model is ready and not busy: it
 * validates, writes the attachments back into Checklist.Items, passes the checklist to the
 * subclass's AddToOutbox, clears IsChanged and raises Saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Common.Caching;
using Common.Controls;
using Common.DependencyServices;
using Common.Utilities;
using Common.ViewModels;
using Xamarin.Forms;

namespace Common.Models.Checklist
{
    /// <summary>
    /// Filling in a checklist: loads template and checklist through the ChecklistManager, keeps
    /// the attachments of its items (ChecklistPhotos of the manager) while it is edited, checks
    /// the required fields and hands the checklist to the outbox (AddToOutbox, done by the app).
    /// </summary>
    public abstract class ComposeChecklistViewModelBase : ViewModelBase
    {
        bool _IsChanged;
        bool _IsReady;

        /// <summary>
        /// Raised only by Save, after a successful hand-over to the outbox. QuickSave does not
        /// raise it.
        /// </summary>
        public event EventHandler Saved;
        public event EventHandler InfoTextTapped;

        public ChecklistManagerBase ChecklistManager { get; }

        /// <summary>
        /// The app's file cache (attachments are stored under their URL without credentials).
        /// </summary>
        protected DataCache DataCache => DataCache.Instance;
        /// <summary>
        /// Read through the manager each time, so these are null until the manager has loaded them,
        /// and they follow any checklist it loads later.
        /// </summary>
        public ChecklistBase Checklist => ChecklistManager.Checklist;
        public ChecklistTemplateBase Template => ChecklistManager.Template;

        /// <summary>
        /// With no checklist loaded, the view model counts as new.
        /// </summary>
        public bool IsNew => Checklist == null || Checklist.IsNew();

        public bool IsReady
        {
            get => _IsReady;
            // SaveEnabled depends on IsReady, so its change is announced too.
            private set { _IsReady = value; OnPropertyChanged(); OnPropertyChanged(nameof(SaveEnabled)); }
        }

        public bool IsChanged
        {
            get => _IsChanged;
            set { _IsChanged = value; OnPropertyChanged(); }
        }

        public bool Closed
        {
            get => Checklist?.Closed ?? false;
            set
            {
                // With no checklist, or with the same value as now, nothing changes, so
                // reassigning the current state never sets IsChanged.
                if (Checklist == null || Checklist.Closed == value)
                    return;
                Checklist.Closed = value;
                IsChanged = true;
                OnPropertyChanged();
                // The status bar depends on Closed, so the status properties are announced again.
                UpdateStatusLabel();
            }
        }

        public BimSelectionBase Location
        {
            get => Checklist?.Location;
            set
            {
                if (Checklist == null)
                    return;
                Checklist.Location = value;
                // Sets the checklist's own LocationChanged flag as well as the view model's
                // IsChanged, then announces the properties derived from the location.
                Checklist.LocationChanged = true;
                IsChanged = true;
                OnPropertyChanged();
                OnPropertyChanged(nameof(LocationTextFormatted));
                OnPropertyChanged(nameof(ShowNoLocationLabel));
            }
        }

        public List<ChecklistTask> Tasks => Checklist?.Tasks;

        public FormattedString LocationTextFormatted => Location?.ToLocationTextFormatted() ?? new FormattedString();

        public bool ShowLocation => Template?.IsLocationActive ?? false;

        public virtual bool ShowNoLocationLabel => ShowLocation && Location == null;

        public virtual bool LocationRequired => Template?.IsLocationRequired ?? false;

        /// <summary>
        /// The location of a closed checklist cannot be changed.
        /// </summary>
        public virtual bool CanChangeLocation => !Closed && ShowLocation;

        /// <summary>
        /// A completed checklist shows a status bar and is read only until it is reopened.
        /// </summary>
        public bool ShowStatusBar => Closed && !IsNew;

        public virtual string PageStatusBarMessage => L.T("The checklist is closed.");

        public virtual bool ShowStatusLabel => true;
        public virtual bool ShowInfoText => false;
        public virtual string InfoTextPrefix => string.Empty;
        public virtual string InfoText => null;
        public virtual ImageSource InfoIcon => null;
        public virtual Color IconColor => Color.Default;

        public abstract bool InOutbox { get; }

        public virtual bool IsCreatedFromPlanned2D3DRegistration { get; set; }

        /// <summary>
        /// Stays false while loading, after a failed load and while busy.
        /// </summary>
        public bool SaveEnabled => IsReady && !IsBusy;

        public ICommand SaveCommand { get; }

        /// <summary>
        /// Loads the checklist itself through the manager, passing getFromCache on to
        /// LoadChecklistAsync.
        /// </summary>
        protected ComposeChecklistViewModelBase(ChecklistManagerBase checklistManager, string title, bool getFromCache)
            : this(checklistManager)
        {
            PageTitle = title;
            _ = LoadAsync(true, getFromCache);
        }

        /// <summary>
        /// Uses a checklist the manager already holds, and loads one only when it has none. The
        /// selection is written to the checklist directly, so neither IsChanged nor LocationChanged
        /// is set.
        /// </summary>
        protected ComposeChecklistViewModelBase(ChecklistManagerBase checklistManager, BimSelectionBase selection)
            : this(checklistManager)
        {
            if (selection != null && Checklist != null)
                Checklist.Location = selection;
            _ = LoadAsync(false, true);
        }

        /// <summary>
        /// Runs before either constructor body, so the manager and SaveCommand exist before loading
        /// starts.
        /// </summary>
        ComposeChecklistViewModelBase(ChecklistManagerBase checklistManager)
        {
            ChecklistManager = checklistManager;
            SaveCommand = new Command(Save);
        }

        async Task LoadAsync(bool loadChecklist, bool getFromCache)
        {
            // A given checklist's template is set at once where the caches hold it (the app's page
            // constructor reads it); the rest lets the app's constructor finish first.
            var loadTemplate = loadChecklist || Checklist == null ? null : ChecklistManager.LoadTemplateAsync();
            // Yielding lets the constructor chain return before the status changes and the loads
            // start.
            await Task.Yield();
            UpdateStatus(true);
            try
            {
                if (loadChecklist || Checklist == null)
                    await ChecklistManager.LoadChecklistAsync(getFromCache);
                // Awaits the template load started before the yield, or starts it now.
                await (loadTemplate ?? ChecklistManager.LoadTemplateAsync());
                // A failed load leaves IsReady false, so Save and SaveEnabled stay off.
                if (Checklist == null || Template == null)
                {
                    ShowErrorStatus(L.T("The checklist could not be loaded"));
                    return;
                }
                // Items of Attachment or Photo type become attachments. Those with bytes in Data
                // have not been sent yet and go through CreateFromNew; the others go through
                // CreateFromExisting. Null results are dropped, and the list replaces whatever the
                // manager held.
                ChecklistManager.ChecklistPhotos = (Checklist.Items ?? new List<ChecklistItemBase>())
                    .Where(x => x.DataTypeEnum == ChecklistItemDataType.Attachment || x.DataTypeEnum == ChecklistItemDataType.Photo)
                    .Select(x => x.Data != null && x.Data.Length > 0 ? CreateFromNew(x) : CreateFromExisting(x))
                    .Where(x => x != null)
                    .ToList();
                UpdateStatus(false);
                // IsReady is set only after the attachments are built, so a Save always finds
                // them.
                IsReady = true;
                OnDataReady();
            }
            catch (Exception e)
            {
                // Any load failure is reported and shown with the same error status as a missing
                // checklist or template.
                CrashReporting.ReportError(e);
                ShowErrorStatus(L.T("The checklist could not be loaded"));
            }
        }

        /// <summary>
        /// Runs once template and checklist are loaded.
        /// </summary>
        protected virtual void OnDataReady()
        {
            // An override should call this base method; otherwise these bindings are never told
            // that the loaded data arrived.
            OnPropertyChanged(nameof(Checklist));
            OnPropertyChanged(nameof(Template));
            OnPropertyChanged(nameof(Location));
            OnPropertyChanged(nameof(LocationTextFormatted));
            OnPropertyChanged(nameof(ShowLocation));
            OnPropertyChanged(nameof(ShowNoLocationLabel));
            UpdateHeaderTextInfo();
            UpdateStatusLabel();
        }

        public void UpdateHeaderTextInfo()
        {
            OnPropertyChanged(nameof(ShowInfoText));
            OnPropertyChanged(nameof(InfoTextPrefix));
            OnPropertyChanged(nameof(InfoText));
            OnPropertyChanged(nameof(InfoIcon));
            OnPropertyChanged(nameof(IconColor));
        }

        public void UpdateStatusLabel()
        {
            OnPropertyChanged(nameof(ShowStatusLabel));
            OnPropertyChanged(nameof(ShowStatusBar));
            OnPropertyChanged(nameof(PageStatusBarMessage));
        }

        public void OnInfoTextTapped()
        {
            InfoTextTapped?.Invoke(this, EventArgs.Empty);
        }

        public ChecklistItemBase GetValueItem(ChecklistTemplateItemBase templateItem, string dynamicInstanceID = null)
        {
            return ChecklistManager.GetValueItem(templateItem, Checklist, dynamicInstanceID);
        }

        public virtual bool GetIsRequired(ChecklistTemplateItemBase templateItem)
        {
            return templateItem?.IsRequired == true;
        }

        /// <summary>
        /// The value of the model element property the item is filled from; null when the
        /// location has no such property.
        /// </summary>
        public static string GetBIMPropertyValue(BimSelectionBase location, ChecklistTemplateItemBase templateItem)
        {
            // The result is null when there is no property name, no location or no matching key.
            // When several keys are equal, the first one wins.
            if (string.IsNullOrEmpty(templateItem?.BimPropertyName))
                return null;
            return location?.ElementProperties?.FirstOrDefault(x => x.Key == templateItem.BimPropertyName)?.Value;
        }

        /// <summary>
        /// Stores a new value for an item and keeps the recovery copy up to date; the same value
        /// (a text box showing the stored text) changes nothing.
        /// </summary>
        public void UpdateItem(ChecklistItemBase checklistItem, string value)
        {
            // Null and empty count as equal, so writing "" to an item whose Value is null changes
            // nothing and writes no recovery copy.
            if (checklistItem == null || (checklistItem.Value ?? "") == (value ?? ""))
                return;
            checklistItem.Value = value;
            checklistItem.IsChanged = true;
            IsChanged = true;
            SaveRecoveryData();
        }

        /// <summary>
        /// Writes the recovery copy through the manager with the current location. Failures are
        /// reported and never reach the caller, so the edit itself still succeeds.
        /// </summary>
        public void SaveRecoveryData()
        {
            if (Checklist == null)
                return;
            try
            {
                ChecklistManager.SaveRecovery(Location, true, IsCreatedFromPlanned2D3DRegistration);
            }
            catch (Exception e)
            {
                CrashReporting.ReportError(e);
            }
        }

        /// <summary>
        /// True when a required item's value is missing by isMissing.
        /// </summary>
        protected bool MissingRequiredField(ChecklistTemplateItemBase templateItem, string dynamicInstanceID, Func<ChecklistItemBase, bool> isMissing)
        {
            // isMissing runs only for required items. The predicates below all allow for a null
            // item.
            return GetIsRequired(templateItem) && isMissing(GetValueItem(templateItem, dynamicInstanceID));
        }

        /// <summary>
        /// True when a required item has no value; message names the item.
        /// </summary>
        protected virtual bool IsFieldMissingValues(ChecklistTemplateItemBase templateItem, string dynamicInstanceID, out string message)
        {
            message = templateItem.Name;
            switch (templateItem.ValueType)
            {
                case TemplateValueType.Date:
                    return MissingRequiredField(templateItem, dynamicInstanceID, i => i?.DateValue == null);
                case TemplateValueType.DateTime:
                    return MissingRequiredField(templateItem, dynamicInstanceID, i => i?.DateTimeValue == null);
                case TemplateValueType.MultiSelectList:
                case TemplateValueType.MultiSelectPerson:
                    // A multi-select counts as filled when it has any selection value or non-blank
                    // Value text.
                    return MissingRequiredField(templateItem, dynamicInstanceID, i => i?.ListSelectionValues?.Any() != true && string.IsNullOrWhiteSpace(i?.Value));
                case TemplateValueType.SafetyCount:
                    return MissingRequiredField(templateItem, dynamicInstanceID, i => i?.SafetyCountValue == null);
                case TemplateValueType.Photo:
                case TemplateValueType.Attachment:
                    // Photos and attachments are judged by the manager's attachments for this
                    // template key and instance, not by the item passed in.
                    return MissingRequiredField(templateItem, dynamicInstanceID, i => !ChecklistManager.GetDocumentAttachmentsForChecklistItem(templateItem.Key, dynamicInstanceID).Any());
                default:
                    // Every other type needs non-blank Value text.
                    return MissingRequiredField(templateItem, dynamicInstanceID, i => string.IsNullOrWhiteSpace(i?.Value));
            }
        }

        /// <summary>
        /// Checks the location and the required fields of a checklist being completed; tells the
        /// user what is missing.
        /// </summary>
        public virtual async Task<bool> ValidateForm()
        {
            // The location check applies to open and closed checklists alike.
            if (LocationRequired && Location == null)
            {
                await Navigation.DisplayAlert(L.T("Location is required"), L.T("Please select a location."), L.T("OK"));
                return false;
            }

            // Required fields are checked only when the checklist is being closed.
            if (!Closed)
                return true;

            var missing = new List<string>();
            foreach (var item in ChecklistManager.GetVisibleItems())
            {
                // Headers are skipped unless the template marks them as required.
                if (item.TemplateItem.Type == TemplateItemType.Header && !GetIsRequired(item.TemplateItem))
                    continue;
                // The instance ID comes from the checklist item, or is null when there is none, so
                // each dynamic instance is checked against its own values.
                if (IsFieldMissingValues(item.TemplateItem, item.ChecklistItem?.DynamicInstanceID, out string message))
                    missing.Add(message);
            }
            if (missing.Any())
            {
                // An item missing in several instances is named only once, and the names are
                // listed one per line.
                await Navigation.DisplayAlert(L.T("Required fields are not filled in"), string.Join("\n", missing.Distinct()), L.T("OK"));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Validates, then hands the checklist to the outbox and reports Saved.
        /// </summary>
        public async void Save()
        {
            // Taps while loading, after a failed load or while busy do nothing.
            if (!IsReady || IsBusy)
                return;
            try
            {
                // When validation fails, the method returns with IsChanged as it was and no Saved
                // event.
                if (!await ValidateForm())
                    return;
                // The attachments are written into the items first, so the outbox receives them.
                StoreAttachments();
                AddToOutbox();
                IsChanged = false;
                Saved?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception e)
            {
                CrashReporting.ReportError(e);
                // The error's message is shown to the user, and IsChanged stays true.
                await Navigation.DisplayAlert(L.T("The checklist could not be saved"), e.Message, L.T("OK"));
            }
        }

        /// <summary>
        /// Hands the checklist to the outbox without validating or leaving the page (the caller
        /// validated already).
        /// </summary>
        public void QuickSave()
        {
            // This skips the readiness check and has no try, so errors reach the caller, and Saved
            // is not raised.
            StoreAttachments();
            AddToOutbox();
            IsChanged = false;
        }

        public abstract void AddToOutbox();

        /// <summary>
        /// Writes the attachments back into the checklist's items.
        /// </summary>
        void StoreAttachments()
        {
            // With no attachment list, nothing is written.
            foreach (var photo in ChecklistManager.ChecklistPhotos ?? new List<ChecklistPhoto>())
                ToChecklistItem(photo);
        }

        /// <summary>
        /// The attachment of an item the server has (its Value is the file's URL).
        /// </summary>
        protected virtual ChecklistPhoto CreateFromExisting(ChecklistItemBase i)
        {
            // An item without a Guid gets a new one here, so the attachment has a key either way.
            // The item's Value becomes the path, and its preview becomes the thumbnail.
            var documentFile = new DocumentFile
            {
                Guid = string.IsNullOrEmpty(i.Guid) ? System.Guid.NewGuid().ToString() : i.Guid,
                OriginalPath = i.Value,
                ThumbnailPath = i.PreviewValue,
                Caption = i.FileName,
                Metadata = i.Metadata?.Select(x => new KeyValuePair<string, string>(x.Key, x.Value)).ToList(),
                IsDeletable = true,
                IsEditable = true
            };
            return new ChecklistPhoto(documentFile, i);
        }

        /// <summary>
        /// The attachment of an item whose file is not sent yet (its bytes are in Data).
        /// </summary>
        protected virtual ChecklistPhoto CreateFromNew(ChecklistItemBase i)
        {
            // The file type is read with or without its dot, so "png" and ".png" both give ".png".
            // With no file type, it defaults to ".jpg".
            var extension = string.IsNullOrEmpty(i.Filetype) ? ".jpg" : "." + i.Filetype.TrimStart('.');
            var type = extension.GetFileTypeFromExtension();
            DocumentFile documentFile;
            // Images go through the photo utility. Any other file is written to a temporary file
            // whose path serves as both original and thumbnail, and its bytes are also kept in
            // FileBytes.
            if (type == FileType.Image || type == FileType.ImageNoMetadataSupport)
            {
                documentFile = CreatePhotoFile(i);
            }
            else
            {
                var path = DocumentFileUtilities.GetTemporaryDocumentFilePath(extension);
                System.IO.File.WriteAllBytes(path, i.Data);
                documentFile = new DocumentFile { OriginalPath = path, ThumbnailPath = path, FileBytes = i.Data, IsDeletable = true };
            }
            // Only the photo utility can yield null here, and LoadAsync drops such items.
            if (documentFile == null)
                return null;
            // The item's Guid wins over the file's own, so ToChecklistItem later finds the same
            // item by it.
            documentFile.Guid = string.IsNullOrEmpty(i.Guid) ? documentFile.Guid : i.Guid;
            documentFile.Caption = documentFile.Caption ?? i.FileName;
            return new ChecklistPhoto(documentFile, i);
        }

        protected virtual PhotoFile CreatePhotoFile(ChecklistItemBase item)
        {
            // Files are created as FileType.Photo, whatever image type the extension showed.
            var photoFile = DependencyServiceFactory.PhotoUtil.CreatePhotoFile(item.Data, FileType.Photo);
            if (photoFile != null)
            {
                photoFile.Guid = string.IsNullOrEmpty(item.Guid) ? photoFile.Guid : item.Guid;
                photoFile.Caption = item.FileName;
            }
            return photoFile;
        }

        /// <summary>
        /// Writes an attachment into its checklist item (made when missing): a sent file keeps
        /// its URL, a new one carries its bytes.
        /// </summary>
        protected virtual ChecklistItemBase ToChecklistItem(ChecklistPhoto checklistPhoto)
        {
            var documentFile = checklistPhoto.DocumentFile;
            Checklist.Items = Checklist.Items ?? new List<ChecklistItemBase>();
            // Items are matched by Guid. An attachment with no matching item gets a new one from
            // the manager, which is appended to the list.
            var item = Checklist.Items.FirstOrDefault(x => x.Guid == documentFile.Guid);
            if (item == null)
            {
                item = ChecklistManager.CreateNewChecklistItem();
                item.Guid = documentFile.Guid;
                Checklist.Items.Add(item);
            }
            item.ID = checklistPhoto.ID;
            item.Key = checklistPhoto.Key;
            item.DynamicInstanceID = checklistPhoto.DynamicInstanceID;
            // Every field is overwritten from the attachment, and the type becomes Attachment even
            // for an item loaded as Photo.
            item.DataTypeEnum = ChecklistItemDataType.Attachment;
            item.FileName = documentFile.Caption;
            item.Filetype = documentFile.FileExtensionWithoutDot;
            item.Metadata = documentFile.Metadata?.Select(x => new KeyValue { Key = x.Key, Value = x.Value }).ToList();
            // A deleted attachment stays in the items with its flag set, rather than being
            // removed.
            item.IsDeletedAttachment = checklistPhoto.IsDeletedChecklistAttachment;
            item.IsChanged = true;
            if (documentFile.IsRemoteFile)
            {
                // A remote file keeps its URL, stripped of credentials, and drops any bytes. A
                // local file carries its bytes, and its Value is left as it was.
                item.Value = DataCache.Instance.RemoveAuthFromUrl(documentFile.OriginalPath);
                item.Data = null;
            }
            else
            {
                item.Data = documentFile.FileBytes;
            }
            return item;
        }

        public virtual bool CanShowQuickActions(ChecklistTemplateItemBase templateItem, ChecklistItemBase checklistItem)
        {
            // By default no item offers quick actions, and GetQuickActions likewise returns an
            // empty list.
            return false;
        }

        public virtual List<ActionSheetItem> GetQuickActions(ChecklistTemplateItemBase templateItem, ChecklistItemBase valueItem)
        {
            return new List<ActionSheetItem>();
        }
    }
}
