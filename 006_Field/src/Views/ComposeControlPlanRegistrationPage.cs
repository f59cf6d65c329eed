/*
 * A table page for composing or editing a control plan registration, backed by
 * ComposeControlPlanRegistrationViewModel. Each constructor builds the view model from a different
 * source (checklist ID, planned ID, existing registration, registration action or recovery data)
 * and then calls Setup. Setup adds Save and Cancel buttons and either builds the header at once or
 * waits for the view model's ItemsChanged. GetListItems lays out three sections: inspection
 * points, location, and photos with a comment. The page is left through AcceptHandler, which saves
 * and reports a RegistrationSentResult, or CanCancel, which clears the shared
 * ControlPlanDataRecovery store. A thumbs-down on a new inspection plan hands over to
 * ComposeTaskPage.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Field.Caching.Synchronization;
using Field.Controls;
using Field.ModuleFileStore.Utilities;
using Field.Service;
using Field.Utilities;
using Rg.Plugins.Popup.Pages;
using Common.Caching.Synchronization;
using Common.Controls;
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using Common.ViewModels;
using Common.Views;
using Common.Views.Popups;
using Field.Models;
using Field.ViewModels;
using Xamarin.Forms;

namespace Field.Views
{
    public class ComposeControlPlanRegistrationPage : TablePage, IComposePage
    {
        /// <summary>
        /// Receives the result after a successful save. It is also passed on to ComposeTaskPage and
        /// SelectRegistrationTypePage, so the caller is notified whichever page finishes.
        /// </summary>
        public System.Action<RegistrationSentResult> RegistrationSentCallback { get; set; }

        private ComposeControlPlanRegistrationViewModel ViewModel;

        /// <summary>
        /// UID of the inspection point section from the latest GetListItems call.
        /// UpdateInspectionPointSection uses it to replace that section's entries without
        /// rebuilding the others.
        /// </summary>
        private string _inspectionPointFormUid;

        public ComposeControlPlanRegistrationPage(int reflectedChecklistID, string registrationName = null, bool isCreatedFromPlanned2D3DRegistration = false)
        {
            // Only the two constructors that start from a checklist ID or a planned ID report an
            // opened registration to the app rater.
            CalbedexUtil.AppRater.RegistrationOpened();
            ViewModel = new ComposeControlPlanRegistrationViewModel(reflectedChecklistID, registrationName, isCreatedFromPlanned2D3DRegistration);
            this.SetViewModel(ViewModel);
            Setup();
        }

        public ComposeControlPlanRegistrationPage(string plannedID, string registrationName, BimSelection selection = null)
        {
            CalbedexUtil.AppRater.RegistrationOpened();
            ViewModel = new ComposeControlPlanRegistrationViewModel(plannedID, registrationName, selection);
            this.SetViewModel(ViewModel);
            Setup();
        }

        public ComposeControlPlanRegistrationPage(APP_PostControlPlanRegistration controlPlanRegistration, PlannedItem plannedItem = null, BimSelection selection = null, ControlPlanAuxiliaryData auxiliaryData = null)
        {
            ViewModel = new ComposeControlPlanRegistrationViewModel(controlPlanRegistration, false, auxiliaryData?.GetImages(), selection, plannedItem);
            this.SetViewModel(ViewModel);
            Setup();
        }

        public ComposeControlPlanRegistrationPage(APP_PostControlPlanRegistration controlPlanRegistration, BimSelection selection, List<DocumentFile> existingPhotos, ControlPlanTaskContainer controlPlanTaskContainer)
        {
            ViewModel = new ComposeControlPlanRegistrationViewModel(controlPlanRegistration, false, existingPhotos, selection, controlPlanTaskContainer?.PlannedItem, controlPlanTaskContainer);
            this.SetViewModel(ViewModel);
            Setup();
        }

        public ComposeControlPlanRegistrationPage(ControlPlanRegistrationAction action)
        {
            var selection = BimSelection.From(action.Data.Location);
            ViewModel = new ComposeControlPlanRegistrationViewModel(action.Data, false, action.AuxiliaryData?.GetImages(), selection, action.AuxiliaryData?.PlannedItem, isCreatedFromPlanned2D3DRegistration: action.IsCreatedFromPlanned2D3DRegistration);
            this.SetViewModel(ViewModel);
            Setup();
        }

        /// <summary>
        /// Restores a registration from recovery data. If the container held nothing, the recovery
        /// store is cleared and the page starts unchanged. Otherwise the page is marked changed, so
        /// leaving it prompts the user to save or discard.
        /// </summary>
        public ComposeControlPlanRegistrationPage(ControlPlanDataRecovery.ControlPlanRecoveryDataContainer controlPlanContainer)
        {
            ViewModel = new ComposeControlPlanRegistrationViewModel(controlPlanContainer);
            this.SetViewModel(ViewModel);
            Setup();
            if (ViewModel.NoData)
            {
                ViewModel.IsChanged = false;
                ControlPlanDataRecovery.Clear();
            }
            else
            {
                ViewModel.IsChanged = true;
            }
        }

        private void Setup()
        {
            // The accept button's enabled state follows the view model's SaveEnabled through
            // binding, so the page itself never toggles it.
            AddOKCancelButtons(L.T("Save"));
            AcceptButton.SetBinding(ExtendedToolbarItem.IsEnabledProperty, "SaveEnabled");

            // When the view model has no data yet, the header and list are built later by
            // ViewModel_ItemsChanged instead.
            if (ViewModel.GotData)
            {
                SetHeaderAndTitle();
            }
            else
            {
                ViewModel.ItemsChanged += ViewModel_ItemsChanged;
            }
        }

        private void SetHeaderAndTitle()
        {
            // The toolbar title becomes tappable, to switch registration type, only for a new
            // registration that is not in the outbox, recovered or planned.
            if (ViewModel.IsNew && !ViewModel.InOutbox && !ViewModel.Recovered && !ViewModel.IsPlanned)
                this.SetToolbarTitleCommand(new ClickCommand(ToolbarTitleClicked));

            // Thumb buttons are shown only for new inspection plan registrations; DisposePage
            // detaches their handler again.
            if (ViewModel.IsNew && ViewModel.PlanType == ControlPlanTypeEnum.InspectionPlan)
            {
                var thumbs = new ThumbButtons();
                thumbs.ThumbsDownButtonClicked += ControlPlanThumbButtons_ThumbsDownButtonClicked;
                Table.Header = thumbs;
            }
        }

        private async void ControlPlanThumbButtons_ThumbsDownButtonClicked(object sender, System.EventArgs e)
        {
            var result = await ViewModel.GetControlPlanItemAndUpdateControlPlanTaskContainer();
            var auxiliaryData = result.Item1;
            var title = result.Item2;
            var message = result.Item3;
            // A null first item means no task is created. The alert appears only when a non-blank
            // title came back; otherwise the tap does nothing.
            if (auxiliaryData == null)
            {
                if (!string.IsNullOrWhiteSpace(title))
                    await DisplayAlert(title, message, L.T("OK"));
                return;
            }
            var task = ViewModel.ControlPlanTaskContainer.Task;
            var selection = ViewModel.Location;
            var inboxUnlock = false;
            var forceStatusChecked = false;
            var existingPhotos = ViewModel.Photos;
            
            // The task page reuses this registration's task, location, photos and task container,
            // and inherits the sent callback.
            var page = new ComposeTaskPage(task, selection, inboxUnlock, null, forceStatusChecked, existingPhotos, inspectionPoint: auxiliaryData, controlPlanTaskContainer: ViewModel.ControlPlanTaskContainer){RegistrationSentCallback = RegistrationSentCallback};
            ViewModel.OverrideUnlockAction = true;
            Navigation.ReplacePage(this, page);
        }

        private void ToolbarTitleClicked()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Passes the first selected item ID (the default value when none is selected). It
                // asks for confirmation before switching when there are unsaved changes.
                var p = new SelectRegistrationTypePage(ViewModel.SelectedItemIDs.FirstOrDefault(), null, RegistrationType.ControlPlanRegistration, ViewModel.Location, RegistrationSentCallback)
                {
                    ParentPage = this,
                    ConfirmBeforeSelection = ViewModel.IsChanged
                };

                Navigation.PushPopupAsyncFixed(p);
            });
        }

        /// <summary>
        /// Runs when the view model reports new items and rebuilds the title command, header and
        /// list.
        /// </summary>
        private void ViewModel_ItemsChanged(object sender, System.EventArgs e)
        {
            SetHeaderAndTitle();
            SetListItems();
        }

        protected override List<FormSection> GetListItems()
        {
            // No sections are produced until the view model has data; ViewModel_ItemsChanged calls
            // SetListItems again once it does.
            if (!ViewModel.GotData) return null;

            var inspectionPointSection = new FormSection { Title = L.T("Inspection points"), Children = GetInspectionPointItems() };

            // The heading warning that moving the location changes the extent is visible only for
            // registrations created from a planned 2D/3D registration.
            var locationSection = new FormSection
            {
                Children = new List<FormEntry>
                {
                    new HeadingEntry { Value = L.T("This is a planned registration. Changing the location affects the extent."), IsSubHeading = true, Visible = ViewModel.IsCreatedFromPlanned2D3DRegistration },
                    new NavigateMultiLineFormEntry(ViewModel, nameof(ViewModel.LocationTextFormatted)) { Label = L.T("Location"), Clicked = ChangeLocation, IsRequired = ViewModel.LocationRequired }
                }
            };

            var pagedAuxiliaryDataSection = new FormSection
            {
                Children = new List<FormEntry>
                {
                    new PhotoFormEntry(this, new Models.PhotoManager{ AdditionalActionClicked = PhotoFormEntry_AdditionalChoiceClicked }, ViewModel, nameof(ViewModel.Photos))
                    {
                        ItemDeleted = deletedDocument => ViewModel.OnDocumentAttachmentDeleted(deletedDocument),
                        IsRequired = ViewModel.PhotoRequired
                    },
                    new TextMultiLineFormEntry(ViewModel,nameof(ViewModel.Comment)) { Label = L.T("Comment"), MinimumLines = 2 , TextCompleted = OnTextCompleted }
                }
            };

            // Recorded on every build, so later in-place updates target the section of the current
            // table.
            _inspectionPointFormUid = inspectionPointSection.UID;
            return new List<FormSection> { inspectionPointSection, locationSection, pagedAuxiliaryDataSection };
        }

        private void PhotoFormEntry_AdditionalChoiceClicked(ActionSheetItem item, System.Action<List<DocumentFile>> edit, System.Action<List<DocumentFile>> finish)
        {
            // item.Data carries an option key; any key other than the three handled here does
            // nothing.
            var selectedOption = (string)item.Data;
            if (selectedOption.Equals("AnnotateDrawing"))
            {
                // ScreenCaptureLocation is passed in as the starting point. The callback adds the
                // captured files through edit and stores the returned location back on the view
                // model.
                RegistrationUtilities.TakeDrawingScreenshot(this, ViewModel.ScreenCaptureLocation,
                    (documentFiles, location) =>
                    {
                        edit(documentFiles);
                        ViewModel.ScreenCaptureLocation = location;
                    });
            }
            else if (selectedOption.Equals("ChooseFromFileStore"))
            {
                // The file store picker receives the current photos and completes through finish,
                // while the album picker and the screenshot path go through edit.
                var picker = FileStoreUtilities.GetFileStoreFilePickerPage(ViewModel.Photos, finish);
                Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(picker));
            }
            else if (selectedOption.Equals("ChooseFromPhotoAlbum"))
            {
                var picker = new SelectCaptureAlbumPage(edit);
                Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(picker));
            }
        }

        private void OnTextCompleted(TextMultiLineFormEntry entry)
        {
            // Each completed comment edit refreshes the recovery data, but only once the
            // registration counts as changed.
            if (ViewModel.IsChanged)
                ViewModel.SaveRecoveryData();
        }

        private List<FormEntry> GetInspectionPointItems()
        {
            // One navigable entry per selected item, labelled by number and subject, whose detail
            // button opens that item's detail popup. An Add or remove button always ends the list.
            var items = ViewModel.SelectedItems.Select(item => new NavigateFormEntry
            {
                Label = CalbedexUtil.Join(" ", item.ItemNumber, item.Subject),
                CellAccessory = AccessoryType.DisclosureIndicator,
                DetailClicked = () => Navigation.PushPopupAsyncFixed(new Views.Popups.ControlPlanItemDetails(ViewModel.ProjectID, item.ID))
            }).ToList<FormEntry>();

            items.Add(new ButtonFormEntry { Value = L.T("Add or remove"), TextColor = CalbedexColors.CalbedexGreen, Clicked = EditInspectionPoints, HorizontalTextAlignment = TextAlignment.Start });

            return items;
        }

        public async void EditInspectionPoints()
        {
            // Looks up the current control plan type, so the picker offers its present groups and
            // items.
            var type = await Caching.ProjectCache.Instance.ControlPlanConfiguration.GetControlPlanTypeAsync(ViewModel.ControlPlanID, ViewModel.TypeName);
            if (type == null)
            {
                // A missing type is reported as deleted, with a message that names an inspection
                // or test plan according to PlanType.
                var message = ViewModel.PlanType == ControlPlanTypeEnum.InspectionPlan ? L.T("The inspection plan type has been deleted.") : L.T("The test plan type has been deleted.");
                await DisplayAlert(message, null, L.T("OK"));
                return;
            }

            var itemGroups = new List<ViewModelSearchable<ListItem>.ItemGroup>();
            foreach (var group in type.Groups)
            {
                // Items tied to an attached checklist type are left out. An item starts checked
                // when SelectedItems contains it; a group with a blank name is shown as Unnamed
                // group.
                var items = group.Items.Where(item => item.AttachedChecklistTypeIdentifier == null).Select(item => new ListItem { Name = item.GetSubjectWithNumber(), Data = item, Checked = ViewModel.SelectedItems.Contains(item) });
                var name = string.IsNullOrWhiteSpace(group.Name) ? L.T("Unnamed group") : group.Name;
                var itemGroup = new ViewModelSearchable<ListItem>.ItemGroup(items) { Name = name };
                itemGroups.Add(itemGroup);
            }

            var page = new SelectItemPopupPage(L.T("Select"), itemGroups, new SelectItemPopupPage.Configuration { MultiSelect = true });
            // The handler replaces the whole selection, so unchecking an item here removes it from
            // the registration.
            page.ItemsSelected += InspectionPoints_ItemsSelected;
            await Navigation.PushPopupAsyncFixed(page);
        }

        private void InspectionPoints_ItemsSelected(object sender, List<ListItem> items)
        {
            // A null result sets SelectedItems to null, and any item whose Data is not an
            // APP_ControlPlanItem becomes a null entry.
            ViewModel.SelectedItems = items?.Select(item => item.Data as APP_ControlPlanItem).ToList();
            ViewModel.IsChanged = true;
            // The inspection section is refreshed in place before SetListItems rebuilds the list;
            // after that the picker popup is closed.
            UpdateInspectionPointSection();
            SetListItems();
            Navigation.PopPopupAsyncFixed();
        }

        private void UpdateInspectionPointSection()
        {
            Table.ClearSectionEntries(_inspectionPointFormUid);
            Table.AddEntries(_inspectionPointFormUid, GetInspectionPointItems());
            Table.NotifyItemsChanged();
        }

        private async void ChangeLocation()
        {
            // Planned registrations open a drawing page set up for the planned item; others open a
            // plain location picker. Both receive LocationClone, and Location is assigned only in
            // DrawingPage_OnLocationSelected.
            DrawingPage page;
            if (ViewModel.IsPlanned)
                page = DrawingUtilities.GetDrawingPageForPlannedItem(ViewModel.LocationClone, ViewModel.PlannedItem, ViewModel.PlanType);
            else
                page = new DrawingPage(ViewModel.LocationClone, Mode.SelectLocation, true);

            page.LocationSelected += DrawingPage_OnLocationSelected;
            // Popped is hooked so that both handlers are removed when the drawing page leaves,
            // however it is closed.
            page.Popped += DrawingPage_OnPopped;
            await Navigation.PushAsyncFixed(page);
        }

        private void DrawingPage_OnPopped(object sender, System.EventArgs e)
        {
            var drawingPage = (DrawingPage)sender;
            drawingPage.LocationSelected -= DrawingPage_OnLocationSelected;
            drawingPage.Popped -= DrawingPage_OnPopped;
        }

        private void DrawingPage_OnLocationSelected(object sender, BimSelection selection)
        {
            // Closes the drawing page, then marks the location as changed and flags it to be saved
            // with the registration.
            Navigation.PopAsyncFixed();
            ViewModel.IsChanged = true;
            ViewModel.Location = selection;
            ViewModel.LocationChanged = true;
            ViewModel.LocationAction = PostActionEnum.Save;
        }

        protected override async void AcceptHandler()
        {
            // A failed save keeps the page open. On success the callback receives the result
            // before the modal closes.
            if (!await ViewModel.Save()) return;
            var result = new RegistrationSentResult
            {
                Mode = ControlPlanUtilities.ControlPlanTypeToRegistrationMode(ViewModel.PlanType).Value,
                Type = RegistrationType.ControlPlanRegistration,
                PlanType = ViewModel.PlanType,
                ControlPlanRegistrationItemIDs = ViewModel.SelectedItemIDs,
                ControlPlanID = ViewModel.ControlPlanID,
                Selection = ViewModel.Location
            };
            RegistrationSentCallback?.Invoke(result);
            await Navigation.PopModalAsyncFixed();
        }

        protected override async Task<bool> CanCancel()
        {
            // With changes, the user chooses: discard clears recovery data and closes; save clears
            // it and closes only if Save succeeds. Cancel or any other answer keeps the page open.
            if (ViewModel.IsChanged)
            {
                var discardChanges = L.T("Discard changes");
                var saveChanges = L.T("Save changes");
                var destructionOption = await DisplayActionSheetFixed(L.T("Do you want to save the changes?"), L.T("Cancel"), discardChanges, saveChanges);
                if (destructionOption == discardChanges)
                {
                    ControlPlanDataRecovery.Clear();
                    return true;
                }
                if (destructionOption == saveChanges)
                {
                    ControlPlanDataRecovery.Clear();
                    return await ViewModel.Save();
                }
                return false;
            }

            // Nothing changed, so any leftover recovery data is dropped before closing.
            ControlPlanDataRecovery.Clear();
            return true;
        }

        protected override void DisposePage()
        {
            // Detaches the thumbs-down handler added in SetHeaderAndTitle, before the base
            // disposal runs.
            if (Table.Header is ThumbButtons thumbs)
                thumbs.ThumbsDownButtonClicked -= ControlPlanThumbButtons_ThumbsDownButtonClicked;
            base.DisposePage();
        }
    }
}
