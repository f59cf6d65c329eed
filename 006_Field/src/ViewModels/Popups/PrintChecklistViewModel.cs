/*
 * Holds the options for printing a checklist report and turns them into a ChecklistPrintArgs. Each
 * option property raises a change notification when set. IncludeTasks and SelectedTaskType also
 * re-raise the two computed ShowSingleTaskReportOptions and ShowWorkerReportOptions flags, so the
 * view shows only the sub-options that fit the chosen task report type. GetChecklistPrintArgs
 * copies the checklist ID and options into ChecklistExportSettings, and folds the task report type
 * and its sub-option into one export enum value. ChecklistPrintArgs simply carries that result.
 */
using Common.ViewModels;
using Field.Service;

namespace Field.ViewModels.Popups
{
    public class PrintChecklistViewModel : ViewModelBase
    {
        public bool IsHoldPointChecklist;
        
        /// <summary>
        /// Backing field for ExtraLargeImages, the checklist image-size option, which maps to
        /// IncludeLargeImages; it is separate from _ExtraLargeImagesTask.
        /// </summary>
        private bool _ExtraLargeImagesChecklist;
        public bool ExtraLargeImages
        {
            get => _ExtraLargeImagesChecklist;
            set
            {
                _ExtraLargeImagesChecklist = value;
                OnPropertyChanged(nameof(ExtraLargeImages));
            }
        }

        private bool _IncludeHelpTexts;
        public bool IncludeHelpTexts
        {
            get => _IncludeHelpTexts;
            set
            {
                _IncludeHelpTexts = value;
                OnPropertyChanged(nameof(IncludeHelpTexts));
            }
        }
        
        private bool _IncludeHelpDocuments;
        public bool IncludeHelpDocuments
        {
            get => _IncludeHelpDocuments;
            set
            {
                _IncludeHelpDocuments = value;
                OnPropertyChanged(nameof(IncludeHelpDocuments));
            }
        }
        
        private bool _IncludeChecklistAttachments;

        public bool IncludeChecklistAttachments
        {
            get => _IncludeChecklistAttachments;
            set
            {
                _IncludeChecklistAttachments = value;
                OnPropertyChanged(nameof(IncludeChecklistAttachments));
            }
        }

        private bool _IncludeTasks;

        public bool IncludeTasks
        {
            get => _IncludeTasks;
            set
            {
                _IncludeTasks = value;
                OnPropertyChanged(nameof(IncludeTasks));
                // ShowSingleTaskReportOptions and ShowWorkerReportOptions both depend on
                // IncludeTasks, so they must be re-raised here or the option blocks would not hide
                // or show.
                UpdateReportOptionProperties();
            }
        }
        
        private bool _IncludeTaskAttachments;

        public bool IncludeTaskAttachments
        {
            get => _IncludeTaskAttachments;
            set
            {
                _IncludeTaskAttachments = value;
                OnPropertyChanged(nameof(IncludeTaskAttachments));
            }
        }

        /// <summary>
        /// Only affects the export when SelectedTaskType is WorkerReport; it picks the simple or
        /// the full correspondence report.
        /// </summary>
        private bool _IsWorkerReportSimple;

        public bool IsWorkerReportSimple
        {
            get => _IsWorkerReportSimple;
            set
            {
                _IsWorkerReportSimple = value;
                OnPropertyChanged(nameof(IsWorkerReportSimple));
            }
        }

        /// <summary>
        /// Only affects the export when SelectedTaskType is SingleReport; it picks the large-image
        /// variant.
        /// </summary>
        private bool _ExtraLargeImagesTask;

        public bool ExtraLargeImagesTask
        {
            get => _ExtraLargeImagesTask;
            set
            {
                _ExtraLargeImagesTask = value;
                OnPropertyChanged(nameof(ExtraLargeImagesTask));
            }
        }
        
        /// <summary>
        /// Starts as SingleReport. A null value falls through the switch in
        /// GetChecklistExportChecklistTaskPrintType, which then returns SingleReport.
        /// </summary>
        private PrintTaskTypes? _SelectedTaskType = PrintTaskTypes.SingleReport;
        public PrintTaskTypes? SelectedTaskType
        {
            get => _SelectedTaskType;
            set
            {
                _SelectedTaskType = value;
                UpdateReportOptionProperties();
            }
        }

        /// <summary>
        /// Both flags are false while IncludeTasks is false, and at most one of them is true, since
        /// each compares SelectedTaskType with a different value.
        /// </summary>
        public bool ShowSingleTaskReportOptions => IncludeTasks && SelectedTaskType == PrintTaskTypes.SingleReport;
        public bool ShowWorkerReportOptions => IncludeTasks && SelectedTaskType == PrintTaskTypes.WorkerReport;

        private void UpdateReportOptionProperties()
        {
            OnPropertyChanged(nameof(ShowSingleTaskReportOptions));
            OnPropertyChanged(nameof(ShowWorkerReportOptions));
        }

        /// <summary>
        /// A plain public field, so changing it raises no notification; it is read only when
        /// GetChecklistPrintArgs builds the args.
        /// </summary>
        public int ChecklistID;

        public PrintChecklistViewModel(int checklistID, bool isHoldPointChecklist)
        {
            ChecklistID = checklistID;
            IsHoldPointChecklist = isHoldPointChecklist;
        }

        public ChecklistPrintArgs GetChecklistPrintArgs()
        {
            // IsWorkerReportSimple and ExtraLargeImagesTask are not copied directly; they reach
            // the export only through TaskType. TaskType is filled in even when IncludeTasks is
            // false.
            var args = new ChecklistPrintArgs
            {
                ChecklistID = ChecklistID,
                ChecklistExportSettings = new ChecklistExportSettings
                {
                    IncludeLargeImages = ExtraLargeImages,
                    IncludeChecklistAttachments = IncludeChecklistAttachments,
                    IncludeHelpTexts = IncludeHelpTexts,
                    IncludeHelpDocuments = IncludeHelpDocuments,
                    IncludeTasks = IncludeTasks,
                    IncludeTaskAttachments = IncludeTaskAttachments,
                    TaskType = GetChecklistExportChecklistTaskPrintType()
                }
            };
            
            return args;
        }

        private ChecklistExportChecklistTaskPrintTypeEnum GetChecklistExportChecklistTaskPrintType()
        {
            // The default covers a null SelectedTaskType and any enum value the switch does not
            // list.
            ChecklistExportChecklistTaskPrintTypeEnum checklistExportChecklistTaskPrintTypeEnum = ChecklistExportChecklistTaskPrintTypeEnum.SingleReport;

            switch (SelectedTaskType)
            {
                case PrintTaskTypes.SingleReport:
                    // Reads ExtraLargeImagesTask, the task image option, not
                    // ExtraLargeImages, the checklist image option.
                    checklistExportChecklistTaskPrintTypeEnum = ExtraLargeImagesTask
                        ? ChecklistExportChecklistTaskPrintTypeEnum.SingleReportLargeImages
                        : ChecklistExportChecklistTaskPrintTypeEnum.SingleReport;
                    break;
                case PrintTaskTypes.WorkerReport:
                    // For example, WorkerReport with IsWorkerReportSimple true yields
                    // CorrespondanceReportSimple, and with it false yields CorrespondanceReport.
                    checklistExportChecklistTaskPrintTypeEnum = IsWorkerReportSimple
                        ? ChecklistExportChecklistTaskPrintTypeEnum.CorrespondanceReportSimple
                        : ChecklistExportChecklistTaskPrintTypeEnum.CorrespondanceReport;
                    break;
                // OverviewDrawing and StatusReport ignore both task sub-options.
                case PrintTaskTypes.OverviewDrawing:
                    checklistExportChecklistTaskPrintTypeEnum = ChecklistExportChecklistTaskPrintTypeEnum.OverviewDrawing;
                    break;
                case PrintTaskTypes.StatusReport:
                    checklistExportChecklistTaskPrintTypeEnum = ChecklistExportChecklistTaskPrintTypeEnum.StatusReport;
                    break;
            } 

            return checklistExportChecklistTaskPrintTypeEnum;
        }
    }
    
    /// <summary>
    /// Carries the checklist ID and its export settings as produced by
    /// PrintChecklistViewModel.GetChecklistPrintArgs.
    /// </summary>
    public class ChecklistPrintArgs
    {
        public int ChecklistID;
        public ChecklistExportSettings ChecklistExportSettings;
    }
}
