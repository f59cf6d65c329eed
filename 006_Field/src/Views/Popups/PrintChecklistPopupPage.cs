/*
 * Builds the "Download PDF" options popup for one checklist and reports the chosen settings to
 * whoever subscribes to PrintSettingsSelected. The constructor creates a PrintChecklistViewModel
 * and sets it as BindingContext, and GetListItems binds the toggles and some sections to its
 * properties by name. The task-type rows act as a single-choice list: tapping one stores the
 * choice in the view model and moves the checkmark to that row. The Download button asks the view
 * model for ChecklistPrintArgs and raises the event with them.
 */
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Common.Extensions;
using Common.Utilities;
using Common.Views;
using System;
using System.Collections.Generic;
using Field.Utilities;
using Rg.Plugins.Popup.Extensions;
using Field.ViewModels.Popups;

namespace Field.Views.Popups
{
    public class PrintChecklistPopupPage : TablePopupPage
    {
        public int ChecklistID
        {
            get => ViewModel.ChecklistID;
        }

        /// <summary>
        /// Raised only from PrintButtonClicked, with the args the view model builds at that moment.
        /// </summary>
        public EventHandler<ChecklistPrintArgs> PrintSettingsSelected;

        private PrintChecklistViewModel ViewModel;
        /// <summary>
        /// Holds the four task-type rows so the checkmark can be moved later; it is null until
        /// GetListItems has run, so UpdateTaskTypeEntryVisibility must not be called before that.
        /// </summary>
        private List<FormEntry> TaskTypeEntries;

        public PrintChecklistPopupPage(int checklistID, bool isHoldPointChecklist)
        {
            ViewModel = new PrintChecklistViewModel(checklistID, isHoldPointChecklist);
            BindingContext = ViewModel;
            SetHeaderTemplate(FieldUtilities.GetTitleHeaderTemplate(L.T("Download PDF")));
        }

        protected override List<FormSection> GetListItems()
        {
            // Each UID is the enum member's name, which UpdateTaskTypeEntryVisibility matches
            // against SelectedTaskType.ToString(); for example, choosing WorkerReport puts the
            // checkmark on the row whose UID is "WorkerReport".
            TaskTypeEntries = new List<FormEntry> {
                new NavigateFormEntry {
                    UID = PrintTaskTypes.SingleReport.ToString(),
                    Label = L.T("Single report"),
                    CellAccessory = AccessoryType.None,
                    Clicked = () => TaskPrintTypeClicked(PrintTaskTypes.SingleReport)
                },
                new NavigateFormEntry {
                    UID = PrintTaskTypes.WorkerReport.ToString(),
                    Label = L.T("Worker report"),
                    CellAccessory = AccessoryType.None,
                    Clicked = () => TaskPrintTypeClicked(PrintTaskTypes.WorkerReport)
                },
                new NavigateFormEntry {
                    UID = PrintTaskTypes.OverviewDrawing.ToString(),
                    Label = L.T("Overview drawing"),
                    CellAccessory = AccessoryType.None,
                    Clicked = () => TaskPrintTypeClicked(PrintTaskTypes.OverviewDrawing)
                },
                new NavigateFormEntry {
                    UID = PrintTaskTypes.StatusReport.ToString(),
                    Label = L.T("Status report"),
                    CellAccessory = AccessoryType.None,
                    Clicked = () => TaskPrintTypeClicked(PrintTaskTypes.StatusReport)
                }
            };

            var formSections = new List<FormSection> {
                new FormSection()
                {
                    // Each toggle writes straight to the named view model property; the "Include
                    // tasks" row is hidden for hold-point checklists.
                    Children = new List<FormEntry>
                    {
                        new BoolFormEntry(ViewModel, nameof(ViewModel.ExtraLargeImages)) { Label = L.T("Large images") },
                        new BoolFormEntry(ViewModel, nameof(ViewModel.IncludeHelpTexts)) { Label = L.T("Include help texts") },
                        new BoolFormEntry(ViewModel, nameof(ViewModel.IncludeHelpDocuments)) { Label = L.T("Include help documents") },
                        new BoolFormEntry(ViewModel, nameof(ViewModel.IncludeChecklistAttachments)) { Label = L.T("Include attachments") },
                        new BoolFormEntry(ViewModel, nameof(ViewModel.IncludeTasks)) { Label = L.T("Include tasks"), Visible = !ViewModel.IsHoldPointChecklist }
                    }
                },
                new FormSection(ViewModel, nameof(ViewModel.IncludeTasks))
                {
                    Title = L.T("Task report types"),
                    Children = TaskTypeEntries
                },
                new FormSection(ViewModel, nameof(ViewModel.ShowSingleTaskReportOptions))
                {
                    Title = L.T("Single report options"),
                    Children = new List<FormEntry>
                    {
                        new BoolFormEntry(ViewModel, nameof(ViewModel.ExtraLargeImagesTask)) { Label = L.T("Large images") },
                        new BoolFormEntry(ViewModel, nameof(ViewModel.IncludeTaskAttachments)) { Label = L.T("Include attachments") }
                    }
                },
                new FormSection(ViewModel, nameof(ViewModel.ShowWorkerReportOptions))
                {
                    Title = L.T("Worker report options"),
                    Children = new List<FormEntry>
                    {
                        new BoolFormEntry(ViewModel, nameof(ViewModel.IsWorkerReportSimple)) { Label = L.T("Simple report") }
                    }
                },
                new FormSection()
                {
                    Children = new List<FormEntry>
                    {
                        new ButtonFormEntry()
                        {
                            Value = L.T("Download"),
                            TextColor = CalbedexColors.CalbedexGreen,
                            Clicked = PrintButtonClicked
                        }
                    }
                }
            };

            // Sets the starting checkmark from the view model's current SelectedTaskType, since
            // every row is created with no accessory.
            UpdateTaskTypeEntryVisibility();

            return formSections;
        }

        void PrintButtonClicked()
        {
            // The args are read from the view model on each click, so they reflect the toggles as
            // they are when Download is pressed.
            var args = ViewModel.GetChecklistPrintArgs();
            PrintSettingsSelected?.Invoke(this, args);
        }

        void TaskPrintTypeClicked(PrintTaskTypes taskType)
        {
            // The view model is updated first because UpdateTaskTypeEntryVisibility reads
            // SelectedTaskType back from it.
            ViewModel.SelectedTaskType = taskType;
            UpdateTaskTypeEntryVisibility();
        }

        void UpdateTaskTypeEntryVisibility()
        {
            // Compares by enum name rather than by value because the rows only carry a string UID.
            var selectedTypeName = ViewModel.SelectedTaskType.ToString();

            foreach (var entry in TaskTypeEntries)
            {
                // Exactly one row gets the checkmark and the rest are cleared; the cast holds
                // because GetListItems fills the list only with NavigateFormEntry rows.
                var accessoryType = entry.UID == selectedTypeName ? AccessoryType.Checkmark : AccessoryType.None;
                ((entry as NavigateFormEntry).CellAccessory) = accessoryType;
            }
        }
    }
}
