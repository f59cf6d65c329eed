/*
 * Builds and runs the form for composing a task registration, whether new, recovered, a draft, or
 * an action on an existing task. Each constructor creates a ComposeTaskViewModel from its source
 * and subscribes to TaskSent. It builds the UI at once when the view model reports IsReady, and
 * otherwise waits for DataIsReady. Form entries bind to view model properties by name and pass
 * edits back through SetPropertyValue and related calls, which also save recovery data. Custom
 * property entries carry the property definition ID as their UID, so conditional visibility and
 * location-derived values can be refreshed after the form is built. Child pages are opened with
 * handlers that unsubscribe when popped. Sending reports a RegistrationSentResult through
 * RegistrationSentCallback, while cancel or back shows save, draft or discard choices.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BimServer.Shared.ViewModels;
using Common.Controls;
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Common.DependencyServices;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using Common.ViewModels;
using Common.Views;
using Common.Views.Popups;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Models;
using Field.Models.Checklist;
using Field.Service;
using Field.Utilities;
using static Field.Utilities.TaskDataRecovery;
using Field.ViewModels;
using Field.Views.Popups;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using XamForms.Controls;
using Common.Caching.Synchronization;

namespace Field.Views
{
    public partial class ComposeTaskPage : ExtendedContentPage, IComposePage
    {
        /// <summary>
        /// Created once in each constructor. Every form entry, toolbar command and handler on this
        /// page reads from or writes to this instance.
        /// </summary>
        private readonly ComposeTaskViewModel ViewModel;

        /// <summary>
        /// GetCustomPropertyEntries keeps only form entries whose UID is in this set. Conditional
        /// visibility and location property refreshes act only on those entries.
        /// </summary>
        private HashSet<string> CustomPropertiesFormEntryUIDs = new HashSet<string>();

        /// <summary>
        /// Passed on to SelectRegistrationTypePage and ComposeControlPlanRegistrationPage, and
        /// invoked by ViewModel_SendHandler with the result of a sent task.
        /// </summary>
        public Action<RegistrationSentResult> RegistrationSentCallback { get; set; }
        /// <summary>
        /// Set only by the RegistrationMode constructor. OnAppearing reads it to open the
        /// registration type selector once, then resets it.
        /// </summary>
        private bool ShouldOpenRegistrationSelectionPage;

        //Safety

        public RegistrationItemFormEntry SafetyCategoryEntry;
        /// <summary>
        /// Assigned in SetupSafetySubCategory together with the view model's subcategory
        /// definition. UpdateSafetySubCategory clears its label when the safety category changes.
        /// </summary>
        public RegistrationItemFormEntry SafetySubCategoryEntry;
        /// <summary>
        /// Assigned in SetupSafetySeverity. UpdateSeverityIconColor sets and tints its left icon
        /// from the selected severity level.
        /// </summary>
        public RegistrationItemFormEntry SafetySeverityEntry;

        /// <summary>
        /// Entry point for a new task. The view model gets all context: selection, linked action,
        /// inspection point, predefined safety category, control plan container, checklist
        /// identifier and origin flags. The toolbar is built before the data is ready, so a close
        /// button exists at once. Full setup goes through FinishSetUp, which differs from SetupUI
        /// by adding a twin BIM screenshot photo and possibly opening the type selector.
        /// </summary>
        public ComposeTaskPage(APP_PostTask task, BimSelection selection = null, bool usePreviouslySelectedType = true, TaskAction associatedAction = null,
            bool recovered = false, ObservableCollection<DocumentFile> existingPhotos = null, APP_ControlPlanItem inspectionPoint = null, int? predefinedSafetyCategoryID = null, 
            ControlPlanTaskContainer controlPlanTaskContainer = null, ChecklistTypeIdentifier checklistTypeIdentifier = null, bool createdFromListItem = false, bool createdFromSiteWalk = false)
        {
            // InitializeComponent runs before SetViewModel, so the XAML controls such as EditView
            // exist when the binding context is assigned.
            InitializeComponent();
            ViewModel = new ComposeTaskViewModel(task, associatedAction, usePreviouslySelectedType, existingPhotos, inspectionPoint, recovered, predefinedSafetyCategoryID, controlPlanTaskContainer,
                checklistTypeIdentifier, createdFromListItem, selection, createdFromSiteWalk);
            this.SetViewModel(ViewModel);

            SetupToolbarItems();

            // ViewModel_SendHandler runs when the view model reports that the task was sent. It
            // reports the result and closes this modal page.
            ViewModel.TaskSent += ViewModel_SendHandler;
            // SetupUI reads Recovered to decide whether the toolbar title opens the type selector,
            // so it is set before FinishSetUp can run.
            ViewModel.Recovered = recovered;

            // When data is already loaded, setup runs synchronously. Otherwise it waits for the
            // view model's DataIsReady event, and DisposePage removes that subscription.
            if (ViewModel.IsReady)
            {
                FinishSetUp();
            }
            else
            {
                ViewModel.DataIsReady += ViewModel_DataIsReady;
            }
        }

        /// <summary>
        /// Restores a task from saved recovery data. This path uses SetupUI instead of FinishSetUp,
        /// so no screenshot photo is added and the type selector never opens automatically.
        /// Recovered is forced to true, which also stops SetupUI from attaching the toolbar title
        /// command.
        /// </summary>
        public ComposeTaskPage(TaskRecoveryDataContainer taskRecoveryContainer)
        {
            InitializeComponent();
            ViewModel = new ComposeTaskViewModel(taskRecoveryContainer);
            this.SetViewModel(ViewModel);

            SetupToolbarItems();
            if (ViewModel.IsInspectionPointLocked)
            {
                // FinishSetUp is skipped on this path, so the inspection plan details command is
                // wired here instead.
                ViewModel.InspectionPlanDetailsCommand = new ClickCommand(InspectionPlanDetails_Clicked);
            }

            ViewModel.Recovered = true;
            ViewModel.TaskSent += ViewModel_SendHandler;
            if (ViewModel.IsReady)
            {
                SetupUI();
            }
            else
            {
                // The UI is built through SetupUI once data arrives, the same as for drafts and
                // existing tasks.
                ViewModel.DataIsReady += ViewModel_DataIsReadyForExistingTask;
            }
        }
        /// <summary>
        /// Starts registration in a given mode. The mode is written to the shared project settings
        /// before the view model is built from the selection. No IsReady check is made: SetupUI
        /// runs immediately and builds the toolbar itself. The flag set last makes OnAppearing open
        /// the registration type selector.
        /// </summary>
        public ComposeTaskPage(RegistrationMode mode, BimSelection selection)
        {
            // This writes to ProjectCache.Instance, which is shared state, so it affects other
            // readers of RegistrationMode and not just this page.
            ProjectCache.Instance.Settings.RegistrationMode = mode;
            ViewModel = new ComposeTaskViewModel(selection);
            ViewModel.TaskSent += ViewModel_SendHandler;
            this.SetViewModel(ViewModel);
            // Unlike the other constructors, InitializeComponent runs after SetViewModel here, but
            // still before SetupUI touches EditView.
            InitializeComponent();
            SetupUI();
            ShouldOpenRegistrationSelectionPage = true;
        }
        /// <summary>
        /// Opens a saved draft for editing. It follows the same ready-or-wait pattern as the
        /// recovery constructor and builds the UI through SetupUI.
        /// </summary>
        public ComposeTaskPage(APP_Draft draft)
        {
            InitializeComponent();

            ViewModel = new ComposeTaskViewModel(draft);
            this.SetViewModel(ViewModel);

            SetupToolbarItems();

            ViewModel.TaskSent += ViewModel_SendHandler;

            if (ViewModel.IsReady)
            {
                SetupUI();
            }
            else
            {
                ViewModel.DataIsReady += ViewModel_DataIsReadyForExistingTask;
            }
        }

        /// <summary>
        /// Opens an existing task to apply an action such as a reject. Setup is the same as for
        /// drafts, and the action later decides labels such as Reason versus Description.
        /// </summary>
        public ComposeTaskPage(TaskCompactItem task, TaskActionEnum action)
        {
            InitializeComponent();
            ViewModel = new ComposeTaskViewModel(task, action);
            this.SetViewModel(ViewModel);

            SetupToolbarItems();

            ViewModel.TaskSent += ViewModel_SendHandler;

            if (ViewModel.IsReady)
            {
                SetupUI();
            }
            else
            {
                ViewModel.DataIsReady += ViewModel_DataIsReadyForExistingTask;
            }
        }
        /// <summary>
        /// Opens the registration type popup on the main thread. When the task belongs to a
        /// checklist, the allowed templates are narrowed first. Templates come from the inspection
        /// plan item if one is set, otherwise from the work package and workflow, and are then
        /// filtered by safety kind. Outside checklists allowedTemplates stays null and is passed as
        /// is.
        /// </summary>
        private void ToolbarTitleClicked()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                List<APP_TaskTemplate> allowedTemplates = null;

                if (ViewModel.AttachedToChecklist)
                {
                    ChecklistTemplate template = ProjectCache.Instance.ChecklistConfiguration.GetTemplateByTemplateID(ViewModel.NewTask.ChecklistTemplateID);
                    if (template == null)
                    {
                        // The checklist template is not yet in the cache, so the popup is not
                        // opened and the user is asked to retry.
                        await DisplayAlert(L.T("Project configuration is updating"),
                            L.T("Please try again later."),
                            L.T("OK"));
                        return;
                    }

                    // A control plan item ID takes priority over the work package and workflow IDs
                    // when choosing the template source.
                    if (ViewModel.AttachedToChecklistTypeIdentifier?.ControlPlanItemID != null)
                    {
                        allowedTemplates = ProjectCache.Instance.TaskConfiguration.GetAllowedTemplatesForInspectionPlan(
                            (int)ViewModel.AttachedToChecklistTypeIdentifier.ControlPlanItemID);
                    }
                    else
                    {
                        allowedTemplates = ProjectCache.Instance.TaskConfiguration.GetAllowedTemplatesForAttachedChecklist(
                            ViewModel.AttachedToChecklistTypeIdentifier?.WorkPackageID, ViewModel.AttachedToChecklistTypeIdentifier?.WorkFlowID);
                    }

                    // For example, with templates A (safety issue), B (safety observation) and C
                    // (neither), a safety checklist keeps only A, and any other checklist keeps
                    // only C.
                    if (template.IsSafetyChecklist)
                    {
                        allowedTemplates = allowedTemplates.FindAll(
                            x => x.IsSafetyIssue);
                    }
                    else
                    {
                        allowedTemplates = allowedTemplates.FindAll(
                            x => !x.IsSafetyIssue && !x.IsSafetyObservation);
                    }
                }

                // True only when a task exists and it is attached to a checklist, is a draft,
                // links to another task, or comes from a site walk. The flag is passed to the type
                // page as its showFirst argument.
                var showFirst = ViewModel.NewTask != null && (ViewModel.AttachedToChecklist ||
                                                              ViewModel.IsDraft ||
                                                              ViewModel.NewTask.LinkToTaskID != null ||
                                                              ViewModel.IsCreatedFromSiteWalk);

                // This page always requests the Task registration type.
                RegistrationType registrationType = RegistrationType.Task;

                APP_ControlPlanItem controlPlanItem = null;

                // An inspection point is handed to the type page only for checklist-attached
                // tasks. For all others ControlPlanItem stays null.
                if (ViewModel.NewTask != null && ViewModel.AttachedToChecklist)
                {
                    controlPlanItem = ViewModel.InspectionPoint;
                }

                // ConfirmBeforeSelection is always false for site walk tasks and otherwise mirrors
                // IsChanged. The existing task and photos are handed over so the type page has the
                // current form state.
                var selectRegistrationTypePage = new SelectRegistrationTypePage(
                    ViewModel.Template?.TypeID, ViewModel.AttachedToChecklistTypeIdentifier, registrationType,
                    ViewModel.Location, RegistrationSentCallback,
                    showFirst, allowedTemplates, ViewModel.PredefinedSafetyCategoryID,
                    ViewModel.NewTask?.InspectionPlanItemID, false, ViewModel.IsCreatedFromSiteWalk)
                {
                    ParentPage = this,
                    ConfirmBeforeSelection = !ViewModel.IsCreatedFromSiteWalk ? ViewModel.IsChanged : false,
                    ExistingTask = ViewModel.NewTask,
                    ExistingPhotos = ViewModel.Photos,
                    ControlPlanItem = controlPlanItem
                };

                // The type selector is shown as a popup above this page.
                await PopupNavigation.Instance.PushAsyncFixed(selectRegistrationTypePage, true);
            });
        }

        /// <summary>
        /// Public so that other code holding this page as an IComposePage can flag edits.
        /// CancelHandler then prompts instead of closing silently.
        /// </summary>
        public void SetIsChanged()
        {
            ViewModel.IsChanged = true;
        }

        /// <summary>
        /// Exposed through IComposePage. It reads the view model flag that CancelHandler checks
        /// before prompting.
        /// </summary>
        public bool IsChanged => ViewModel.IsChanged;

        /// <summary>
        /// Completes setup for new tasks. For a twin BIM location or a site walk, the captured cube
        /// view screenshot becomes the only photo. Setup then wires the inspection details command
        /// and builds the UI. It finally opens the type selector when a checklist or site walk task
        /// has no type yet.
        /// </summary>
        private void FinishSetUp()
        {
            if (ViewModel.Location?.TwinBIM == true || ViewModel.IsCreatedFromSiteWalk)
            {
                // Without screenshot bytes the photo collection is left untouched.
                if (ViewModel.Location.CubeViewScreenshotBytes != null)
                {
                    PhotoFile file = DependencyServiceFactory.PhotoUtil
                        .CreatePhotoFile(ViewModel.Location.CubeViewScreenshotBytes, FileType.JPEG);
                    // Replaces the whole collection, so any existing photos passed in are not kept
                    // on this path.
                    ViewModel.Photos = new ObservableCollection<DocumentFile>(new List<DocumentFile> { file });
                }
            }

            // Clears the flag after the constructor has set the location, so the initial location
            // is not reported as changed.
            ViewModel.NewTask.LocationChanged = false;

            if (ViewModel.IsInspectionPointLocked)
            {
                ViewModel.InspectionPlanDetailsCommand = new ClickCommand(InspectionPlanDetails_Clicked);
            }

            SetupUI();

            // TypeID 0 means no type has been chosen. A checklist-attached task
            // (ChecklistTemplateID > 0) or a site walk task then asks for one at once.
            if (ViewModel.NewTask.ChecklistTemplateID > 0 || ViewModel.IsCreatedFromSiteWalk)
            {
                if (ViewModel.NewTask.TypeID == 0)
                {
                    ToolbarTitleClicked();
                }
            }
        }

        /// <summary>
        /// Builds the visible form. It may remove the header, rebuilds the toolbar and edit
        /// sections, attaches the commit message tap once, and decides whether tapping the toolbar
        /// title may change the type.
        /// </summary>
        private void SetupUI()
        {
            // A plain new task, not attached to a checklist and with no locked inspection point,
            // shows no form header.
            if (ViewModel.IsNew && !ViewModel.AttachedToChecklist && !ViewModel.IsInspectionPointLocked)
            {
                RemoveFormViewHeader();
            }
            // Called again here, not only in the constructor, because SaveEnabled, DraftEnable and
            // SendLabel may only be known once data is loaded.
            SetupToolbarItems();
            SetupFormViewItems();

            // The guard keeps a second call to SetupUI from adding a duplicate tap recognizer.
            if (!CommitMessageStackLayout.GestureRecognizers.Any())
            {
                CommitMessageStackLayout.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new ClickCommand(CommitMessageTapped)
                });
            }
            // Type switching from the title is allowed only for a truly new task. It must not be a
            // draft, in the outbox, recovered or a field punchlist, must not link to another task,
            // must not be a sold unit observation, must not be planned, and must not be created
            // from a list item.
            if (ViewModel.IsNew && !ViewModel.IsDraft && !ViewModel.IsInOutbox && !ViewModel.Recovered && !ViewModel.IsFieldPunchlist)
            {
                if (ViewModel.NewTask.LinkToTaskID == null && !ViewModel.IsSoldUnitObservation && !ViewModel.IsPlanned && !ViewModel.CreatedFromListItem)
                {
                    this.SetToolbarTitleCommand(new ClickCommand(ToolbarTitleClicked));
                }
                
            }

            NavigationPage.SetBackButtonTitle(this, L.T("Back"));

            // Reset again after the form is built, so building entries does not leave the location
            // marked as changed.
            ViewModel.NewTask.LocationChanged = false;
        }

        private void SetupFormViewItems()
        {
            // Assigning Items replaces every section. Entries from earlier builds are dropped
            // along with their handlers.
            EditView.Items = GetEditItems();
        }

        /// <summary>
        /// Rebuilds the whole toolbar each call. iOS gets an explicit close button, and other
        /// platforms rely on the hardware back button handled in OnBackButtonPressed. Send appears
        /// only when SaveEnabled is true, and the draft option only when DraftEnable is also true.
        /// </summary>
        private void SetupToolbarItems()
        {
            var buttons = new List<ExtendedToolbarItem>();

            if (Device.RuntimePlatform == Device.iOS)
            {
                var cancelButton = ToolbarExtensions.CreateCloseButton(new ClickCommand(CancelHandler));

                buttons.Add(cancelButton);
            }

            if (ViewModel.SaveEnabled)
            {
                var sendButton = new ExtendedToolbarItem
                {
                    Text = ViewModel.SendLabel,
                    IconImageSource = "Send.png",
                    Order = ToolbarItemOrder.Primary,
                    Priority = 1,
                    Command = ViewModel.SendCommand,
                    AutomationId = "ComposeTaskPageSendButton"
                };
                buttons.Add(sendButton);

                if (ViewModel.DraftEnable)
                {
                    var saveDraftOption = new ExtendedToolbarItem
                    {
                        Text = L.T("Save draft"),
                        Order = ToolbarItemOrder.Secondary,
                        Command = new ClickCommand(ViewModel.SaveAsDraft)
                    };
                    // The same SaveAsDraft command is used in every case. Only the label changes:
                    // existing drafts say Save changes, outbox items say Move to drafts, and
                    // anything else says Save draft.
                    if (ViewModel.IsDraft)
                    {
                        saveDraftOption.Text = L.T("Save changes");
                    }
                    else if (ViewModel.IsInOutbox)
                    {
                        saveDraftOption.Text = L.T("Move to drafts");
                    }

                    buttons.Add(saveDraftOption);
                }
            }

            SetToolbarItems(buttons);
        }

        private void RemoveFormViewHeader()
        {
            // Both the template and the header object are cleared so nothing is rendered above the
            // first section.
            EditView.HeaderTemplate = null;
            EditView.Header = null;
        }

        /// <summary>
        /// Handles close and back. With no changes, no type, or TypeID 0, recovery data is cleared
        /// and the page closes without asking. Otherwise an action sheet fits the state: draft save
        /// or discard; outbox, send checklist or sold unit save, optional move to drafts, or
        /// discard; locked inspection point or punchlist discard only; anything else save or delete
        /// as a draft.
        /// </summary>
        private async void CancelHandler()
        {
            string discardChanges = L.T("Discard changes");
            string saveChanges = L.T("Save changes");
            string moveToDrafts = L.T("Move to drafts");
            string deleteDraft = L.T("Delete draft");
            string saveDraft = L.T("Save draft");
            string cancel = L.T("Cancel");

            var isCancelling = false;

            // For example, a new task whose type was never chosen (TypeID 0) closes directly even
            // if text was typed.
            if (!ViewModel.IsChanged || !ViewModel.HasType || ViewModel.NewTask == null || ViewModel.NewTask.TypeID == 0)
            {
                TaskDataRecovery.Clear();
                await Navigation.PopModalAsyncFixed();
                return;
            }

            if (ViewModel.IsDraft)
            {
                var title = L.T("Do you want to save changes to your draft?");
                var result = await this.DisplayActionSheetFixed(title, cancel, discardChanges, saveChanges);

                if (result == saveChanges)
                {
                    ViewModel.SaveAsDraft();
                }
                else if (result == discardChanges)
                {
                    await Navigation.PopModalAsyncFixed();
                }
                else
                {
                    // A null result, from the Cancel button or a dismissed sheet, lands here and
                    // keeps both the page and its recovery data.
                    isCancelling = true;
                }
            }
            else
            {
                var title = L.T("Do you want to save your changes?");
                // These states use Save changes to send the task through ValidateAndSend, not to
                // store a draft.
                if (ViewModel.IsInOutbox || ViewModel.IsSendChecklist || ViewModel.IsSoldUnitObservation)
                {
                    string[] options;

                    // Move to drafts is offered only when drafts are enabled. Otherwise Save
                    // changes is the only option besides discard.
                    if (ViewModel.DraftEnable)
                    {
                        options = new[] { moveToDrafts, saveChanges };
                    }
                    else
                    {
                        options = new[] { saveChanges };
                    }

                    var result = await this.DisplayActionSheetFixed(title, cancel, discardChanges, options);

                    if (result == moveToDrafts)
                    {
                        ViewModel.SaveAsDraft();
                    }
                    else if (result == saveChanges)
                    {
                        await ViewModel.ValidateAndSend();
                    }
                    else if (result == discardChanges)
                    {
                        await Navigation.PopModalAsyncFixed();
                    }
                    else
                    {
                        isCancelling = true;
                    }
                }
                else if (ViewModel.IsInspectionPointLocked || ViewModel.IsFieldPunchlist)
                {
                    var discardTitle = L.T("Do you want to discard your changes?");
                    var result = await this.DisplayActionSheetFixed(discardTitle, cancel, discardChanges);

                    if (result == discardChanges)
                    {
                        await Navigation.PopModalAsyncFixed();
                    }
                    else
                    {
                        isCancelling = true;
                    }
                }
                else
                {
                    // Delete draft simply closes without saving, so nothing is kept for this task.
                    var result = await this.DisplayActionSheetFixed(title, cancel, deleteDraft, saveDraft);

                    if (result == deleteDraft)
                    {
                        await Navigation.PopModalAsyncFixed();
                    }
                    else if (result == saveDraft)
                    {
                        ViewModel.SaveAsDraft();
                    }
                    else
                    {
                        isCancelling = true;
                    }
                }
            }

            // Recovery data is cleared after a save, send or discard. It is left in place only
            // when the user backed out of the sheet.
            if (!isCancelling)
            {
                TaskDataRecovery.Clear();
            }
        }

        /// <summary>
        /// Builds the form sections in order: photos, responsible, subject and location; template
        /// custom properties; description and placement; an optional archive toggle; and the
        /// discontinue button. Entries bind to view model properties by name, and the second name
        /// given is the property that controls visibility.
        /// </summary>
        private List<FormSection> GetEditItems()
        {
            // Both reject actions turn the description into a required Reason field.
            var isReject = (ViewModel.NewTask.Action == TaskActionEnum.Reject ||
                ViewModel.NewTask.Action == TaskActionEnum.RejectCloseRfi);

            var formSections = new List<FormSection>();

            var photoEntry = new PhotoFormEntry(this, new PhotoManager
                {
                    AdditionalActionClicked = PhotoFormEntry_AdditionalChoiceClicked
                },
                ViewModel, nameof(ViewModel.Photos), nameof(ViewModel.ShowPhotos))
            {
                // Photo deletions go to the view model so it can update the task's attachments.
                ItemDeleted = (DocumentFile deletedDocument) =>
                {
                    ViewModel.OnDocumentAttachmentDeleted(deletedDocument);
                }
            };

            // Responsible is required. Safety observations get no tap action, and further down
            // they are also greyed out and lose the accessory.
            var responsibleEntry = new NavigateMultiLineFormEntry(ViewModel, nameof(ViewModel.ResponsibleNameFormatted),
                nameof(ViewModel.ShowResponsible))
            {
                Label = L.T("Responsible"),
                IsRequired = true,
                Clicked = ViewModel.IsSafetyObservation ? null : (Action)Responsible_Tapped,
            };

            var section = new FormSection
            {
                Children = new List<FormEntry>
                {
                    photoEntry,
                    responsibleEntry,
                    new NavigateFormEntry(ViewModel, nameof(ViewModel.Title), nameof(ViewModel.ShowTitle))
                    {
                        CellAccessory = AccessoryType.None,
                        Clicked = TaskTitleClicked,
                        Label = L.T("Subject"),
                        IsRequired = true
                    },
                    new NavigateMultiLineFormEntry(ViewModel, nameof(ViewModel.LocationTextFormatted), nameof(ViewModel.ShowLocation), nameof(ViewModel.LocationRequired))
                    {
                        Label = L.T("Location"),
                        Clicked = Drawing_Clicked
                    }
                }
            };

            formSections.Add(section);

            // Property entries get their UIDs in GetPropertyDefinitionFormEntries, which is how
            // the conditional visibility logic finds them later.
            formSections.Add(new FormSection { Children = GetPropertyDefinitionFormEntries() });

            formSections.Add(new FormSection
            {
                Children = new List<FormEntry>
                {
                    new TextMultiLineFormEntry(ViewModel, nameof(ViewModel.Description), "")
                    {
                        // Required when rejecting. Otherwise required only for a New action whose
                        // template marks the description as required. For example, Action New with
                        // IsDescriptionRequired true is required, while Action New with a null
                        // Template is not.
                        Label = isReject ? L.T("Reason") : L.T("Description"),
                        IsRequired = isReject ? true : ViewModel.NewTask?.Action == TaskActionEnum.New && ViewModel.Template?.IsDescriptionRequired == true,
                        TextCompleted = (e) =>
                        {
                            // Recovery data is saved once editing of the description completes,
                            // not on every keystroke.
                            ViewModel.SaveRecoveryData();
                        },
                        MinimumLines = 3,
                    },
                    new TextFormEntry(ViewModel, nameof(ViewModel.Placement), nameof(ViewModel.ShowPlacement))
                    {
                        Label = L.T("Placement"),
                        IsTitle = true,
                    }
                }
            });

            if (ViewModel.IsSafetyObservation)
            {
                responsibleEntry.Clicked = null;
                responsibleEntry.CellAccessory = AccessoryType.None;
                responsibleEntry.TextColor = CalbedexColors.Gray;
            }

            // Offered only for tasks created from a safety observation whose linked task is not
            // already archived.
            if (ViewModel.IsCreatedFromSafetyObservation && ViewModel.LinkedTask.Folder != FolderFilterKindEnum.Archived)
            {
                formSections.Add(new FormSection
                {
                    Children = new List<FormEntry>
                    {
                        new BoolFormEntry(ViewModel, nameof(ViewModel.ArchiveAssociatedSafetyObservation),
                            null)
                        {
                            Label = L.T("Archive linked observation")
                        }
                    }
                });
            }

            // The button is always added. Its visibility and label come from
            // ShowDiscontinueLinkedTaskButton and DiscontinueLinkedTaskLabel on the view model.
            var section4 = new FormSection
            {
                Children = new List<FormEntry>
                {
                    new ButtonFormEntry(ViewModel, nameof(ViewModel.DiscontinueLinkedTaskLabel),
                        nameof(ViewModel.ShowDiscontinueLinkedTaskButton))
                    {
                        Clicked = DiscontinueTask_Clicked,
                        CellAccessory = AccessoryType.None,
                        TextColor = CalbedexColors.CalbedexGreen
                    }
                }
            };

            formSections.Add(section4);

            return formSections;
        }

        /// <summary>
        /// Handles extra photo menu choices by the string in item.Data, and unknown keys do
        /// nothing. Annotated drawing screenshots go through edit, and the capture location is kept
        /// for the next screenshot. The file store picker receives the current photos and the
        /// finish callback. The album page receives edit.
        /// </summary>
        private void PhotoFormEntry_AdditionalChoiceClicked(ActionSheetItem item, Action<List<DocumentFile>> edit, Action<List<DocumentFile>> finish)
        {
            var data = (string)item.Data;
            if (data.Equals("AnnotateDrawing"))
            {
                RegistrationUtilities.TakeDrawingScreenshot(this, ViewModel.ScreenCaptureLocation, (documentFiles, location) =>
                {
                    edit.Invoke(documentFiles);
                    ViewModel.ScreenCaptureLocation = location;
                });

            }
            else if (data.Equals("ChooseFromFileStore"))
            {
                var filePicker = ModuleFileStore.Utilities.FileStoreUtilities.GetFileStoreFilePickerPage(ViewModel.Photos, finish);
                // The push is not awaited, so this method returns before the picker is shown.
                Navigation.PushModalAsyncFixed(
                    new ExtendedNavigationPage(filePicker), true, false);
            }
            else if (data.Equals("ChooseFromPhotoAlbum"))
            {
                var selectCaptureAlbumPage = new SelectCaptureAlbumPage(edit);
                Navigation.PushModalAsyncFixed(
                    new ExtendedNavigationPage(selectCaptureAlbumPage), true, false);
            }
       
        }
        
        /// <summary>
        /// Moves to a control plan registration page, carrying over the location, a copy of the
        /// photo list and the container. UpdateControlPlanTaskContainer runs first so the container
        /// reflects current edits. OverrideUnlockAction is set before this page is replaced.
        /// </summary>
        private void ControlPlanThumbButtons_ThumbsUpButtonClicked(object sender, EventArgs e)
        {
            ViewModel.UpdateControlPlanTaskContainer();
            var composeControlPlanRegistrationPage = new ComposeControlPlanRegistrationPage(
                ViewModel.ControlPlanTaskContainer.ControlPlanRegistration, ViewModel.Location,
                ViewModel.Photos.ToList(), ViewModel.ControlPlanTaskContainer)
            {
                RegistrationSentCallback = RegistrationSentCallback
            };

            ViewModel.OverrideUnlockAction = true;
            Navigation.ReplacePage(this, composeControlPlanRegistrationPage);
        }

        /// <summary>
        /// Opens a compose page for discontinuing the linked task. It does nothing without a linked
        /// task. It stops with an alert if the task is already discontinued, or if the outbox still
        /// holds an unsent action for it, so changes to that task stay in order.
        /// </summary>
        private async void DiscontinueTask_Clicked()
        {
            if (ViewModel.LinkedTask == null)
            {
                return;
            }

            if (ViewModel.LinkedTask.Folder == FolderFilterKindEnum.Discontinued ||
                ViewModel.LinkedTask.Folder == FolderFilterKindEnum.DiscontinuedRfi)
            {
                await DisplayAlert(L.T("The task has been marked as discontinued."), null, L.T("OK"));
                return;
            }

            if (Outbox<TaskAction>.Instance.ContainsAction(ViewModel.LinkedTask.TaskID))
            {
                await DisplayAlert(null,
                    L.T(
                        "You cannot mark this task as discontinued before the previous change in the outbox has been sent."),
                    L.T("OK"));
                return;
            }

            // RFIs use the RFI-specific discontinue action, and all other tasks use
            // DiscontinuedClose.
            TaskActionEnum discontinueAction = ViewModel.LinkedTask.IsRfi ? TaskActionEnum.DiscontinuedCloseRfi : TaskActionEnum.DiscontinuedClose;

            var page = TaskUtilities.GetComposeTaskPageForAction(ViewModel.ProjectID, ViewModel.LinkedTask, discontinueAction);
            await Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(page), true, false);
            return;
        }

        /// <summary>
        /// Opens quick subject suggestions for a role. It uses the responsible's role, or else the
        /// first configured role whose ParentID or RoleID equals the task's RecentUserRoleID. When
        /// neither exists, role stays null.
        /// </summary>
        private void TaskTitleClicked()
        {
            var role = ViewModel.Responsible?.Role;
            if (role == null && ViewModel.NewTask.RecentUserRoleID > 0)
            {
                role = ProjectCache.Instance.TaskConfiguration.Roles?
                    .FirstOrDefault(x => x.ParentID == ViewModel.NewTask.RecentUserRoleID ||
                                         x.RoleID == ViewModel.NewTask.RecentUserRoleID);
            }

            var quickFieldPage = new QuickFieldsPage(role, ViewModel.Title);
            quickFieldPage.ItemSelected += QuickFieldPage_ItemSelected;
            quickFieldPage.Popped += QuickFieldPage_Popped;
            Navigation.PushPopupAsyncFixed(quickFieldPage);
        }

        /// <summary>
        /// Detaching both handlers when the popup closes keeps the closed page from holding
        /// references to this page.
        /// </summary>
        private void QuickFieldPage_Popped(object sender, EventArgs e)
        {
            var page = (QuickFieldsPage)sender;
            page.ItemSelected -= QuickFieldPage_ItemSelected;
            page.Popped -= QuickFieldPage_Popped;
        }

        /// <summary>
        /// A null selection closes the popup and leaves the existing title unchanged.
        /// </summary>
        private async void QuickFieldPage_ItemSelected(object sender, string e)
        {
            await Navigation.PopPopupAsyncFixed();
            if (e != null)
            {
                ViewModel.Title = e;
            }
        }

        /// <summary>
        /// Checks IsSafetyObservation again even though the entry has no tap action for safety
        /// observations.
        /// </summary>
        private async void Responsible_Tapped()
        {
            if (ViewModel.IsSafetyObservation)
            {
                return;
            }

            // The picker starts from the current responsible role and work description and offers
            // the view model's responsible list.
            var page = new SelectResponsiblePage(ViewModel.GetResponsibleList(), 
                ViewModel.NewTask.ResponsibleRoleID, NumberUtilities.ZeroToNull(ViewModel.NewTask.WorkDescriptionID));
            page.ItemSelected += SelectResponsiblePage_OnSelected;
            page.Popped += SelectResponsiblePage_OnPopped;
            await Navigation.PushAsyncFixed(page);
        }

        private void SelectResponsiblePage_OnPopped(object sender, EventArgs e)
        {
            var page = (SelectResponsiblePage)sender;
            page.ItemSelected -= SelectResponsiblePage_OnSelected;
            page.Popped -= SelectResponsiblePage_OnPopped;
        }

        /// <summary>
        /// Stores the chosen responsible, marks the form changed and saves recovery data before
        /// popping the picker. For a new RFI, visibility of conditional properties is then
        /// recalculated.
        /// </summary>
        private void SelectResponsiblePage_OnSelected(object sender, APP_Subordinate responsible)
        {
            ViewModel.Responsible = responsible;
            ViewModel.IsChanged = true;
            ViewModel.SaveRecoveryData();
            Navigation.PopAsyncFixed();

            if (ViewModel.IsNew && ViewModel.IsRfi)
            {
                UpdateTemplateConditionalItems();
            }
        }

        /// <summary>
        /// Locked inspection points cannot be changed. The picker is filtered by the responsible
        /// role's work package and discipline, which are null when there is no responsible.
        /// </summary>
        private async void InspectionPlan_Clicked()
        {
            if (ViewModel.IsInspectionPointLocked)
            {
                return;
            }

            var workPackageID = ViewModel.Responsible?.Role?.WorkPackageID;
            var disciplineID = ViewModel.Responsible?.Role?.DisciplineID;

            var page = new SelectInspectionPlanPage(InspectionPlan_Saved,
                ViewModel.NewTask.InspectionPlanItemID, workPackageID, disciplineID);
            await Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(page), true, false);
        }

        /// <summary>
        /// Shows details of the task's inspection plan item as a popup.
        /// </summary>
        private async void InspectionPlanDetails_Clicked()
        {
            var page = new ControlPlanItemDetails(ViewModel.ProjectID, ViewModel.NewTask.InspectionPlanItemID);
            await Navigation.PushPopupAsyncFixed(page);
        }

        /// <summary>
        /// Chooses a drawing page from the task state. An existing sold unit observation opens
        /// view-only. A planned item opens its planned-item drawing. Everything else opens location
        /// selection, starting from the cloned location or the project's default location. All
        /// three report back through LocationSelected.
        /// </summary>
        private async void Drawing_Clicked()
        {
            DrawingPage page;

            if (ViewModel.IsSoldUnitObservation && !ViewModel.IsNew)
            {
                page = new DrawingPage(
                    ViewModel.LocationClone ?? ViewModel.PreviousSelection,
                    Mode.ViewLocation,
                    true,
                    false,
                    false);
            }
            else if (ViewModel.IsPlanned)
            {
                page = DrawingUtilities.GetDrawingPageForPlannedItem(
                    ViewModel.LocationClone ?? ViewModel.PreviousSelection,
                    ViewModel.ControlPlanTaskContainer.PlannedItem,
                    ControlPlanTypeEnum.TestPlan,
                    true);
            }
            else
            {
                page = new DrawingPage(
                    ViewModel.LocationClone ?? LocationUtilities.GetLocationFromProjectSettings(),
                    Mode.SelectLocation,
                    true,
                    false,
                    true);
            }

            page.LocationSelected += DrawingPage_OnLocationSelected;
            page.Popped += DrawingPage_OnPopped;
            await Navigation.PushAsyncFixed(page);
        }

        private void DrawingPage_OnPopped(object sender, EventArgs e)
        {
            var page = (DrawingPage)sender;
            page.LocationSelected -= DrawingPage_OnLocationSelected;
            page.Popped -= DrawingPage_OnPopped;
        }

        /// <summary>
        /// Applies a location chosen on the drawing page. It pops the page, marks the form changed
        /// and stores the selection. For twin BIM selections with a screenshot, the screenshot is
        /// added as a photo. Location-based custom properties are then refreshed.
        /// </summary>
        private async void DrawingPage_OnLocationSelected(object sender, BimSelection selection)
        {
            await Navigation.PopAsyncFixed();
            ViewModel.IsChanged = true;
            ViewModel.Location = selection;

            if (selection?.TwinBIM == true && selection.CubeViewScreenshotBytes != null)
            {
                PhotoFile file = DependencyServiceFactory.PhotoUtil.CreatePhotoFile(selection.CubeViewScreenshotBytes, FileType.JPEG);

                if (ViewModel.Photos != null)
                {
                    // A new collection is assigned instead of adding in place, so the Photos
                    // property itself changes and bindings are notified through its setter.
                    var photoList = ViewModel.Photos.ToList();
                    photoList.Add(file);
                    ViewModel.Photos = new ObservableCollection<DocumentFile>(photoList);
                }
                else
                {
                    ViewModel.Photos = new ObservableCollection<DocumentFile>(new List<DocumentFile> { file });
                }
            }

            UpdateLocationProperties(selection);
        }

        /// <summary>
        /// Recomputes every location-derived property entry from the new selection and writes the
        /// value both to the view model and to the entry. A null selection or a missing key yields
        /// null and clears the value. The type checks run in order BIM, zone, room.
        /// </summary>
        private void UpdateLocationProperties(BimSelection selection)
        {
            var updatedLocationFormEntries = GetCustomPropertyEntries().OfType<LocationPropertyTaskEntry>();

            foreach (var customPropertyEntry in updatedLocationFormEntries)
            {

                if (customPropertyEntry is BIMPropertyTaskEntry bimPropertyEntry)
                {
                    var value = GetBimPropertyValue(selection, bimPropertyEntry.PropertyDefinition);
                    ViewModel.SetPropertyValue(value, bimPropertyEntry.PropertyDefinition);
                    bimPropertyEntry.Value = value;
                }
                else if (customPropertyEntry is ZonePropertyTaskEntry zonePropertyEntry)
                {
                    var value = GetZonePropertyValue(selection, zonePropertyEntry.PropertyDefinition);
                    ViewModel.SetPropertyValue(value, zonePropertyEntry.PropertyDefinition);
                    zonePropertyEntry.Value = value;
                }
                else if (customPropertyEntry is RoomPropertyTaskEntry roomPropertyEntry)
                {
                    var value = GetRoomPropertyValue(selection, roomPropertyEntry.PropertyDefinition);
                    ViewModel.SetPropertyValue(value, roomPropertyEntry.PropertyDefinition);
                    roomPropertyEntry.Value = value;
                }
            }
        }

        /// <summary>
        /// Stores the chosen inspection plan item by its ID, marks the form changed, saves recovery
        /// data and closes the picker modal.
        /// </summary>
        private void InspectionPlan_Saved(APP_ControlPlanItem item)
        {
            ViewModel.SetInspectionPlan(item.ID);
            ViewModel.IsChanged = true;
            ViewModel.SaveRecoveryData();
            Navigation.PopModalAsyncFixed();
        }

        /// <summary>
        /// Opens the task's report for choosing a revision. Unsaved tasks (TaskID of zero or less)
        /// have nothing to report on, so the tap is ignored.
        /// </summary>
        private void CommitMessageTapped()
        {
            if (ViewModel.NewTask.TaskID <= 0)
            {
                return;
            }

            var reportPage = new ReportPage(new ReportViewModel(
                ViewModel.NewTask.TaskID)
            {
                IsModal = true,
                ShowReviewStatus = true
            });
            reportPage.OKClicked += ReportPage_OKClicked;
            reportPage.Popped += ReportPage_OnPopped;
            Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(reportPage), true, false);
        }

        private void ReportPage_OnPopped(object sender, EventArgs e)
        {
            var reportPage = (ReportPage)sender;
            reportPage.OKClicked -= ReportPage_OKClicked;
            reportPage.Popped -= ReportPage_OnPopped;
        }

        private void ReportPage_OKClicked(object sender, EventArgs e)
        {
            var viewModel = (sender as ReportPage)?.ViewModel;
            // If the sender has no report view model, revision ID 0 is stored.
            ViewModel.SetLastRevisionID(viewModel?.ReportLastRevisionID ?? 0);
            Navigation.PopModalAsyncFixed();
        }

        /// <summary>
        /// Only properties marked conditional can change what else is visible, so other edits skip
        /// the recalculation.
        /// </summary>
        private void ShowTemplateConditionalItems(ViewPropertyDefinition pd)
        {
            if (!TaskUtilities.IsConditionalProperty(pd))
            {
                return;
            }

            UpdateTemplateConditionalItems();
        }

        /// <summary>
        /// Skips the visibility pass when the form has no custom property entries.
        /// </summary>
        private void UpdateTemplateConditionalItems()
        {
            var entries = GetCustomPropertyEntries();
            if (entries.Any())
            {
                ShowVisibleItemsOnly(entries);
            }
        }

        /// <summary>
        /// Flattens all sections, treating null Children as empty, and keeps the entries whose UID
        /// is in CustomPropertiesFormEntryUIDs.
        /// </summary>
        private List<FormEntry> GetCustomPropertyEntries()
        {
            return EditView.Items.SelectMany(x => x.Children ?? new List<FormEntry>())
                .Where(x => CustomPropertiesFormEntryUIDs.Contains(x.UID))
                .ToList();
        }

        /// <summary>
        /// Shows exactly the entries whose UID matches a currently visible property definition. The
        /// view's visibility handler is off during the loop, and one NotifyItemsChanged follows
        /// only if some entry changed. For example, with visible definitions 5 and 7 and entries 5,
        /// 6 and 7, entry 6 is hidden and a single refresh follows.
        /// </summary>
        private void ShowVisibleItemsOnly(List<FormEntry> entries)
        {
            EditView.IsVisibleChangedHandlerEnabled = false;
            var hasChanged = false;

            // The lookup uses GetFormEntryUID, the same key given to entries when they are built,
            // so matches depend on both using pd.ID.
            var visiblePropertyDefinitionEntriesByUID =
                ViewModel.GetVisiblePropertyDefinitions().ToLookup(GetFormEntryUID);

            foreach (var formEntry in entries)
            {
                var isNowVisible = visiblePropertyDefinitionEntriesByUID.Contains(formEntry.UID);
                if (isNowVisible != formEntry.Visible)
                {
                    hasChanged = true;
                    formEntry.Visible = isNowVisible;
                }
            }
            // Turned back on before the refresh, so later single changes are handled normally
            // again.
            EditView.IsVisibleChangedHandlerEnabled = true;
            if (hasChanged)
            {
                EditView.NotifyItemsChanged();
            }
        }

        /// <summary>
        /// Builds entries for active, non-deleted property definitions. All pass when
        /// ShowProperties is true. Otherwise only required-on-close or conditional ones pass, and
        /// only when ShowRequiredOnCloseProperties is true. For example, with ShowProperties false
        /// and required-on-close true, an IsRequiredOnClose property appears and a plain one does
        /// not. Value types not in the switch get no entry.
        /// </summary>
        private List<FormEntry> GetPropertyDefinitionFormEntries()
        {
            var showProperties = ViewModel.ShowProperties;
            var showRequiredOnCloseProperties = ViewModel.ShowRequiredOnCloseProperties();
            var conditionalProperties = ViewModel.GetConditionalPropertyDefinitions();
            var entries = new List<FormEntry>();
            foreach (var pd in ViewModel.GetPropertyDefinitionsFlattened()
                .Where(p => p.IsActive && !p.IsDeleted)
                .Where(x => showProperties || (showRequiredOnCloseProperties &&
                                               (x.IsRequiredOnClose ||
                                                conditionalProperties.Contains(x)))))
            {
                // Required-ness depends on whether the required-on-close view is active, so it is
                // computed per definition here.
                var isRequired = ViewModel.IsPropertyRequired(pd, showRequiredOnCloseProperties);
                FormEntry formEntry = null;
                switch (pd.ValueType)
                {
                    case PropertyTypeEnum.Text:
                    case PropertyTypeEnum.Integer:
                    case PropertyTypeEnum.Float:
                    case PropertyTypeEnum.Date:
                    case PropertyTypeEnum.Enum:
                    case PropertyTypeEnum.Color:
                    case PropertyTypeEnum.DateTime:
                    case PropertyTypeEnum.MultiSelectList:
                    case PropertyTypeEnum.Person:
                    case PropertyTypeEnum.MultiSelectPerson:
                    case PropertyTypeEnum.ProjectCompany:
                        formEntry = GetPropertyEntry(pd, isRequired);
                        break;
                    case PropertyTypeEnum.Severity:
                        formEntry = GetPropertyEntry(pd, isRequired);
                        // The cast holds because GetPropertyEntry always builds a
                        // RegistrationItemFormEntry. Each safety case also registers its entry for
                        // the later safety updates.
                        SetupSafetySeverity(pd, (RegistrationItemFormEntry) formEntry);

                        break;
                    case PropertyTypeEnum.SafetySubcategory:
                        formEntry = GetPropertyEntry(pd, isRequired);
                        SetupSafetySubCategory(pd, (RegistrationItemFormEntry)formEntry);

                        break;
                    case PropertyTypeEnum.SafetyCategory:
                        formEntry = GetPropertyEntry(pd, isRequired);

                        SetupSafetyCategory(pd, (RegistrationItemFormEntry)formEntry);

                        break;
                    // Location-derived properties get read-only entries filled from the current
                    // location rather than from editable values.
                    case PropertyTypeEnum.BimElementProperty:
                        formEntry = GetBimPropertyEntry(pd);
                        break;
                    case PropertyTypeEnum.ZoneProperty:
                        formEntry = GetZonePropertyEntry(pd);
                        break;
                    case PropertyTypeEnum.RoomProperty:
                        formEntry = GetRoomPropertyEntry(pd);
                        break;
                }

                if (formEntry != null)
                {
                    // The UID is the definition ID as a string, which ShowVisibleItemsOnly later
                    // matches against.
                    formEntry.UID = GetFormEntryUID(pd);
                    entries.Add(formEntry);
                }
            }

            return entries;
        }

        /// <summary>
        /// Records the severity definition and its entry, then sets the icon for any value already
        /// selected.
        /// </summary>
        public void SetupSafetySeverity(ViewPropertyDefinition pd, RegistrationItemFormEntry formEntry)
        {
            ViewModel.SafetySeverityPropertyDefinition = pd;
            SafetySeverityEntry = formEntry;
            UpdateSeverityIconColor();
        }

        /// <summary>
        /// Records the subcategory definition and entry so that changing the category can clear it.
        /// </summary>
        public void SetupSafetySubCategory(ViewPropertyDefinition pd, RegistrationItemFormEntry formEntry)
        {
            ViewModel.SafetySubCategoryPropertyDefinition = pd;
            SafetySubCategoryEntry = formEntry;
        }

        /// <summary>
        /// Records the category entry. With a predefined safety category, the value is set to that
        /// single ID, the stored value is cleared and the display text is recomputed.
        /// Checklist-attached tasks also make the entry read-only. The view model's
        /// SafetyCategoryPropertyDefinition is read here, not assigned.
        /// </summary>
        public void SetupSafetyCategory(ViewPropertyDefinition pd, RegistrationItemFormEntry formEntry)
        {
            SafetyCategoryEntry = formEntry;
            if (ViewModel.PredefinedSafetyCategoryID != null)
            {
                if (ViewModel.AttachedToChecklist)
                {
                    SafetyCategoryEntry.IsReadOnly = true;
                }

                var val = ViewModel.GetPropertyValue(ViewModel.SafetyCategoryPropertyDefinition, true);

                val.ListSelectionValues = ViewModel.PredefinedSafetyCategoryID.ToString().LYield();
                val.StoredValue = null;
                val.DisplayValue = ViewModel.GetPropertyDisplayValue(ViewModel.SafetyCategoryPropertyDefinition);

                SafetyCategoryEntry.UpdateDisplayValue(
                    ViewModel.GetPropertyListValue(ViewModel.SafetyCategoryPropertyDefinition)
                    );
            }
        }

        /// <summary>
        /// Builds a generic property entry. Each callback lambda captures this entry and its
        /// definition, so handlers know which property changed without a lookup.
        /// </summary>
        private FormEntry GetPropertyEntry(ViewPropertyDefinition viewPropertyDefinition, bool isRequired)
        {
            var entry = new RegistrationItemFormEntry
            {
                Label = viewPropertyDefinition.Name,
                Value = GetPropertyEntryValue(viewPropertyDefinition),
                IsRequired = isRequired,
            };
            entry.InfoClicked = () => PropertyEntry_InfoClicked(viewPropertyDefinition);
            entry.TextValueChanged = (v) => PropertyEntry_TextChanged(entry, viewPropertyDefinition, v);
            entry.SegmentedControlValueChanged = (v) => PropertyEntry_SegmentedValueChanged(entry, viewPropertyDefinition, v);
            entry.ListButtonClicked = () => PropertyEntry_DataValueClicked(entry, viewPropertyDefinition);
            entry.DateChanged = (date) => PropertyEntry_DateChanged(entry, date, viewPropertyDefinition);

            return entry;
        }

        /// <summary>
        /// Packs display value, date value, help flag and segmented options into the entry data.
        /// Options are included only when CanShowSegmentedControl accepts them, and otherwise an
        /// empty list is given.
        /// </summary>
        private RegistrationItemData GetPropertyEntryValue(ViewPropertyDefinition viewPropertyDefinition)
        {
            var displayValue = ViewModel.GetPropertyDisplayValue(viewPropertyDefinition);
            var options = ComposeTaskViewModel.GetSegmentedControlOptions(viewPropertyDefinition);
            return new RegistrationItemData
            {
                Type = viewPropertyDefinition.ValueType.ToCellValueType(),
                Value = displayValue,
                HasHelpTextOrDocument = TaskUtilities.HasHelpTextOrDocument(viewPropertyDefinition),
                DateValue = ViewModel.GetPropertyDateValue(viewPropertyDefinition),
                ListOptions = ChecklistUtilities.CanShowSegmentedControl(options) ? options : new List<SegmentedControlOption>()
            };
        }

        private void PropertyEntry_TextChanged(RegistrationItemFormEntry entry, ViewPropertyDefinition viewPropertyDefinition, RegistrationItemTextData e)
        {
            // The completion flag is passed along with the text so the view model can tell a
            // finished edit from one still in progress.
            ViewModel.SetPropertyValue(e.NewTextValue, viewPropertyDefinition, e.TextIsCompleted);
        }

        /// <summary>
        /// Handles segmented choices. The entry shows the option ID. Color properties store the
        /// option data as a single value, while other types store it as a one-element list. A null
        /// option stores null. Conditional visibility is then recalculated.
        /// </summary>
        private void PropertyEntry_SegmentedValueChanged(RegistrationItemFormEntry Entry, ViewPropertyDefinition vpd, SegmentedControlOption selectedOption)
        {
            var newValue = selectedOption?.Data;
            Entry.Value.Value = selectedOption?.ID ?? null;

            if (vpd.ValueType == PropertyTypeEnum.Color)
            {
                ViewModel.SetPropertyValue(newValue, vpd);
            }
            else
            {
                ViewModel.SetListPropertyValue(new[] { newValue }, vpd);
            }

            ShowTemplateConditionalItems(vpd);

        }

        /// <summary>
        /// Opens a list popup for a property value. Safety subcategories require a category first.
        /// Options are sorted by ordinal and allow multiple picks for multi-select lists. The three
        /// local handlers each detach all three on the first event, so one popup delivers at most
        /// one result.
        /// </summary>
        private async void PropertyEntry_DataValueClicked(RegistrationItemFormEntry entry, ViewPropertyDefinition propertyDefinition)
        {

            // The check uses ListSelectionValues of the category value. Null means no category has
            // been picked yet.
            if (propertyDefinition.ValueType == PropertyTypeEnum.SafetySubcategory)
            {
                if (ViewModel.GetPropertyValue(ViewModel.SafetyCategoryPropertyDefinition)?.ListSelectionValues == null)
                {
                    AppUtils.DisplayAlert(
                        null,
                        L.T("Please choose a safety category first"));
                    return;
                }
            }

            var page = new SelectItemPopupPage(propertyDefinition.Name, ViewModel.GetListItems(propertyDefinition),
                new SelectItemPopupPage.Configuration
                {
                    OrderBy = SortType.Ordinal,
                    MultiSelect = TaskUtilities.IsMultiSelectList(propertyDefinition)
                });

            // Declared null first so that CloseEvents and the lambdas can refer to each other
            // before they are assigned.
            EventHandler cancelledHandler = null;
            EventHandler<ListItem> itemSelectedHandler = null;
            EventHandler<List<ListItem>> itemsSelectedHandler = null;

            void CloseEvents()
            {
                page.Cancelled -= cancelledHandler;
                page.ItemSelected -= itemSelectedHandler;
                page.ItemsSelected -= itemsSelectedHandler;
            };

            cancelledHandler = (sender, args) => { CloseEvents(); };
            itemSelectedHandler = (sender, args) =>
            {
                CloseEvents();
                List_ItemSelected(entry, propertyDefinition,
                    args
                        .MatchName);
            };
            itemsSelectedHandler = (sender, args) =>
            {
                CloseEvents();
                List_ItemSelected(entry, propertyDefinition,
                    args.Select(x => x.MatchName).ToArray());
            };

            page.ItemSelected += itemSelectedHandler;
            page.ItemsSelected += itemsSelectedHandler;
            page.Cancelled += cancelledHandler;

            await Navigation.PushPopupAsyncFixed(page);
        }

        /// <summary>
        /// Applies list selections. It pops the popup, stores the values and refreshes the label. A
        /// category change clears the subcategory, and a severity change re-tints the icon.
        /// Conditional properties may then change what else is shown.
        /// </summary>
        private void List_ItemSelected(RegistrationItemFormEntry entry, ViewPropertyDefinition propertyDefinition, params string[] selectedValues)
        {
            Navigation.PopPopupAsyncFixed();
            ViewModel.SetListPropertyValue(selectedValues, propertyDefinition);
            var labelText = ViewModel.GetPropertyListValue(propertyDefinition);
            entry.UpdateDisplayValue(labelText);
            if (propertyDefinition.ValueType == PropertyTypeEnum.SafetyCategory)
            {
                UpdateSafetySubCategory();
            }

            if (propertyDefinition.ValueType == PropertyTypeEnum.Severity)
            {
                UpdateSeverityIconColor();
            }

            ShowTemplateConditionalItems(propertyDefinition);
        }

        /// <summary>
        /// Shows a tinted dot for the selected severity. The icon is cleared first. The first
        /// selected key is looked up in EnumListItemsSafety, and only an entry with a severity
        /// level gets the dot and its color. The display is always redrawn once the guards pass.
        /// </summary>
        private void UpdateSeverityIconColor()
        {
            if (ViewModel.SafetySeverityPropertyDefinition == null)
            {
                return;
            }

            PropertyValue severityPropertyValue = ViewModel.GetPropertyValue(ViewModel.SafetySeverityPropertyDefinition);

            if (severityPropertyValue == null || SafetySeverityEntry == null)
            {
                return;
            }

            SafetySeverityEntry.ListButtonLeftIcon = null;

            // An empty or whitespace first selection leaves the icon cleared.
            if (severityPropertyValue.ListSelectionValues != null &&
                severityPropertyValue.ListSelectionValues.Any() &&
                !string.IsNullOrWhiteSpace(severityPropertyValue.ListSelectionValues.First()))
            {
                var en =
                    ViewModel.SafetySeverityPropertyDefinition.EnumListItemsSafety.Find(s =>
                        s.Key.Equals(severityPropertyValue.ListSelectionValues.First()));
                SeverityEnum? severityLevel = en?.SeverityLevel;
                if (severityLevel != null)
                {
                    SafetySeverityEntry.ListButtonLeftIcon = "RegistrationDot.png";
                    SafetySeverityEntry.ListButtonLeftIconTint = TaskUtilities.GetSafetySeverityColor((SeverityEnum) severityLevel);
                }
            }
            SafetySeverityEntry.ForceUpdateDisplay();
        }

        /// <summary>
        /// Clears the subcategory value in place, covering list selection, stored and display
        /// values, and blanks its label. A subcategory chosen for the old category would otherwise
        /// stay selected.
        /// </summary>
        private void UpdateSafetySubCategory()
        {
            if (ViewModel.SafetySubCategoryPropertyDefinition == null)
            {
                return;
            }

            PropertyValue val = ViewModel.GetPropertyValue(ViewModel.SafetySubCategoryPropertyDefinition);

            if (val == null)
            {
                return;
            }

            val.ListSelectionValues = null;
            val.StoredValue = null;
            val.DisplayValue = null;
            SafetySubCategoryEntry.UpdateDisplayValue("");
        }

        /// <summary>
        /// Stores the date, which may be null, and shows the display text the view model derives
        /// from it.
        /// </summary>
        private void PropertyEntry_DateChanged(RegistrationItemFormEntry entry, DateTime? date, ViewPropertyDefinition vpd)
        {
            ViewModel.SetPropertyValue(date, vpd);
            entry.UpdateDisplayValue(ViewModel.GetPropertyDisplayValue(vpd));
        }

        /// <summary>
        /// Shows the first description file together with the description text, if the property has
        /// either.
        /// </summary>
        private void PropertyEntry_InfoClicked(ViewPropertyDefinition vpd)
        {
            if (!TaskUtilities.HasHelpTextOrDocument(vpd))
            {
                return;
            }
            FieldUtilities.ShowHelpTextAndDocumentPage(this, vpd.DescriptionFiles?.FirstOrDefault(), vpd.Description);
        }

        /// <summary>
        /// The single source of entry UIDs. Building entries and matching visible definitions both
        /// use it, so they stay consistent.
        /// </summary>
        private static string GetFormEntryUID(ViewPropertyDefinition pd)
        {
            return pd.ID.ToString();
        }

        /// <summary>
        /// The value read from the current location goes through UpdatePropertyValue, and the entry
        /// shows that returned value. The zone and room versions below follow the same steps.
        /// </summary>
        private FormEntry GetBimPropertyEntry(ViewPropertyDefinition propertyDefinition)
        {
            var value = GetBimPropertyValue(ViewModel.Location, propertyDefinition);
            value = ViewModel.UpdatePropertyValue(propertyDefinition, value);

            return new BIMPropertyTaskEntry
            {
                Label = propertyDefinition.Name,
                Value = value,
                CellAccessory = AccessoryType.None,
                Orientation = NavigateFormEntry.CellOrientation.Multiline,
                PropertyDefinition = propertyDefinition
            };
        }

        private FormEntry GetZonePropertyEntry(ViewPropertyDefinition propertyDefinition)
        {
            var value = GetZonePropertyValue(ViewModel.Location, propertyDefinition);
            value = ViewModel.UpdatePropertyValue(propertyDefinition, value);

            return new ZonePropertyTaskEntry
            {
                Label = propertyDefinition.Name,
                Value = value,
                CellAccessory = AccessoryType.None,
                Orientation = NavigateFormEntry.CellOrientation.Multiline,
                PropertyDefinition = propertyDefinition
            };
        }

        private FormEntry GetRoomPropertyEntry(ViewPropertyDefinition propertyDefinition)
        {
            var value = GetRoomPropertyValue(ViewModel.Location, propertyDefinition);
            value = ViewModel.UpdatePropertyValue(propertyDefinition, value);

            return new RoomPropertyTaskEntry
            {
                Label = propertyDefinition.Name,
                Value = value,
                CellAccessory = AccessoryType.None,
                Orientation = NavigateFormEntry.CellOrientation.Multiline,
                PropertyDefinition = propertyDefinition
            };
        }

        /// <summary>
        /// Returns the first element property whose key equals the definition's ValueDefinition.
        /// The result is null when the location, its property list or a match is missing.
        /// </summary>
        public static string GetBimPropertyValue(BimSelection location, ViewPropertyDefinition propertyDefinition) =>
            location?.ElementProperties
                                        ?.FirstOrDefault(p => p.Key == propertyDefinition.ValueDefinition)?.Value;

        public static string GetZonePropertyValue(BimSelection location, ViewPropertyDefinition propertyDefinition) =>
            location?.ZoneProperties
                ?.FirstOrDefault(p => p.Key == propertyDefinition.ValueDefinition)?.Value;

        public static string GetRoomPropertyValue(BimSelection location, ViewPropertyDefinition propertyDefinition) =>
            location?.RoomProperties
                ?.FirstOrDefault(p => p.Key == propertyDefinition.ValueDefinition)?.Value;

        /// <summary>
        /// Data for a new task has loaded, so the deferred FinishSetUp runs.
        /// </summary>
        private void ViewModel_DataIsReady(object sender, EventArgs e)
        {
            FinishSetUp();
        }

        /// <summary>
        /// Data for a recovered, draft or existing task has loaded, so only SetupUI runs.
        /// </summary>
        private void ViewModel_DataIsReadyForExistingTask(object sender, EventArgs e)
        {
            SetupUI();
        }

        /// <summary>
        /// Reports a sent task and closes the page. The result defaults to Task mode with the
        /// task's prefix, location, draft flag and GUID. A locked inspection point with a plan set
        /// switches the mode to the control plan's type, falling back to InspectionPlan, and adds
        /// the plan and item IDs.
        /// </summary>
        private async void ViewModel_SendHandler(object sender, EventArgs e)
        {
            var registrationResult = new RegistrationSentResult
            {
                Mode = RegistrationMode.Task,
                Prefix = ViewModel.Prefix,
                Selection = ViewModel.Location,
                Type = RegistrationType.Task,
                IsDraft = ViewModel.IsDraft,
                Guid = ViewModel.NewTask.Guid
            };

            if (ViewModel.IsInspectionPointLocked && ViewModel.IsInspectionPlanSet)
            {
                var controlPlan = ProjectCache.Instance.ControlPlanConfiguration
                    .GetControlPlanInformationFromItem(ViewModel.NewTask.InspectionPlanItemID)
                    .Item1;

                // A null plan or an unmapped plan type both fall back to
                // RegistrationMode.InspectionPlan.
                registrationResult.Mode = ControlPlanUtilities.ControlPlanTypeToRegistrationMode(controlPlan?.PlanType) ?? RegistrationMode.InspectionPlan;
                registrationResult.ControlPlanID = controlPlan?.ID;
                registrationResult.ControlPlanRegistrationItemIDs = ViewModel.NewTask.InspectionPlanItemID.LYield();
            }

            // The callback runs before the modal page is popped, so the receiver gets the result
            // while this page is still on the stack.
            RegistrationSentCallback?.Invoke(registrationResult);
            await Navigation.PopModalAsyncFixed();
        }

        /// <summary>
        /// Opens the type selector on the first appearance after the RegistrationMode constructor,
        /// then clears the flag so later appearances do not reopen it.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (ShouldOpenRegistrationSelectionPage)
            {
                ToolbarTitleClicked();
                ShouldOpenRegistrationSelectionPage = false;
            }
        }

        /// <summary>
        /// Returns true to suppress default back navigation and lets CancelHandler decide whether
        /// to prompt, save or close.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            CancelHandler();
            return true;
        }

        /// <summary>
        /// Detaches every view model handler this page may have added. Removing one that was never
        /// added, such as the DataIsReady handler not used by this constructor, has no effect.
        /// </summary>
        protected override void DisposePage()
        {
            ViewModel.TaskSent -= ViewModel_SendHandler;
            ViewModel.DataIsReady -= ViewModel_DataIsReady;
            ViewModel.DataIsReady -= ViewModel_DataIsReadyForExistingTask;
        }
    }
}
