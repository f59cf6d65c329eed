using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Common.Controls.Form;
using Common.ViewModels;
using Xamarin.Forms;

namespace Common.Models.Checklist
{
    /// <summary>
    /// The detail page of one checklist item: its value, comment, photos, documents and tasks,
    /// and which of these the page shows.
    /// </summary>
    public class ChecklistItemViewModelBase : ViewModelBase
    {
        /// <summary>
        /// Keys of template items the app treats specially.
        /// </summary>
        public static class HardcodedItemKeys
        {
            public static class ChecklistConfiguration
            {
                public const string Signature = "Signature";
            }
        }

        public ChecklistManagerBase ChecklistManager { get; }
        public ChecklistDisplayItem DisplayItem { get; }
        public ChecklistBase Checklist { get; }
        public ChecklistTemplateBase Template { get; }
        public bool IsNewChecklist { get; }
        public BimSelectionBase ChecklistLocation { get; }

        /// <summary>
        /// The tasks made from this item (this copy, for a dynamic item).
        /// </summary>
        public List<ChecklistTask> ChecklistItemTasks { get; }

        public ChecklistTemplateItemBase TemplateItem => DisplayItem?.TemplateItem;
        public ChecklistItemBase ChecklistItem => DisplayItem?.ChecklistItem;
        public string TemplateItemKey => TemplateItem?.Key;
        public string HardcodedItemKey => TemplateItemKey;
        public string DynamicInstanceID => ChecklistItem?.DynamicInstanceID;
        public bool IsDynamicItem => !string.IsNullOrEmpty(DynamicInstanceID);
        public bool IsSignature => TemplateItem?.ValueType == TemplateValueType.Signature || HardcodedItemKey == HardcodedItemKeys.ChecklistConfiguration.Signature;
        public bool HasExistingComment => !string.IsNullOrWhiteSpace(ChecklistItem?.Comment);

        /// <summary>
        /// True when the item may not be changed: the checklist is closed or the item is not
        /// editable for this user.
        /// </summary>
        public bool IsReadOnly => Checklist?.Closed == true || (ChecklistManager != null && !ChecklistManager.CanEditItem(TemplateItem));

        public virtual bool ShowTasks => !IsSignature;
        public virtual bool ShowPhotos => !IsSignature;
        public virtual bool ShowComment => !IsSignature;

        public RedGreenCounterValue RedGreenCounterValue
        {
            get
            {
                if (ChecklistItem == null)
                    return new RedGreenCounterValue(0, 0);
                return ChecklistItem.SafetyCountValue ?? (ChecklistItem.SafetyCountValue = new RedGreenCounterValue(0, 0));
            }
        }

        public string Comment
        {
            get => ChecklistItem?.Comment;
            set
            {
                if (ChecklistItem == null || ChecklistItem.Comment == value)
                    return;
                ChecklistItem.Comment = value;
                ChecklistItem.IsChanged = true;
                OnPropertyChanged();
                OnPropertyChanged(nameof(HasExistingComment));
            }
        }

        /// <summary>
        /// The item's attachments as the photo entry shows them; adding or removing one here
        /// adds it to (or marks it deleted in) the checklist's attachments. The photo entry sets a
        /// new collection: its difference is applied here.
        /// </summary>
        public ObservableCollection<DocumentFile> Photos
        {
            get => _photos;
            set
            {
                foreach (var file in _photos.Except(value ?? Enumerable.Empty<DocumentFile>()).ToList())
                    _photos.Remove(file);
                foreach (var file in (value ?? Enumerable.Empty<DocumentFile>()).Except(_photos).ToList())
                    _photos.Add(file);
            }
        }
        readonly ObservableCollection<DocumentFile> _photos;

        /// <summary>
        /// The item's tasks as the task entry shows them.
        /// </summary>
        public ObservableCollection<TaskAttachmentData> TaskAttachments { get; }

        /// <summary>
        /// The files attached to this item.
        /// </summary>
        public List<DocumentFile> DocumentAttachments =>
            ChecklistManager?.GetDocumentAttachmentsForChecklistItem(TemplateItemKey, DynamicInstanceID).Select(x => x.DocumentFile).Where(x => x != null).ToList()
            ?? new List<DocumentFile>();

        public ChecklistItemViewModelBase(ChecklistManagerBase checklistManager, ChecklistDisplayItem checklistDisplayItem, ChecklistBase checklist, ChecklistTemplateBase template,
                                          List<ChecklistTask> tasks, bool isNewChecklist, BimSelectionBase checklistLocation)
        {
            ChecklistManager = checklistManager;
            DisplayItem = checklistDisplayItem;
            Checklist = checklist;
            Template = template;
            IsNewChecklist = isNewChecklist;
            ChecklistLocation = checklistLocation;
            ChecklistItemTasks = (tasks ?? new List<ChecklistTask>())
                .Where(x => x.Key == TemplateItemKey && (string.IsNullOrEmpty(x.DynamicInstanceID) ? string.IsNullOrEmpty(DynamicInstanceID) : x.DynamicInstanceID == DynamicInstanceID))
                .ToList();
            TaskAttachments = new ObservableCollection<TaskAttachmentData>(ChecklistItemTasks.Select(ToAttachment));
            _photos = new ObservableCollection<DocumentFile>(DocumentAttachments);
            _photos.CollectionChanged += Photos_CollectionChanged;
        }

        /// <summary>
        /// Adds a task made from this item.
        /// </summary>
        public void AddTask(ChecklistTask task)
        {
            if (task == null)
                return;
            ChecklistItemTasks.Add(task);
            TaskAttachments.Add(ToAttachment(task));
        }

        static TaskAttachmentData ToAttachment(ChecklistTask task)
        {
            var color = Color.FromUint((uint)task.FillColor | 0xFF000000u);
            return new TaskAttachmentData
            {
                TaskID = task.TaskID,
                Guid = task.TaskGuid,
                IdentificationField = task.IdentificationField,
                IconColor = color,
                StrokeColor = color
            };
        }

        void Photos_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (ChecklistManager == null)
                return;
            if (e.NewItems != null)
            {
                foreach (DocumentFile file in e.NewItems)
                {
                    if (ChecklistManager.ChecklistPhotos.Any(x => x.DocumentFile == file))
                        continue;
                    var photo = new ChecklistPhoto(file, ChecklistItem) { ID = 0, IsDeletedChecklistAttachment = false };
                    ChecklistManager.ChecklistPhotos.Add(photo);
                }
            }
            if (e.OldItems != null)
            {
                foreach (DocumentFile file in e.OldItems)
                {
                    foreach (var photo in ChecklistManager.ChecklistPhotos.Where(x => x.DocumentFile == file).ToList())
                    {
                        // A file the server has is sent as deleted; one never sent is just dropped.
                        if (photo.ID != 0 || (photo.DocumentFile?.IsRemoteFile ?? false))
                            photo.IsDeletedChecklistAttachment = true;
                        else
                            ChecklistManager.ChecklistPhotos.Remove(photo);
                    }
                }
            }
            if (ChecklistItem != null)
                ChecklistItem.IsChanged = true;
        }

        /// <summary>
        /// The items the detail page pages through: every item shown in the checklist.
        /// </summary>
        protected virtual List<ChecklistDisplayItem> GetDetailPageItems()
        {
            return ChecklistManager?.GetVisibleItems() ?? new List<ChecklistDisplayItem>();
        }
    }
}
