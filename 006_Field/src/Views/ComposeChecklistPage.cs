/*
 * Builds and runs the checklist compose screen. Several constructors feed one private constructor,
 * and the view model's template becomes a single form section: either a flat list of header and
 * body entries, or, for hold-point checklists, blocks grouped under one heading per hold point.
 * Segmented choices, single-select lists, red counters and quick actions can open a task composer.
 * Its result comes back through a shared TaskCompletionSource and is added to the view model's
 * task list. Child pages and popups get their handlers on push and lose them when popped. The
 * Saved event closes the modal and reports through RegistrationSentCallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Models;
using Field.Models.Checklist;
using Field.Models.TaskDefectSafety;
using Field.Service;
using Field.Utilities;
using Field.Utilities.FieldModuleConfiguration;
using Field.ViewModels;
using Common.Controls;
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Common.Extensions;
using Common.Models;
using Common.Models.Checklist;
using Common.Services;
using Common.Utilities;
using Field.ModuleFileStore.Utilities;
using Field.ModuleFileStore.Views;
using Field.Views.Popups;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Common.Views.Checklist;
using Common.Views;
using Common.Services.Authentication;
using Common.Views.Popups;
using Common.ViewModels;
using Field.Utilities.Versioning;
using BimServer.ClientAPI;
using Common.ClientServicesAPI;
using Calbedex.GIS.Mobile;
using Rg.Plugins.Popup.Pages;
using Common.ViewModels.Authentication;
using Common.Views.Profile.Settings.General;

namespace Field.Views
{
    public class ComposeChecklistPage : Common.Views.ComposeChecklistPageBase, IComposePage
    {
        /// <summary>
        /// Pending result of the task composer opened by BeginComposeTask. Each call replaces it
        /// with a new source. The composer's RegistrationSentCallback completes it, and a newer
        /// call completes an older one with null first, so an earlier awaiting caller gets a
        /// result.
        /// </summary>
        private TaskCompletionSource<ChecklistTask> AddTaskAttachmentCompletionSource;

        /// <summary>
        /// Typed view of the base class's view model. The as-cast gives null for any other
        /// view-model type, but the private constructor, which every public constructor chains to,
        /// always passes a ComposeChecklistViewModel.
        /// </summary>
        private ComposeChecklistViewModel ViewModel
        {
            get
            {
                return base.ViewModel as ComposeChecklistViewModel;
            }
        }

        /// <summary>
        /// Called by ViewModel_Saved with a description of the sent registration, and handed on to
        /// the registration-type picker. When it is null, no one is told.
        /// </summary>
        public Action<RegistrationSentResult> RegistrationSentCallback { get; set; } = null;

        public ComposeChecklistPage(int checklistID, string title = null, bool getFromCache = true, bool isCreatedFromPlanned2D3DRegistration = false) : this(new ComposeChecklistViewModel(checklistID, title, getFromCache, isCreatedFromPlanned2D3DRegistration))
        {
            // Only this constructor and the planned-ID one report an opened registration; the
            // action, posted-checklist, checklist and recovery entry points do not.
            CalbedexUtil.AppRater.RegistrationOpened();
        }

        public ComposeChecklistPage(string plannedID, string title, BimSelection selection) : this(new ComposeChecklistViewModel(plannedID, title, selection))
        {
            CalbedexUtil.AppRater.RegistrationOpened();
        }

        public ComposeChecklistPage(ChecklistAction action) : this(new ComposeChecklistViewModel(action))
        {
        }

        public ComposeChecklistPage(APP_PostChecklist checklist, ChecklistTypeIdentifier identifier, BimSelection selection = null, PlannedItem plannedItem = null) : this(new ComposeChecklistViewModel(checklist, identifier, plannedItem, selection))
        {        
        }

        public ComposeChecklistPage(Field.Models.Checklist.Checklist checklist, BimSelection selection = null) : this(new ComposeChecklistViewModel(checklist, selection))
        {
        }

        /// <summary>
        /// Rebuilds the page from recovery data. Passing recovered: true reaches the base class and
        /// also stops the private constructor from adding the toolbar title button.
        /// </summary>
        public ComposeChecklistPage(ChecklistDataRecovery.ChecklistRecoveryDataContainer checklistContainer) : this(new ComposeChecklistViewModel(checklistContainer), recovered: true)
        {
        }

        /// <summary>
        /// Photo manager for attachments; the constructor wires its AdditionalActionClicked hook to
        /// OnAdditionalActionClicked.
        /// </summary>
        protected sealed override PhotoManagerBase PhotoManager { get; set; } = new PhotoManager();

        /// <summary>
        /// Every public constructor ends here. Saved stays subscribed until its own handler removes
        /// it, so a repeated save event cannot pop the page twice. InfoTextTapped stays subscribed
        /// for the page's lifetime.
        /// </summary>
        private ComposeChecklistPage(ComposeChecklistViewModel viewModel, bool recovered = false) : base(viewModel, recovered)
        {
            ViewModel.Saved += ViewModel_Saved;
            ViewModel.InfoTextTapped += InfoText_OnTapped;

            // The title button for switching registration type is offered only when the view model
            // allows it and the page was not rebuilt from recovery data.
            if (ViewModel.ShowToolbarTitleButton && !recovered)
            {
                this.SetToolbarTitleCommand(new ClickCommand(ToolbarTitleClicked));
            }

            PhotoManager.AdditionalActionClicked = OnAdditionalActionClicked;

        }

        /// <summary>
        /// Opens the registration-type picker on the main thread, pre-selecting the current
        /// checklist type and location. ConfirmBeforeSelection carries the unsaved-changes flag.
        /// The sent callback is forwarded, so a registration made from the picker reports to the
        /// same listener.
        /// </summary>
        private void ToolbarTitleClicked()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                var selectRegistrationType = new SelectRegistrationTypePage(
                    previouslySelectedID: null,
                    previouslySelectedChecklistTypeIdentifier: ViewModel.Checklist.TypeIdentifier,
                    previouslySelectedType: RegistrationType.Checklist, 
                    selection: ViewModel.Location,                        
                    sentCallback: RegistrationSentCallback)
                {
                    ParentPage = this, 
                    ConfirmBeforeSelection = ViewModel.IsChanged
                };
                
                Navigation.PushPopupAsyncFixed(selectRegistrationType, setDummyRendererLock: true);
            });
        }

        /// <summary>
        /// Header, zone-property and room-property items use this page's own entry builders; every
        /// other value type falls through to the base implementation.
        /// </summary>
        protected override FormEntry GetChecklistFormEntry(ChecklistTemplateItemBase templateItem, ChecklistItemBase checklistItem)
        {
            switch (templateItem.ValueType)
            {
                case TemplateValueType.Header:
                    return GetHeaderWorkDescriptionEntry(templateItem, checklistItem);
                case TemplateValueType.ZoneProperty:
                    return GetZonePropertyEntry(templateItem, checklistItem);
                case TemplateValueType.RoomProperty:
                    return GetRoomPropertyEntry(templateItem, checklistItem);
                default:
                    return base.GetChecklistFormEntry(templateItem, checklistItem);
            }
        }
        
        /// <summary>
        /// Builds the single form section. Hold-point checklists get their grouped layout instead.
        /// Otherwise the order is: work package (only when the template has work packages or a
        /// control plan), planned-registration heading, location, header entries, body entries,
        /// then a safety notice or a spacer, and finally the Completed switch.
        /// </summary>
        protected override List<FormSection> GetEditItems()
        {
         
            if (ViewModel.IsHoldPointsChecklist)
            {
                return GetHoldPointEditItems();
            }
            
            var result = new List<FormSection>();
            // An empty title keeps this one section without a visible caption.
            var headerSection = new FormSection { Title = "" };

            if (ViewModel.Template.HasWorkPackages() || ViewModel.Template.IsAttachedToControlPlan())
            {
                headerSection.Children.Add(GetWorkPackageEntry());
            }
            
            headerSection.Children.AddRange(new List<FormEntry>
            {
                new HeadingEntry{Value = L.T("This is a planned registration. Changing the location affects the extent."), Visible = ViewModel.IsCreatedFromPlanned2D3DRegistration, IsSubHeading = true},
                new NavigateMultiLineFormEntry(ViewModel, nameof(ViewModel.LocationTextFormatted), nameof(ViewModel.ShowLocation), nameof(ViewModel.LocationRequired))
                {
                    Label = L.T("Location"),
                    Clicked = Drawing_Clicked,
                    IsRequired = ViewModel.LocationRequired 
                },
            });
            // The base class uses this UID to find the section that holds the checklist items.
            MainSectionUID = headerSection.UID;

            // The template splits its items into header and body lists, which are turned into
            // entries separately below.
            var (header, body) = ViewModel.Template.GetItems();

            // Only the body entries pass through ShowVisibleItemsOnly; header entries are built
            // afterwards and are not filtered here.
            var bodyEntries = GetBodyEntries(body);

            ShowVisibleItemsOnly(bodyEntries);
            
            var headerEntries = GetHeaderEntries(header);
            
            headerSection.Children.AddRange(headerEntries);
            headerSection.Children.AddRange(bodyEntries);
            
            // The notice needs both a safety checklist and a current project with safety reports
            // on the dashboard. In every other case a spacer separates the items from the
            // Completed switch.
            if (ViewModel.Template.IsSafetyChecklist
                && UserCache.Instance.ProjectItemCache.CurrentProject.IsSafetyReportOnDashboardEnabled)
            {
                headerSection.Children.Add(new HeadingEntry
                {
                    Value = L.T("The safety report will be available for everyone upon completion."),
                    IsSubHeading = false
                });
            }
            else
            {
                headerSection.Children.Add(GetSectionSpacer());
            }

            // Bound to ViewModel.Closed by property name.
            headerSection.Children.Add(new BoolFormEntry(ViewModel, nameof(ViewModel.Closed))
            {
                Label = L.T("Completed (singular)", "Completed")
            });
            result.Add(headerSection);
            
            return result;
        }
        
        /// <summary>
        /// On iOS a close button always comes first, and that is all the toolbar holds until the
        /// view model is ready. A non-hold-point checklist then gets one Save button. A hold-point
        /// checklist gets buttons only when its current hold point is editable: a secondary Save
        /// changes, a primary send button labelled Complete or Forward from HoldPointAction, and,
        /// for approval hold points, a Return button with approve-prefixed send text.
        /// </summary>
        protected override List<ExtendedToolbarItem> GetToolbarItems()
        {
            var toolbarItems = new List<ExtendedToolbarItem>();
            if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
            {
                ExtendedToolbarItem closeButton = 
                    ToolbarExtensions.CreateCloseButton(
                        new ClickCommand(CancelHandler));
                
                toolbarItems.Add(closeButton);
            }

            if (!ViewModel.IsReady)
            {
                return toolbarItems;
            }
            
            var saveChecklistButton = new ExtendedToolbarItem()
            {
                Text = L.T("Save"),
                Order = ToolbarItemOrder.Primary,
                Priority = 1,
                Command = ViewModel.SaveCommand,
                AutomationId = "ComposeChecklistPageSaveButton",
            };
            // The enabled state is bound to SaveEnabled, so it follows the view model without the
            // toolbar being rebuilt.
            saveChecklistButton.SetBinding(ExtendedToolbarItem.IsEnabledProperty, nameof(ViewModel.SaveEnabled));

            if (ViewModel.IsHoldPointsChecklist)
            {
                // When the current hold point cannot be edited, no send, save-changes or return
                // button is added.
                if (ViewModel.ChecklistManager.CanEditHoldPoint(ViewModel.CurrentHoldPoint?.ID))
                {
                    var saveChangesChecklistButton = new ExtendedToolbarItem()
                    {
                        Text = L.T("Save changes"),
                        Order = ToolbarItemOrder.Secondary,
                        Command = new ClickCommand(ViewModel.SaveChanges)
                    };
                    toolbarItems.Add(saveChangesChecklistButton); 
                    
                    saveChecklistButton.IconImageSource = "Send.png";
                    saveChecklistButton.Text = ViewModel.HoldPointAction == HoldPointActionEnum.Complete ? L.T("Complete"): L.T("Forward");
                    toolbarItems.Add(saveChecklistButton);

                    if (ViewModel.CurrentHoldPoint.IsApproval)
                    {
                        // Priority is 1 on iOS and 0 on Android and UWP, which sets Return's place
                        // relative to the send button at priority 1.
                        int returnButtonPrio = CalbedexUtil.OnPlatform<int>(iOS: 1, Android: 0, UWP: 0);
                        var returnChecklistButton = new ExtendedToolbarItem()
                        {
                            Text = L.T("Return"),
                            Order = ToolbarItemOrder.Primary,
                            Priority = returnButtonPrio,
                            IconImageSource = "ReturnArrow.png",
                            Command = new ClickCommand(ReturnHoldPointButton_Clicked)
                        };
                        returnChecklistButton.SetBinding(ExtendedToolbarItem.IsEnabledProperty, nameof(ViewModel.SaveEnabled));

                        // Overwrites the label set a few lines above. For example, HoldPointAction
                        // Complete gives Approve, complete, and any other action gives Approve,
                        // forward.
                        saveChecklistButton.Text = ViewModel.HoldPointAction == HoldPointActionEnum.Complete ? L.T("Approve, complete"): L.T("Approve, forward");
                        toolbarItems.Add(returnChecklistButton);
                    }
                }
            }
            else
            {
                toolbarItems.Add(saveChecklistButton);
            }
            return toolbarItems;
        }

        /// <summary>
        /// Closes without asking when nothing changed, or when this is a hold-point checklist whose
        /// current hold point cannot be edited. Otherwise an action sheet asks. Discard clears
        /// recovery data and pops the modal. Save calls SaveChanges and clears recovery data but
        /// does not pop the page here. Cancel or dismissing the sheet does nothing.
        /// </summary>
        protected override async void CancelHandler()
        {
            var isHoldPoints = ViewModel.IsHoldPointsChecklist;
            // True only for a hold-point checklist whose current hold point is not editable; in
            // that case the prompt is skipped.
            var saveEnabled = isHoldPoints && !ViewModel.ChecklistManager.CanEditHoldPoint(ViewModel.CurrentHoldPoint?.ID);
            
            if (!ViewModel.IsChanged || saveEnabled)
            {
                ChecklistDataRecovery.Clear();
                await Navigation.PopModalAsyncFixed();
            }
            else
            {
                var confirmation = await this.DisplayActionSheetFixed(L.T("Do you want to save the changes?"),
                    L.T("Cancel"), L.T("Discard changes"), L.T("Save changes"));

                // The answer is matched against the same button texts passed to the action sheet,
                // so both places must produce identical strings.
                if (confirmation == L.T("Discard changes"))
                {
                    ChecklistDataRecovery.Clear();
                    await Navigation.PopModalAsyncFixed();
                }
                else if (confirmation == L.T("Save changes"))
                {
                    ViewModel.SaveChanges();
                    ChecklistDataRecovery.Clear();
                }
            }
        }
        
        /// <summary>
        /// Runs once, because it unsubscribes itself first. It pops the modal and builds a result
        /// with form mode, checklist type, location and type identifier. When the control plan can
        /// create registrations, the mode is replaced by the one mapped from the plan type, and the
        /// plan type and ID are added before the callback runs.
        /// </summary>
        private void ViewModel_Saved(object sender, EventArgs e)
        {
            ViewModel.Saved -= ViewModel_Saved;

            // Not awaited, so the result is built and the callback runs while the pop is still in
            // progress.
            Navigation.PopModalAsyncFixed();

            var registrationSentResult = new RegistrationSentResult()
            {
                Mode = RegistrationMode.Form,
                Type = RegistrationType.Checklist,
                Selection = ViewModel.Location,
                TypeIdentifier = ViewModel.Checklist.TypeIdentifier
            };
            if (ViewModel.ControlPlan?.CanCreateRegistrations ?? false)
            {
                registrationSentResult.Mode = ControlPlanUtilities.ControlPlanTypeToRegistrationMode(ViewModel.ControlPlan.PlanType)
                    .Value;
                registrationSentResult.PlanType = ViewModel.ControlPlan.PlanType;
                registrationSentResult.ControlPlanID = ViewModel.ControlPlan.ID;
            }
            RegistrationSentCallback?.Invoke(registrationSentResult);
        }

        /// <summary>
        /// The base records the choice first. A selected option linked to a task template then
        /// opens the composer for that template and stops. Otherwise, for fields with a safety
        /// category only, a red or yellow colour decoded from the option data opens the composer;
        /// any other colour value does nothing.
        /// </summary>
        protected override void ChecklistItem_SegmentedValueChanged(
            RegistrationItemFormEntry Entry,
            ChecklistTemplateItemBase templateItem,
            ChecklistItemBase checklistItem,
            SegmentedControlOption selectedOption)
        {
            base.ChecklistItem_SegmentedValueChanged(Entry, templateItem, checklistItem, selectedOption);

            var hasLinkedTask = ViewModel.ChecklistManager.TryGetLinkedTask(templateItem: templateItem, selectedItemKey: selectedOption?.Data, isTestPlan: ViewModel.IsTestPlan, out var linkedTaskID);
            if (hasLinkedTask)
            {
                var item = new TaskAttachmentItem(templateItem, checklistItem, linkedTaskID);
                AddAttachmentClicked(item);
                return;
            }
            
            var field = templateItem.CastAsField();
            if (field.SafetyCategoryID != null)
            {
                var colorValue = ColorRGYUtilities.DataStringToColor(selectedOption?.Data);
                switch (colorValue)
                {
                    case ColorRGY.Red:
                    case ColorRGY.Yellow:
                        AddAttachmentClicked(new ChecklistDisplayItem(templateItem, checklistItem));
                        break;
                }
            }
        }

        /// <summary>
        /// Only single-select lists can trigger a linked task. The lone selected key is looked up
        /// like a segmented choice, or null when nothing is selected. Multi-select lists never open
        /// the composer here.
        /// </summary>
        protected override void List_ItemsSelected(RegistrationItemFormEntry entry,
            List<ListItem> items,
            ChecklistItemBase checklistItem, ChecklistTemplateItemBase templateItem)
        {
            base.List_ItemsSelected(entry, items, checklistItem, templateItem);
            
            if (!templateItem.IsMultiSelect())
            {
                var value = checklistItem.ListSelectionValues?.SingleOrDefault();
                var hasLinkedTask = ViewModel.ChecklistManager.TryGetLinkedTask(templateItem: templateItem, selectedItemKey: value, isTestPlan: ViewModel.IsTestPlan, out int linkedTaskID);

                if (hasLinkedTask)
                {
                    var item = new TaskAttachmentItem(templateItem, checklistItem, linkedTaskID);
                    AddAttachmentClicked(item);
                }
            }
        }
        
        /// <summary>
        /// The red count is read before the base applies the change, so an increase can be
        /// detected. For example, going from 2 to 3 red on a safety field opens the task composer,
        /// while lowering it or changing only green does not. A missing earlier value counts as 0.
        /// </summary>
        protected override void ChecklistItem_CounterValueChanged(
            RegistrationItemFormEntry entry,
            RedGreenCounterValue counterValues,
            ChecklistTemplateItemBase templateItem,
            ChecklistItemBase checklistItem)
        {
            var itemValue = ViewModel.GetValueItem(templateItem, checklistItem.DynamicInstanceID);
            var oldValue = itemValue.SafetyCountValue?.RedCountValue ?? 0;
            
            base.ChecklistItem_CounterValueChanged(entry, counterValues, templateItem, checklistItem);
            if (counterValues.RedCountValue > oldValue)
            {
                var field = templateItem.CastAsField();
                if (field.SafetyCategoryID != null)
                {
                    AddAttachmentClicked(new ChecklistDisplayItem(templateItem, checklistItem));
                }
            }
        }

        /// <summary>
        /// The item detail page shares the view model's manager, checklist, template, task list and
        /// locations. It receives AddTaskAttachment, so tasks added there go through the same
        /// checks and completion source. Its two event handlers are removed again when it pops.
        /// </summary>
        protected override ChecklistItemPageBase GetChecklistItemPage(ChecklistTemplateItemBase templateItem, 
            ChecklistItemBase checklistItem)
        {
            var checklistItemViewModel = new ChecklistItemViewModel(
                checklistManager: ViewModel.ChecklistManager,
                checklistDisplayItem: new ChecklistDisplayItem(templateItem, checklistItem),
                checklist: ViewModel.Checklist,
                template: ViewModel.Template,
                tasks: ViewModel.Tasks,
                screenCaptureLocation: ViewModel.ScreenCaptureLocation, 
                isNewChecklist: ViewModel.IsNew,
                checklistLocation: ViewModel.Location);
            
            var checklistItemPage = new ChecklistItemPage(checklistItemViewModel, AddTaskAttachment);
            checklistItemPage.LocationScreenCaptured += ChecklistItemPage_OnLocationScreenCaptured;
            checklistItemPage.Popped += ChecklistItemPage_OnPopped;
            return checklistItemPage;
        }

        private void ChecklistItemPage_OnPopped(object sender, EventArgs e)
        {
            var checklistItemPage = (ChecklistItemPage) sender;
            checklistItemPage.LocationScreenCaptured -= ChecklistItemPage_OnLocationScreenCaptured;
            checklistItemPage.Popped -= ChecklistItemPage_OnPopped;
        }

        /// <summary>
        /// Keeps the capture location chosen on the item page; AnnotateDrawingClicked starts later
        /// screenshots from it.
        /// </summary>
        private void ChecklistItemPage_OnLocationScreenCaptured(object sender, BimSelection screenCaptureLocation)
        {
            ViewModel.ScreenCaptureLocation = screenCaptureLocation;
        }

        /// <summary>
        /// Planned checklists open the planned item's drawing page in test-plan mode. Other
        /// checklists open in select mode when the location may change, and in view mode otherwise.
        /// Handlers are attached before the push and removed in DrawingPage_OnPopped.
        /// </summary>
        private async void Drawing_Clicked()
        {
            DrawingPage drawingPage;
            var selectLocation = ViewModel.GetSelectLocation();

            if (ViewModel.IsPlanned)
            {
                drawingPage = DrawingUtilities.GetDrawingPageForPlannedItem(selectLocation, ViewModel.PlannedItem, ControlPlanTypeEnum.TestPlan, true);
            }
            else
            {
                drawingPage = new DrawingPage(selectLocation, ViewModel.CanChangeLocation ? Mode.SelectLocation : Mode.ViewLocation, ViewModel.CanChangeLocation, false, true);
            }
            
            drawingPage.LocationSelected += DrawingPage_OnLocationSelected;
            drawingPage.Popped += DrawingPage_OnPopped;
            
            await Navigation.PushAsyncFixed(drawingPage);
        }

        private void DrawingPage_OnPopped(object sender, EventArgs e)
        {
            var drawingPage = (DrawingPage) sender;
            drawingPage.LocationSelected -= DrawingPage_OnLocationSelected;
            drawingPage.Popped -= DrawingPage_OnPopped;
        }

        /// <summary>
        /// Stores the new location and flags it as changed. Every BIM, zone and room property item
        /// the manager lets this checklist edit is then recomputed from the selection, and the
        /// drawing page is popped. Only the checklist item values are written here, not the form
        /// entries.
        /// </summary>
        private void DrawingPage_OnLocationSelected(object sender, BimSelection selection)
        {
            ViewModel.Location = selection;
            ViewModel.Checklist.LocationChanged = true;
            foreach (var templateItem in EntryTemplateDictionary)
            {
                var item = templateItem.Value;
                var type = item.TemplateItem.ValueType;
                if (type == TemplateValueType.BIMProperty && ViewModel.ChecklistManager.CanEditItem(item.TemplateItem))
                {
                    item.ChecklistItem.Value = ComposeChecklistViewModelBase.GetBIMPropertyValue(selection, item.TemplateItem);
                }
                if (type == TemplateValueType.ZoneProperty && ViewModel.ChecklistManager.CanEditItem(item.TemplateItem))
                {
                    item.ChecklistItem.Value = ComposeChecklistViewModel.GetZonePropertyValue(selection, item.TemplateItem);
                }
                if (type == TemplateValueType.RoomProperty && ViewModel.ChecklistManager.CanEditItem(item.TemplateItem))
                {
                    item.ChecklistItem.Value = ComposeChecklistViewModel.GetRoomPropertyValue(selection, item.TemplateItem);
                }

            }
            Navigation.PopAsyncFixed();
        }
        

        /// <summary>
        /// A header item shows its current display value and opens a single-choice popup of work
        /// descriptions when tapped.
        /// </summary>
        private FormEntry GetHeaderWorkDescriptionEntry(ChecklistTemplateItemBase templateItem, ChecklistItemBase checklistItem)
        {
            var value = ViewModel.ChecklistManager.GetDisplayValue(templateItem, checklistItem, true);

            var entry = new NavigateFormEntry(templateItem.Name, value);
            entry.IsRequired = ViewModel.GetIsRequired(templateItem);
            entry.Clicked = () => WorkDescription_Clicked(entry, templateItem, checklistItem);
            return entry;
        }
        
        /// <summary>
        /// The local handlers let both cancel and select remove both subscriptions, so neither
        /// stays attached after the popup closes. A selection then updates the item.
        /// </summary>
        private void WorkDescription_Clicked(NavigateFormEntry entry, ChecklistTemplateItemBase templateItem, ChecklistItemBase checklistItem)
        {
            var items = checklistItem.GetWorkDescriptionItems();
 
            var page = new SelectItemPopupPage(templateItem.Name, items, new SelectItemPopupPage.Configuration
            {
                MultiSelect = false
            });

            void OnCancelled(object o, EventArgs e)
            {
                Unsubscribe();
            }

            void OnItemSelected(object o, ListItem item)
            {
                Unsubscribe();
                WorkDescription_ItemSelected(entry, item, checklistItem);
            }

            page.Cancelled += OnCancelled;
            page.ItemSelected += OnItemSelected;

            void Unsubscribe()
            {
                page.ItemSelected -= OnItemSelected;
                page.Cancelled -= OnCancelled;
            }

            Navigation.PushPopupAsyncFixed(page);
        }

        /// <summary>
        /// Closes the popup first, stores the selected item's ID as a string value, and shows the
        /// item's name on the entry.
        /// </summary>
        private void WorkDescription_ItemSelected(NavigateFormEntry entry, ListItem item, ChecklistItemBase checklistItem)
        {
            Navigation.PopPopupAsyncFixed();
            ViewModel.UpdateItem(checklistItem, item.ID.ToString());
            entry.Value = item.Name;
        }
        
        /// <summary>
        /// Hold-point layout. The list header is cleared when neither the info text nor the
        /// no-location label is shown. Then come the work package entry, the default hold point's
        /// block, and one block for each non-default hold point in template order. Finally all
        /// entries are filtered by visibility.
        /// </summary>
        private List<FormSection> GetHoldPointEditItems()
        {
            if (!ViewModel.ShowInfoText && !ViewModel.ShowNoLocationLabel)
            {
                EditView.Header = null;
                EditView.HeaderTemplate = null;
            }

            var (headerItems, bodyItems) = ViewModel.Template.GetItems();

            var result = new FormSection()
            {
                Children = new List<FormEntry>()
            };
            result.Children.Add(GetWorkPackageEntry());
            
            var defaultHoldPointItems = GetDefaultHoldPointEntries(headerItems, bodyItems);
            result.Children.AddRange(defaultHoldPointItems);
            
            foreach (var holdpoint in ViewModel.Template.HoldPoints)
            {
                if (!holdpoint.IsDefault)
                {
                    result.Children.AddRange(GetHoldPointEntries(holdpoint, bodyItems));
                }
            }
            
            MainSectionUID = result.UID;

            ShowVisibleItemsOnly(result.Children);
            
            return new List<FormSection>()
            {
                result
            };
        }
        
        /// <summary>
        /// The label reads inspection point when the template is attached to a control plan, and
        /// work package otherwise. It can be changed only on new checklists; existing ones show it
        /// read-only, with no tap action or disclosure arrow.
        /// </summary>
        private FormEntry GetWorkPackageEntry()
        {
            var isAttachedToControl = ViewModel.Template.IsAttachedToControlPlan();

            return new NavigateMultiLineFormEntry(ViewModel, nameof(ViewModel.WorkPackageAndFlowName))
            {
                Label = isAttachedToControl ? L.T("Inspection point") : L.T("Work package"),
                Clicked = ViewModel.IsNew ? SelectWorkPackage_Clicked : (Action)null,
                IsRequired = ViewModel.IsNew,
                IsReadOnly = !ViewModel.IsNew,
                CellAccessory = ViewModel.IsNew ? AccessoryType.DisclosureIndicator : AccessoryType.None
            };
        }
        
        /// <summary>
        /// The default hold point carries the header items, the location entry and its own body
        /// items.
        /// </summary>
        private List<FormEntry> GetDefaultHoldPointEntries(List<ChecklistTemplateItemBase> headerItems, List<ChecklistTemplateItemBase> bodyItems)
        {
            var list = new List<FormEntry>();

            // First throws when no hold point in the template is marked default.
            var defaultHoldPoint = ViewModel.Template.HoldPoints.First(x => x.IsDefault);

            list.Add(GetHoldPointHeadingEntry(defaultHoldPoint));
            
            if (ViewModel.HasHoldPointReturnMessage(defaultHoldPoint.ID))
            {
                var returnMessageEntry = GetHoldPointReturnEntry(ViewModel.CurrentHoldPointReturnDescription, ViewModel.CurrentHoldPointReturnBy);
                list.Add(returnMessageEntry);
            }

            if (ViewModel.ShowLocation)
            {
                // No visibility property is bound here, unlike the flat layout. Editability
                // follows the default hold point rather than CanChangeLocation.
                list.Add(new NavigateMultiLineFormEntry(ViewModel, nameof(ViewModel.LocationTextFormatted), null, nameof(ViewModel.LocationRequired))
                {
                    Label = L.T("Location"),
                    Clicked = Drawing_Clicked,
                    IsReadOnly = !ViewModel.ChecklistManager.CanEditHoldPoint(defaultHoldPoint.ID)
                });
            }
            
            var header = headerItems;
            // Body items belong to hold points by HoldPointID. An item whose ID matches no hold
            // point in the template is left out of this layout.
            var body = bodyItems.Where(x => x.CastAsField().HoldPointID == defaultHoldPoint.ID).ToList();
            
            list.AddRange(GetHeaderEntries(header, false));
            list.AddRange(GetBodyEntries(body, false));
            
            return list;
        }
        
        /// <summary>
        /// Builds one non-default hold point's heading plus its body items, if it has any. For the
        /// current hold point it also records the heading as the scroll target, with automatic
        /// scrolling enabled only when that hold point is editable.
        /// </summary>
        private List<FormEntry> GetHoldPointEntries(APP_ChecklistHoldPoint holdPoint, List<ChecklistTemplateItemBase> bodyItems)
        {
            var list = new List<FormEntry>();

            var holdPointHeadingEntry = GetHoldPointHeadingEntry(holdPoint);
            if(holdPoint == ViewModel.CurrentHoldPoint)
            {
                ScrollToEntryUID = holdPointHeadingEntry.UID;
                AutoScrollToEntry = ViewModel.ChecklistManager.CanEditHoldPoint(holdPoint.ID);
            }
            list.Add(holdPointHeadingEntry);
            
            if (ViewModel.HasHoldPointReturnMessage(holdPoint.ID))
            {
                var returnMessageEntry = GetHoldPointReturnEntry(ViewModel.CurrentHoldPointReturnDescription, ViewModel.CurrentHoldPointReturnBy);
                list.Add(returnMessageEntry);
            }

            var body = bodyItems.Where(x => x.CastAsField().HoldPointID == holdPoint.ID).ToList();
            
            if (body.Any())
            {
                list.AddRange(GetBodyEntries(body, false));
            }
            
            return list;
        }

        /// <summary>
        /// Chooses the status icon. Hold points listed after the current one get a circle, and
        /// earlier ones a checkmark, all in light grey. The current one also gets a checkmark once
        /// the checklist is closed, and a dark blue arrow while it is open. With no current hold
        /// point, every heading shows a checkmark. Headings are read-only when their hold point
        /// cannot be edited.
        /// </summary>
        private HoldPointHeadingEntry GetHoldPointHeadingEntry(APP_ChecklistHoldPoint holdpoint)
        {
            var isReadOnly = !ViewModel.ChecklistManager.CanEditHoldPoint(holdpoint.ID);
            var isCurrentHoldPoint = holdpoint == ViewModel.CurrentHoldPoint;
            var holdPoints = ViewModel.Template.HoldPoints;

            // True when this hold point's index in the template list is greater than the current
            // one's. For example, with A, B, C and B current, only C gets true.
            var currentIndex = ViewModel.CurrentHoldPoint != null && holdPoints.FindIndex(x => x.ID == holdpoint.ID) > holdPoints.FindIndex(x => x.ID == ViewModel.CurrentHoldPoint.ID);

            var holdPointIcon = currentIndex ? "CircleSmall.png" : "CheckmarkSmall.png";
            var holdPointIconTint = CalbedexColors.GrayLight;
            
            if (!ViewModel.Closed && isCurrentHoldPoint)
            {
                holdPointIcon = "ArrowRightSmall.png";
                holdPointIconTint = CalbedexColors.BlueDark;
            }
            
            var headingEntry = new HoldPointHeadingEntry {Value = holdpoint.Name, StatusIcon = holdPointIcon, StatusIconTintColor = holdPointIconTint, IsReadOnly = isReadOnly, HoldPointID = holdpoint.ID};
            
            if (holdpoint.IsApproval)
            {
                // Approval hold points show an approval label and use a bottom padding of 2.
                headingEntry.BottomPadding = 2;
                headingEntry.ShowApprovalLabel = true;
            }

            return headingEntry;
        }
        
        /// <summary>
        /// Yellow notice with the return description and who returned it, separated by a blank
        /// line.
        /// </summary>
        private HeadingEntry GetHoldPointReturnEntry(string description, string returnedBy)
        {
            return new HeadingEntry
            {
                Value = description + "\n\n" + returnedBy,
                BackgroundColor = CalbedexColors.Yellow,
                TopPadding = 5,
                TextSize = NamedSize.Small,
                IsSmallCapsiOS = false,                
            };
        }

        protected override bool UpdateVisibleItems(List<FormEntry> entries)
        {
            if (!ViewModel.IsHoldPointsChecklist)
            {
                return base.UpdateVisibleItems(entries);
            }

            return UpdateVisibleHoldPointItems(entries);
        }

        /// <summary>
        /// Walks entries in order and treats each hold-point heading as the start of a block. The
        /// heading and every entry after it, up to the next heading, take its visibility from the
        /// manager's visible hold points. Entries before the first heading stay visible. Only the
        /// visible entries go to the base pass, so hidden blocks are not evaluated there. Returns
        /// true if either pass changed any visibility.
        /// </summary>
        private bool UpdateVisibleHoldPointItems(List<FormEntry> entries)
        {
            var visibleChanged = false;

            var visibleHoldPoints = ViewModel.ChecklistManager.GetVisibleHoldPoints();
            // ToDictionary throws on duplicate keys, so the visible hold points must have unique
            // IDs.
            var visibleHPDictionary = visibleHoldPoints.ToDictionary(x => x.ID);
            
            var visibleEntries = new List<FormEntry>();
            // Starts true, so the work package and any other entries before the first heading are
            // always shown.
            var visible = true;
            
            foreach (var entry in entries)
            {
                if (entry is HoldPointHeadingEntry holdPointHeading)
                {
                    visible = visibleHPDictionary.ContainsKey(holdPointHeading.HoldPointID);
                }

                if (entry.Visible != visible)
                {
                    visibleChanged = true;
                }
                
                entry.Visible = visible;
                if (entry.Visible)
                {
                    visibleEntries.Add(entry);
                }
            }

            var bodyVisibleChanged = base.UpdateVisibleItems(visibleEntries);
            
            // A changed hold-point action means the send button's label may differ, so the toolbar
            // is rebuilt.
            if (ViewModel.UpdateHoldPointAction(visibleHoldPoints))
            {
                base.SetupToolbarItems();
            }
            
            return visibleChanged || bodyVisibleChanged;
        }
        
        /// <summary>
        /// For hold-point checklists the choices are supervisor roles for this checklist type that
        /// the user is on, with the current role checked. Otherwise the manager supplies work
        /// packages and control points. WorkPackagePage_ItemSelected casts Data back, so each list
        /// must carry the matching type.
        /// </summary>
        private void SelectWorkPackage_Clicked()
        {
            List<ListItem> items;
            
            if (ViewModel.IsHoldPointsChecklist)
            {
                items = ProjectCache.Instance.ChecklistConfiguration.HoldPointRoles.Where(x => x.ChecklistTypeID == ViewModel.Template.TypeID && x.IsSuperVisorRole && x.IsUserOnRole).Select(x => new ListItem
                {
                    Name = x.WorkPackageName,
                    Data = x,
                    Checked = ViewModel.Checklist.HoldPointCurrentRoleID == x.RoleID
                }).ToList();
            }
            else
            {
                items = ViewModel.ChecklistManager.GetWorkPackageAndControlPointsListItems();                
            }
            
            var title = ViewModel.Template.IsAttachedToControlPlan() ? L.T("Select inspection point") : L.T("Select work package");
            var page = new SelectItemPopupPage(title, items);
            page.ItemSelected += WorkPackagePage_ItemSelected;
            page.Popped += WorkPackagePage_Popped;
            
            Navigation.PushPopupAsyncFixed(page);
        }

        private void WorkPackagePage_Popped(object sender, EventArgs e)
        {
            var page = (SelectItemPopupPage) sender;
            page.ItemSelected -= WorkPackagePage_ItemSelected;
            page.Popped -= WorkPackagePage_Popped;
        }

        /// <summary>
        /// Data is cast to the type SelectWorkPackage_Clicked put there; any other Data would
        /// throw. After the popup closes, recovery data is saved so it includes the choice.
        /// </summary>
        private void WorkPackagePage_ItemSelected(object sender, ListItem item)
        {
            if (ViewModel.IsHoldPointsChecklist)
            {
                var workPackage = (APP_ChecklistHoldPointRole) item.Data;
                ViewModel.CurrentHoldPointRole = workPackage;
            }
            else
            {
                var workPackage = (ChecklistWorkPackage) item.Data;
                ViewModel.WorkPackage = workPackage;
            }
            
            Navigation.PopPopupAsyncFixed();
            ViewModel.SaveRecoveryData();
        }

        /// <summary>
        /// With unsaved changes, the user is first warned that they are lost on return, and
        /// declining stops here. The popup lists the hold points from GetPreviousHoldPoints and is
        /// prefilled with any earlier return target and description.
        /// </summary>
        private async void ReturnHoldPointButton_Clicked()
        {
            if (ViewModel.IsChanged)
            {
                var confirm = await DisplayAlert(null, L.T("Any changes in the current hold point will be lost upon returning."), L.T("Return"), L.T("Cancel"));
                if (!confirm)
                {
                    return;
                }
            }
            
            var page = new HoldPointReturnPopup(ViewModel.GetPreviousHoldPoints(), ViewModel.Checklist.HoldPointReturnID, ViewModel.Checklist.HoldPointReturnDescription);
            page.SendClicked += HoldPointReturnPopup_SendClicked;
            page.Popped += HoldPointReturnPopup_Popped;
            
            await PopupNavigation.Instance.PushAsyncFixed(page);
        }

        private void HoldPointReturnPopup_Popped(object sender, EventArgs e)
        {
            var popup = (HoldPointReturnPopup) sender;
            popup.SendClicked -= HoldPointReturnPopup_SendClicked;
            popup.Popped -= HoldPointReturnPopup_Popped;
        }

        /// <summary>
        /// Closes the popup, then sets the target hold point, the Return action and the description
        /// on the checklist, so Save runs with all three in place.
        /// </summary>
        private async void HoldPointReturnPopup_SendClicked(object sender, (string description, int selectedHoldpointID) holdPointReturnValue)
        {
            await PopupNavigation.Instance.PopAsyncFixed();
            
            ViewModel.Checklist.HoldPointReturnID = holdPointReturnValue.selectedHoldpointID;
            ViewModel.HoldPointAction = HoldPointActionEnum.Return;
            ViewModel.Checklist.HoldPointReturnDescription = holdPointReturnValue.description;
            
            ViewModel.Save();
        }
        
        /// <summary>
        /// A null task means the composer was refused or replaced. Otherwise the task joins the
        /// view model's list and the item is marked changed.
        /// </summary>
        private async void AddAttachmentClicked(ChecklistDisplayItem checklistDisplayItem)
        {
            var task = await AddTaskAttachment(checklistDisplayItem);
            if (task == null)
            {
                return;
            }

            ViewModel.Tasks.Add(task);
            checklistDisplayItem.ChecklistItem.IsChanged = true;
        }

        /// <summary>
        /// Checks run in this order. A linked template not allowed for the control plan item's
        /// inspection plan returns null without a message. Test plans, and repetition items (those
        /// with a dynamic instance ID) when dynamic tasks are not allowed, show an alert and return
        /// null. Saved checklists go straight to the composer. New ones must be confirmed, pass
        /// form validation and be quick-saved first.
        /// </summary>
        private async Task<ChecklistTask> AddTaskAttachment(ChecklistDisplayItem checklistDisplayItem)
        {
            if (ViewModel.ControlPlanItem?.ID != null)
            {
                var taskDisplayItem = checklistDisplayItem as TaskAttachmentItem;
                if (taskDisplayItem != null)
                {
                    // Applies only to TaskAttachmentItem with a control plan item present; plain
                    // items skip this check.
                    if (!ProjectCache.Instance.TaskConfiguration.GetAllowedTemplatesForInspectionPlan(ViewModel.ControlPlanItem.ID).Any(x => x.TypeID == taskDisplayItem.LinkedTaskTemplateID))
                    {
                        return null;
                    }
                }
            }
            
            if (ViewModel.IsTestPlan)
            {
                await DisplayAlert(L.T("Tasks cannot be added to this checklist"),
                    L.T("Checklists on test plans cannot have tasks attached."),
                    L.T("OK"));

                return null;
            }
                
            if (!string.IsNullOrWhiteSpace(checklistDisplayItem.ChecklistItem?.DynamicInstanceID) && !ViewModel.AllowDynamicItemTasks)
            {
                await DisplayAlert(L.T("You cannot add tasks to a repetition field"),
                    null,
                    L.T("OK"));
                
                return null;
            }

            if (!ViewModel.IsNew)
            {
                return await BeginComposeTask(checklistDisplayItem);
            }

            var doSaveAndComposeTask = await DisplayAlert(L.T("Do you want to save the checklist?"),
                L.T("The checklist needs to be saved before you can attach a task."),
                L.T("Save and continue"),
                L.T("Cancel"));

            if (!doSaveAndComposeTask)
            {
                return null;
            }
                
            if (!await ViewModel.ValidateForm())
            {
                return null;
            }

            // The checklist is saved before the composer opens, so the task below is built from
            // the checklist's ID and guid after the save.
            ViewModel.QuickSave();
            return await BeginComposeTask(checklistDisplayItem);
        }

        /// <summary>
        /// Creates a new task tied to this checklist, item and repetition instance, and opens the
        /// composer modally. The returned task completes through the composer's callback, or with
        /// null if another call replaces the completion source.
        /// </summary>
        private async Task<ChecklistTask> BeginComposeTask(ChecklistDisplayItem checklistDisplayItem)
        {
            var templateItem = checklistDisplayItem.TemplateItem.CastAsField();
            var checklistItem = checklistDisplayItem.ChecklistItem.CastAsField();

            // Completes any earlier pending compose with null before the source is replaced, so at
            // most one caller is waiting.
            AddTaskAttachmentCompletionSource?.TrySetResult(null);
            AddTaskAttachmentCompletionSource = new TaskCompletionSource<ChecklistTask>();

            var task = TaskUtilities.CreateTask();
            task.ChecklistID = ViewModel.Checklist.ID;
            task.ChecklistGuid = ViewModel.Checklist.Guid;
            task.ChecklistDataClassItemID = checklistItem.Key;
            task.ChecklistDataClassItemIDDynamicInstanceID = checklistItem.DynamicInstanceID;
            task.ChecklistTemplateID = ViewModel.Template.ID;
            task.Title = checklistDisplayItem.TemplateItem.Name;
            
            int? safetyCategoryID = null;     
            bool selectTaskType = true;
            bool isLinkedToTaskTemplate = false;
            
            // A linked template fixes the task type. A safety checklist uses the first
            // safety-issue template (0 if there is none) and passes the item's safety category.
            // Otherwise the user picks the type in the composer.
            if (checklistDisplayItem is TaskAttachmentItem taskDisplayItem)
            {
                task.TypeID = taskDisplayItem.LinkedTaskTemplateID;
                selectTaskType = false;
                isLinkedToTaskTemplate = true;
            }
            else if (ViewModel.Template.IsSafetyChecklist)
            {
                safetyCategoryID = templateItem.SafetyCategoryID;
                selectTaskType = false;
                task.TypeID = ProjectCache.Instance.TaskConfiguration
                    .GetTemplates()
                    .FirstOrDefault(x => x.IsSafetyIssue)?.TypeID ?? 0;
            }

            // A 3D cube location without screenshot bytes is not passed on; any other location,
            // including null, is passed unchanged.
            var screenshotLocation = ViewModel.Location?.LocationType == LocationType.Cube3D && ViewModel.Location?.CubeViewScreenshotBytes == null ? null : ViewModel.Location;
            var page = new ComposeTaskPage(task, screenshotLocation, selectTaskType, null, false, null, ViewModel.ControlPlanItem, safetyCategoryID, null, ViewModel.Checklist.TypeIdentifier, isLinkedToTaskTemplate, false);

            // Runs once, because it clears itself first. It links the sent task to this item
            // through its guid and prefix, keyed by template key and repetition instance, and
            // marks the item changed.
            page.RegistrationSentCallback = registrationSentResult =>
            {
                page.RegistrationSentCallback = null;
                var newChecklistTask = new ChecklistTask
                {
                    TaskGuid = registrationSentResult.Guid,
                    ChecklistID = ViewModel.Checklist.ID,
                    IdentificationField = registrationSentResult.Prefix,
                    
                    Key = templateItem.Key,
                    DynamicInstanceID = checklistItem.DynamicInstanceID,
                    FillColor = 0xFFFFFF
                };
                
                checklistItem.IsChanged = true;

                // Completes the pending await in BeginComposeTask with the new link.
                this.AddTaskAttachmentCompletionSource.TrySetResult(newChecklistTask);
            };
            
            await Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(page));
            return await AddTaskAttachmentCompletionSource.Task;
        }

        /// <summary>
        /// Handles the photo manager's extra actions by string key. Annotate and album results go
        /// to the edit callback, and file-store picks go to the finish callback. Unknown keys are
        /// ignored.
        /// </summary>
        private void OnAdditionalActionClicked(ActionSheetItem actionSheetItem, 
            Action<List<DocumentFile>> edit, 
            Action<List<DocumentFile>> finish)
        {
            var selectAction = (string) actionSheetItem.Data;
            switch (selectAction)
            {
                case "AnnotateDrawing":
                    AnnotateDrawingClicked(edit);
                    break;
                case "ChooseFromFileStore":
                    AddBoxFilesClicked(finish);
                    break;
                case "ChooseFromPhotoAlbum":
                    AddAlbumPhotosClicked(edit);
                    break;
            }
        }

        /// <summary>
        /// Uses the same keys as OnAdditionalActionClicked plus one for adding a task. Annotations
        /// and album photos go through EditPhotos, and file-store picks through UpdatePhotos, for
        /// the given item.
        /// </summary>
        protected override void OnQuickActionClicked(string selectAction, ChecklistTemplateItemBase templateItem, ChecklistItemBase checklistItem)
        {
            switch (selectAction)
            {
                case "AnnotateDrawing":
                    AnnotateDrawingClicked(photos => EditPhotos(photos, templateItem, checklistItem));
                    break;
                case "ChooseFromFileStore":
                    AddBoxFilesClicked(photos => UpdatePhotos(photos, templateItem, checklistItem));
                    break;
                case "quick_action_add_task":
                    AddAttachmentClicked(new ChecklistDisplayItem(templateItem, checklistItem));
                    break;
                case "ChooseFromPhotoAlbum":
                    AddAlbumPhotosClicked(photos => EditPhotos(photos, templateItem, checklistItem));
                    break;
            }
        }

        
        /// <summary>
        /// Starts a drawing screenshot from the last capture location. When it finishes, the files
        /// go to the callback and the location used becomes the new capture location.
        /// </summary>
        private void AnnotateDrawingClicked(Action<List<DocumentFile>> edit)
        {
            RegistrationUtilities.TakeDrawingScreenshot(this, ViewModel.ScreenCaptureLocation, (documentFiles, location) =>
            {
                edit.Invoke(documentFiles);
                ViewModel.ScreenCaptureLocation = location;
            });
        }
        
        /// <summary>
        /// Opens the file-store picker modally with nothing preselected; the picked files go to the
        /// supplied callback.
        /// </summary>
        private void AddBoxFilesClicked(Action<List<DocumentFile>> finishedClicked)
        {
            var folderPage = FileStoreUtilities.GetFileStoreFilePickerPage(new List<DocumentFile>(), finishedClicked);
            Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(folderPage));
        }

        private void AddAlbumPhotosClicked(Action<List<DocumentFile>> edit)
        {
            var selectCaptureAlbumPage = new SelectCaptureAlbumPage(edit);
            Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(selectCaptureAlbumPage));
        }




        /// <summary>
        /// The value comes from the current location when one can be derived; a blank derived value
        /// keeps the stored value. The entry is horizontal with no accessory, and read-only when
        /// the manager forbids editing the item.
        /// </summary>
        private FormEntry GetZonePropertyEntry(ChecklistTemplateItemBase templateItem, ChecklistItemBase checklistItem)
        {
            var value = ComposeChecklistViewModel.GetZonePropertyValue(ViewModel.Location, templateItem);

            if (!string.IsNullOrWhiteSpace(value))
            {
                checklistItem.Value = value;
            }

            var result = new ZonePropertyEntry();
            result.Label = templateItem.Name;
            result.Value = checklistItem.Value;
            result.CellAccessory = AccessoryType.None;
            result.Orientation = NavigateFormEntry.CellOrientation.Horizontal;

            result.IsReadOnly = !ViewModel.ChecklistManager.CanEditItem(templateItem);
            
            return result;
        }
        
        /// <summary>
        /// Same as GetZonePropertyEntry but derives a room property. It also builds a
        /// ZonePropertyEntry, so UpdateItem handles it through the zone branch.
        /// </summary>
        private FormEntry GetRoomPropertyEntry(ChecklistTemplateItemBase templateItem, ChecklistItemBase checklistItem)
        {
            var value = ComposeChecklistViewModel.GetRoomPropertyValue(ViewModel.Location, templateItem);

            if (!string.IsNullOrWhiteSpace(value))
            {
                checklistItem.Value = value;
            }

            var result = new ZonePropertyEntry();
            result.Label = templateItem.Name;
            result.Value = checklistItem.Value;
            result.CellAccessory = AccessoryType.None;
            result.Orientation = NavigateFormEntry.CellOrientation.Horizontal;

            result.IsReadOnly = !ViewModel.ChecklistManager.CanEditItem(templateItem);
            
            return result;
        }

        /// <summary>
        /// Copies a property entry's checklist item value back onto the entry and reports whether
        /// the text differed. The lookup by entry UID throws if the entry is missing from
        /// EntryTemplateDictionary. All other entries use the base update.
        /// </summary>
        protected override void UpdateItem(FormEntry item, out bool valuesHaveChanged)
        {
            valuesHaveChanged = false;
            if (item is ZonePropertyEntry zpe)
            {
                var newValue = EntryTemplateDictionary[zpe.UID].ChecklistItem.Value;
                if (zpe.Value != newValue)
                {
                    zpe.Value = newValue;
                    valuesHaveChanged = true;
                }
            }
            else if (item is RoomPropertyEntry rpe)
            {
                var newValue = EntryTemplateDictionary[rpe.UID].ChecklistItem.Value;
                if (rpe.Value != newValue)
                {
                    rpe.Value = newValue;
                    valuesHaveChanged = true;
                }
            }
            else
            {
                base.UpdateItem(item, out valuesHaveChanged);
            }
        }

        /// <summary>
        /// For hold-point checklists the info text scrolls to the recorded hold-point heading.
        /// Otherwise it opens the control plan item details popup, which reads ControlPlanItem.ID.
        /// </summary>
        private void InfoText_OnTapped(object sender, EventArgs eventArgs)
        {
            if(ViewModel.IsHoldPointsChecklist)
            {
                ScrollToEntry(false);
                return;
            }
            
            var page = new ControlPlanItemDetails(ViewModel.ProjectID, ViewModel.ControlPlanItem.ID);
            Navigation.PushPopupAsyncFixed(page);
        }
    }
}
