/*
 * Extends the shared checklist item page with field-specific behaviour: extra photo action-sheet
 * choices (drawing screenshot, file store, photo album) and prompts to add an attachment when an
 * entered value warrants one. The overridden input handlers call the base handler, then check the
 * view model and its checklist manager to decide whether to call AddAttachment_Tapped. A linked
 * task is checked before the safety-category rules in the segmented handler. Task attachments open
 * a report page, or show an alert when the task ID is 0.
 */
using Common.Controls;
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Common.Extensions;
using Common.Models;
using Common.Models.Checklist;
using Common.Utilities;
using Common.ViewModels;
using Common.Views;
using Field.ModuleFileStore.Utilities;
using Field.ModuleFileStore.ViewModels;
using Field.ModuleFileStore.Views;
using Field.Models;
using Field.Utilities;
using Field.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

using ChecklistItemBase = Common.Models.Checklist.ChecklistItemBase;

namespace Field.Views
{
    public class ChecklistItemPage : ChecklistItemPageBase
    {
        private new ChecklistItemViewModel ViewModel => (ChecklistItemViewModel)base.ViewModel;
        /// <summary>
        /// Raised after a drawing screenshot completes, carrying the location stored on the view
        /// model, so listeners get the position that was just captured.
        /// </summary>
        public event EventHandler<BimSelection> LocationScreenCaptured;

        protected sealed override Common.Models.PhotoManagerBase PhotoManager { get; set; } = new PhotoManager();
        public ChecklistItemPage(
           ChecklistItemViewModel viewModel, Func<ChecklistDisplayItem, Task<ChecklistTask>> addTaskAttachment)
           : base(viewModel, addTaskAttachment)
        {
            // Wired in the constructor so the photo manager routes any action-sheet item it does
            // not handle itself to this page.
            PhotoManager.AdditionalActionClicked = OnAdditionalChoiceClicked;
        }

        private void OnAdditionalChoiceClicked(ActionSheetItem actionSheetItem, Action<List<Common.Models.DocumentFile>> edit, Action<List<Common.Models.DocumentFile>> finish)
        {
            // The item's Data is cast to string, so every action-sheet item reaching this handler
            // must carry a string tag; an unmatched tag does nothing.
            string tag = (string)actionSheetItem.Data;
            if (tag.Equals("AnnotateDrawing"))
            {
                // The previous capture location is passed in, and the callback hands the captured
                // files to edit and then stores the new location.
                Utilities.RegistrationUtilities.TakeDrawingScreenshot(
                    this, ViewModel.ScreenCaptureLocation, (documentFiles, location) =>
                {
                    edit(documentFiles);
                    ViewModel.ScreenCaptureLocation = location;
                    LocationScreenCaptured?.Invoke(this, ViewModel.ScreenCaptureLocation);
                });
            }
            else if (tag.Equals("ChooseFromFileStore"))
            {

                // The picker gets finish rather than edit, so file-store choices complete the
                // attachment flow directly.
                var fileStorePage = FileStoreUtilities.GetFileStoreFilePickerPage(
                    ViewModel.DocumentAttachments, finish);

                Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(fileStorePage));
            }
            else if (tag.Equals("ChooseFromPhotoAlbum"))
            {
                var page = new SelectCaptureAlbumPage(edit);
                Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(page));
            }
        }

        protected override void ChecklistItem_CounterValueChanged(RegistrationItemFormEntry entry, RedGreenCounterValue counterValue)
        {
            // Read before the base handler runs, so the comparison uses the red count as it stood
            // beforehand. Going from 2 to 3 red prompts for an attachment; going from 3 to 2 does
            // not.
            var oldRed = ViewModel.RedGreenCounterValue.RedCountValue;
            base.ChecklistItem_CounterValueChanged(entry, counterValue);
            if (counterValue.RedCountValue > oldRed)
            {
                if (ViewModel.TemplateItem.CastAsField().SafetyCategoryID != null)
                {
                    this.AddAttachment_Tapped(ViewModel.DisplayItem);
                }
            }
        }
     
        protected override void ChecklistItem_SegmentedValueChanged(RegistrationItemFormEntry entry, SegmentedControlOption selectedOption)
        {
            base.ChecklistItem_SegmentedValueChanged(entry, selectedOption);
            // A task linked to the selected option takes priority; the safety-category check runs
            // only when no linked task is found.
            if (ViewModel.ChecklistManager.TryGetLinkedTask(
                ViewModel.TemplateItem, selectedOption?.Data,
                ViewModel.IsTestPlan, out int taskId))
            {
                this.AddAttachment_Tapped(new TaskAttachmentItem(ViewModel.DisplayItem, taskId));
            }
            else if (ViewModel.TemplateItem.CastAsField().SafetyCategoryID != null)
            {
                // With a safety category set, choosing red or yellow prompts for an attachment;
                // green or an unmapped option does not.
                if (ColorRGYUtilities.DataStringToColor(selectedOption?.Data) == ColorRGY.Red
                    || ColorRGYUtilities.DataStringToColor(selectedOption?.Data) == ColorRGY.Yellow)
                {
                    AddAttachment_Tapped(ViewModel.DisplayItem);
                }
            }
        }

        protected override void List_ItemsSelected(RegistrationItemFormEntry entry, List<ListItem> items)
        {
            base.List_ItemsSelected(entry, items);
            // Linked tasks are looked up only for single-select lists, using the one selected
            // value or null when there is no selection.
            if (!ViewModel.TemplateItem.IsMultiSelect())
            {
                if (ViewModel.ChecklistManager.TryGetLinkedTask(
                    ViewModel.TemplateItem, ViewModel.ChecklistItem.ListSelectionValues?.SingleOrDefault(),
                    ViewModel.IsTestPlan, out int taskId))
                {
                    this.AddAttachment_Tapped(new TaskAttachmentItem(ViewModel.DisplayItem, taskId));
                }
            }
        }

        protected override List<ListItem> GetListItems(ChecklistTemplateItemBase templateItem, ChecklistItemBase valueItem)
        {
            // Work-description items are built from the value item; every other value type uses
            // the base list.
            if (templateItem.ValueType == TemplateValueType.WorkDescription)
            {
                return valueItem.GetWorkDescriptionItems();
            }
            else
            {
                return base.GetListItems(templateItem, valueItem);
            }
        }

        protected override void OpenTaskAttachment(TaskAttachmentData taskAttachment)
        {
            // A task ID of 0 means the task has been sent but not yet resolved, so no report can
            // be opened until the checklist is updated.
            if (taskAttachment.TaskID == 0)
            {
                DisplayAlert(L.T("Update checklist"), L.T("info task sent update checklist", "The task has been sent to the server. Update the checklist to open the resulting report."), L.T("OK"));
            }
            else
            {
                Navigation.PushAsyncFixed(
                    new ReportPage(new ReportViewModel(taskAttachment.TaskID.Value)));
            }
        }
    }
}
