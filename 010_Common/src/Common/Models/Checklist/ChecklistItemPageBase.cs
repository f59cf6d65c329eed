/*
 * Builds one checklist item's detail page as four form sections: the value entry, the comment, the
 * photos and the tasks. The value entry's callbacks write each change straight into the view
 * model's checklist item and set its IsChanged flag. List values go through a SelectItemPage and
 * come back through List_ItemsSelected. New tasks come from the delegate the app passes in, and
 * opening a task is left to the subclass. Subclasses can replace the list, segment and counter
 * handlers and the photo manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Controls;
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Common.Extensions;
using Common.Utilities;
using Common.Views;

namespace Common.Models.Checklist
{
    /// <summary>
    /// The detail page of one checklist item: its value, comment, photos and documents, and the
    /// tasks made from it. Changes go straight into the checklist item.
    /// </summary>
    public abstract class ChecklistItemPageBase : TablePage
    {
        /// <summary>
        /// Creates a task for a display item. When this is null, tapping to add a task does
        /// nothing.
        /// </summary>
        readonly Func<ChecklistDisplayItem, Task<ChecklistTask>> addTaskAttachment;
        /// <summary>
        /// The value entry from the latest build of the sections. It is kept so that a list
        /// selection made on another page can refresh the value the entry shows.
        /// </summary>
        RegistrationItemFormEntry valueEntry;

        protected ChecklistItemViewModelBase ViewModel { get; }

        protected virtual PhotoManagerBase PhotoManager { get; set; } = new PhotoManagerBase();

        protected ChecklistItemPageBase(ChecklistItemViewModelBase viewModel, Func<ChecklistDisplayItem, Task<ChecklistTask>> addTaskAttachment)
        {
            ViewModel = viewModel;
            this.addTaskAttachment = addTaskAttachment;
            BindingContext = viewModel;
            Title = viewModel.TemplateItem?.Name;
            SetListItems();
        }

        protected override List<FormSection> GetListItems()
        {
            var templateItem = ViewModel.TemplateItem;
            var checklistItem = ViewModel.ChecklistItem;
            var sections = new List<FormSection>();
            // Without both the template item and the checklist item, the page has no sections.
            if (templateItem == null || checklistItem == null)
                return sections;

            valueEntry = new RegistrationItemFormEntry
            {
                Label = templateItem.Name,
                IsReadOnly = ViewModel.IsReadOnly,
                IsRequired = templateItem.IsRequired,
                Value = GetItemData(templateItem, checklistItem)
            };
            valueEntry.SegmentedControlValueChanged = option => ChecklistItem_SegmentedValueChanged(valueEntry, option);
            valueEntry.RedGreenCounterValueChanged = counter => ChecklistItem_CounterValueChanged(valueEntry, counter);
            valueEntry.ListButtonClicked = OpenList;
            // A null change event is ignored, and the new text is stored as typed.
            valueEntry.TextValueChanged = text =>
            {
                if (text == null)
                    return;
                checklistItem.Value = text.NewTextValue;
                checklistItem.IsChanged = true;
            };
            valueEntry.DateChanged = date =>
            {
                // The date goes to DateTimeValue only for DateTime templates, and to DateValue for
                // every other type.
                if (templateItem.ValueType == TemplateValueType.DateTime)
                    checklistItem.DateTimeValue = date;
                else
                    checklistItem.DateValue = date;
                checklistItem.IsChanged = true;
            };
            // The template's description is the heading of the value section.
            sections.Add(new FormSection { Title = templateItem.Description, Children = { valueEntry } });

            sections.Add(new FormSection
            {
                Children = { new TextMultiLineFormEntry(ViewModel, nameof(ViewModel.Comment), nameof(ViewModel.ShowComment)) { Label = L.T("Comment"), IsReadOnly = ViewModel.IsReadOnly } }
            });

            sections.Add(new FormSection
            {
                Children = { new PhotoFormEntry(this, PhotoManager, ViewModel, nameof(ViewModel.Photos), nameof(ViewModel.ShowPhotos)) { Label = L.T("Photos"), IsReadOnly = ViewModel.IsReadOnly } }
            });

            sections.Add(new FormSection
            {
                Children =
                {
                    new TaskAttachmentEntry(ViewModel, nameof(ViewModel.TaskAttachments), nameof(ViewModel.ShowTasks))
                    {
                        Label = L.T("Tasks"),
                        IsReadOnly = ViewModel.IsReadOnly,
                        AddTaskAttachment = () => AddAttachment_Tapped(ViewModel.DisplayItem),
                        AttachmentClicked = OpenTaskAttachment
                    }
                }
            });
            return sections;
        }

        /// <summary>
        /// Assembles what the value entry shows. Value starts as the stored raw value. A list item
        /// replaces it with its display text and becomes navigable, so a tap opens the list. A
        /// red-green item gets its segment options, a counter item gets its counter, and the date
        /// and time types get their stored date. The comment, task and photo flags come from the
        /// item and the view model.
        /// </summary>
        RegistrationItemData GetItemData(ChecklistTemplateItemBase templateItem, ChecklistItemBase checklistItem)
        {
            var data = new RegistrationItemData
            {
                Type = RegistrationItemData.TypeOf(templateItem.ValueType),
                Value = checklistItem.Value,
                AddSubtractButtons = templateItem.AddSubtractButtons,
                HasComment = !string.IsNullOrWhiteSpace(checklistItem.Comment),
                HasTask = ViewModel.ChecklistItemTasks.Any(),
                HasPhoto = ViewModel.Photos.Any()
            };
            switch (data.Type)
            {
                case RegistrationItemData.ValueType.List:
                    data.Value = ViewModel.ChecklistManager.GetDisplayValue(templateItem, checklistItem, false);
                    data.CanNavigate = true;
                    break;
                case RegistrationItemData.ValueType.RedGreen:
                    data.ListOptions = ViewModel.ChecklistManager.GetSegmentedControlOptions(templateItem);
                    break;
                case RegistrationItemData.ValueType.RedGreenCounter:
                    data.CounterValue = ViewModel.RedGreenCounterValue;
                    break;
                case RegistrationItemData.ValueType.DateValue:
                    data.DateValue = checklistItem.DateValue;
                    break;
                case RegistrationItemData.ValueType.TimeValue:
                    // The time type reads DateTimeValue, not DateValue.
                    data.DateValue = checklistItem.DateTimeValue;
                    break;
            }
            return data;
        }

        void OpenList()
        {
            // A read-only page never opens the list.
            if (ViewModel.IsReadOnly)
                return;
            var page = new SelectItemPage(ViewModel.TemplateItem.Name, GetListItems(ViewModel.TemplateItem, ViewModel.ChecklistItem));
            // A single choice arrives as one item, with null meaning none, and is wrapped in a
            // list so that both events share List_ItemsSelected. A null multi-selection likewise
            // becomes an empty list, which clears the value.
            page.ItemSelected += (sender, item) => List_ItemsSelected(valueEntry, item == null ? new List<ListItem>() : new List<ListItem> { item });
            page.ItemsSelected += (sender, items) => List_ItemsSelected(valueEntry, items ?? new List<ListItem>());
            Navigation.PushAsyncFixed(page);
        }

        /// <summary>
        /// The choices of a list item; Data is the choice's key, Checked marks the chosen ones.
        /// </summary>
        protected virtual List<ListItem> GetListItems(ChecklistTemplateItemBase templateItem, ChecklistItemBase valueItem)
        {
            // The chosen keys come from ListSelectionValues, else from Value as a single key, else
            // there are none. For example, with ListSelectionValues null, Value "b" and template
            // choices a:"A" and b:"B", the result is ID 0 "A" unchecked and ID 1 "B" checked. The
            // ID is only the choice's position in the template list.
            var selected = valueItem?.ListSelectionValues ?? (string.IsNullOrEmpty(valueItem?.Value) ? new List<string>() : new List<string> { valueItem.Value });
            return (templateItem?.ListItems ?? new List<KeyValue>())
                .Select((x, i) => new ListItem { ID = i, Name = x.Value, Data = x.Key, Checked = selected.Contains(x.Key) })
                .ToList();
        }

        protected virtual void List_ItemsSelected(RegistrationItemFormEntry entry, List<ListItem> items)
        {
            var checklistItem = ViewModel.ChecklistItem;
            // A choice without string Data falls back to its ID, which is its position, so the
            // third such choice gives "2".
            var keys = items.Select(x => x.Data as string ?? x.ID.ToString()).ToList();
            checklistItem.ListSelectionValues = keys;
            // Multi-select joins the keys with commas, so ["a","c"] becomes "a,c". Single select
            // keeps the first key, or null when nothing is chosen.
            checklistItem.Value = ViewModel.TemplateItem.IsMultiSelect() ? string.Join(",", keys) : keys.FirstOrDefault();
            checklistItem.IsChanged = true;
            // The shown text is recomputed from the stored selection. When there is no entry, only
            // the checklist item changes.
            entry?.UpdateDisplayValue(ViewModel.ChecklistManager.GetDisplayValue(ViewModel.TemplateItem, checklistItem, false));
        }

        protected virtual void ChecklistItem_SegmentedValueChanged(RegistrationItemFormEntry entry, SegmentedControlOption selectedOption)
        {
            var checklistItem = ViewModel.ChecklistItem;
            // A null option clears the value.
            checklistItem.Value = selectedOption?.Data;
            checklistItem.IsChanged = true;
        }

        protected virtual void ChecklistItem_CounterValueChanged(RegistrationItemFormEntry entry, RedGreenCounterValue counterValue)
        {
            var checklistItem = ViewModel.ChecklistItem;
            checklistItem.SafetyCountValue = counterValue;
            checklistItem.IsChanged = true;
        }

        /// <summary>
        /// Starts a task from the item; the task made is listed on the page.
        /// </summary>
        protected async void AddAttachment_Tapped(ChecklistDisplayItem displayItem)
        {
            if (addTaskAttachment == null || displayItem == null)
                return;
            // As an async void method it cannot pass errors up, so a failure of the delegate or of
            // AddTask is caught and reported here. Without a delegate or a display item, nothing
            // happens.
            try
            {
                var task = await addTaskAttachment(displayItem);
                ViewModel.AddTask(task);
            }
            catch (Exception e)
            {
                CrashReporting.ReportError(e);
            }
        }

        /// <summary>
        /// Opens the task behind a task entry; the app knows where its reports are.
        /// </summary>
        protected abstract void OpenTaskAttachment(TaskAttachmentData taskAttachment);
    }
}
