/*
 * Shows the registrations for one control plan item and lets the user filter, search, create, open
 * and export them. The constructor builds the view model, binds it, starts a background update,
 * then builds the toolbar and the filter button row. Each filter button opens a selection page
 * whose callback writes into the view model's filter, after which RefreshFilter reassigns the
 * filter and rebuilds the buttons. Taps on list rows are routed by row kind and registration type
 * to a compose page, checklist page, report page or PDF viewer. Event handlers attached to child
 * pages are removed again when those pages pop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common;
using Common.Caching.Synchronization;
using Common.Controls;
using Common.DependencyServices;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using Common.ViewModels;
using Common.Views;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Models;
using Field.Service;
using Field.Services;
using Field.Models.Checklist;
using Field.Utilities;
using Field.ViewModels;
using Field.ViewModels.Popups;
using Field.Views.Popups;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Field.Views {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ControlPlanRegistrationListPage : ExtendedContentPage {
		/// <summary>
		/// Member names double as GroupButtonItem IDs and are parsed back with Enum.Parse on click,
		/// so each ID string must match a member name exactly.
		/// </summary>
		private enum FilterButtonType { MoreFilters, RegistrationType, Status, Building, Zone, Level, Room }

		/// <summary>
		/// Also set as the BindingContext, so the XAML bindings and this code-behind share one view
		/// model instance.
		/// </summary>
		public ControlPlanRegistrationListViewModel ViewModel;

		private bool justCreated = true;

		private bool ZoneIsLocked => !string.IsNullOrWhiteSpace(this.ViewModel.ZoneName)
									|| !string.IsNullOrWhiteSpace(this.ViewModel.RoomExternalID);

		/// <summary>
		/// The optional arguments are passed straight to the view model, which uses them to scope
		/// the list, for example to a zone, a locked building, an element or a room.
		/// </summary>
		public ControlPlanRegistrationListPage(int controlPlanItemID, string zoneName = null, int? filterLockedBuildingBaseID = null, string elementUniqueID = null, string roomExternalID = null, bool zoneOnMap = false) {
			this.ViewModel = new ControlPlanRegistrationListViewModel(controlPlanItemID, zoneName, filterLockedBuildingBaseID, elementUniqueID, roomExternalID, zoneOnMap);
			this.BindingContext = this.ViewModel;
			// The update runs on the thread pool and is not awaited, so the page builds while data
			// loads; the OnlyOnFaulted continuation sends only a failed update to crash reporting.
			Task.Run(() => this.ViewModel.Update(true, false)).ContinueWith(CrashReporting.ReportError, TaskContinuationOptions.OnlyOnFaulted);

			// Must run before SetupToolbarItems, because that method ends by assigning
			// FilterButtonGroup.Buttons, and the named XAML element only exists after
			// InitializeComponent.
			this.InitializeComponent();
			this.SetupToolbarItems();
		}

		private void SetupToolbarItems() {
			var showOnDrawingItem = new ExtendedToolbarItem() { Text = L.T("Show on drawing"), Order = ToolbarItemOrder.Secondary, Command = new ClickCommand(this.ShowOnDrawing_OnClicked) };

			var filterItem = new ExtendedToolbarItem() { Text = L.T("Filter (verb)", "Filter"), Order = ToolbarItemOrder.Secondary, Command = new ClickCommand(this.Filter_OnClicked) };

			var toolbarItems = new List<ExtendedToolbarItem>() { filterItem, showOnDrawingItem };
			// Filter and "Show on drawing" are always shown; the create button and the offline
			// download item are added only for users who may create registrations.
			if (ViewModel.CanCreateRegistrations) {
				var createRegistrationItem = new ExtendedToolbarItem() { IconImageSource = "Plus.png", Order = ToolbarItemOrder.Primary, Command = new ClickCommand(this.Compose_OnClicked) };

				var offlineItem = new ExtendedToolbarItem {
					Text = L.T("Prepare for offline"),
					Order = ToolbarItemOrder.Secondary,
					Command = new ClickCommand(this.Download_OnClicked),
				};

				toolbarItems.Add(createRegistrationItem);
				toolbarItems.Add(offlineItem);
			}

			this.SetToolbarItems(toolbarItems);

			// The filter button row is built here as part of initial setup and rebuilt later
			// whenever the filter changes.
			SetupFilterButtonGroup();
		}

		/// <summary>
		/// Opens a new registration for the current control plan item: a checklist page when the
		/// item has an attached checklist type, otherwise a simple registration page when
		/// permissions allow.
		/// </summary>
		private async void Compose_OnClicked() {
			Analytics.TrackEvent("Registration", "New", "ControlPlanRegistrationListPage");
			// Analytics is recorded before this guard, so the event is tracked even when the user
			// lacks create rights.
			if (!this.ViewModel.CanCreateRegistrations)
				return;

			Page page = null;
			string reason, reasonDescription;

			// Item4 of the tuple returned by the configuration lookup is the control plan item
			// used below.
			var controlPlanItem = ProjectCache.Instance.ControlPlanConfiguration.GetControlPlanInformationFromItem(this.ViewModel.Item.ID).Item4;

			if (controlPlanItem.AttachedChecklistTypeIdentifier != null) {
				var (checklistPage, reasonDenied, description) = await FieldChecklistUtilities.GetAttachedChecklistPage(controlPlanItem.AttachedChecklistTypeIdentifier);

				page = checklistPage;
				reason = reasonDenied;
				reasonDescription = description;

				// The checklist page is cast to IComposePage so that, once the registration is
				// sent, the user is taken to the drawing the same way as for simple registrations.
				if (page != null)
					((IComposePage)page).RegistrationSentCallback = GoToDrawingAfterRegistration;
			}
			else {
				// The new registration is built before the permission check; it is only used when
				// both canEdit and canCreate are true.
				var newComposeRegistration = ControlPlanUtilities.GetNewControlPlanRegistration(controlPlanItem.ID);

				(bool canCreate, bool canEdit, string editReason, string editReasonDescription) = ControlPlanUtilities.CanEditControlPlanRegistration(new List<int> { controlPlanItem.ID });
				reason = editReason;
				reasonDescription = editReasonDescription;

				if (canEdit && canCreate) {
					page = new ComposeControlPlanRegistrationPage(newComposeRegistration) {
						RegistrationSentCallback = GoToDrawingAfterRegistration,
					};
				}
			}

			// A null page means the request was denied in whichever branch ran, so the alert shows
			// that branch's reason and description.
			if (page != null) {
				await this.Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(page));
			}
			else {
				await DisplayAlert(reason, reasonDescription, L.T("OK"));
			}
		}

		private void SetupFilterButtonGroup() {
			// A count of zero gives no badge, while for example 3 shows the badge "3".
			string CountToBadge(int count) => count == 0 ? null : count.ToString();

			// The "more filters" icon, Type and Status are always present; Building, Zone, Level
			// and Room are added below depending on lock state, project data and the current
			// selection.
			var buttons =
				new List<GroupButtonItem> {
					new GroupButtonItem { Image = "FilterSmall.png", ID = FilterButtonType.MoreFilters.ToString() },
					new GroupButtonItem {
						// Registration Type
						Text = L.T("Type"),
						ID = FilterButtonType.RegistrationType.ToString(),
						Badge = CountToBadge(ViewModel.ControlPlanRegistrationFilter.RegistrationTypeCount),
					},
					new GroupButtonItem {
						// Status
						Text = L.T("Status"),
						ID = FilterButtonType.Status.ToString(),
						Badge = CountToBadge(ViewModel.ControlPlanRegistrationFilter.StatusCount),
					},
				};

			// Building appears only when neither zone nor building is locked and the project has
			// more than one building; a null building list makes the comparison false. Its badge
			// is "1" when a building or map is chosen or "show all without" is selected.
			if (!this.ViewModel.IsFilterZoneLocked && !this.ViewModel.IsFilterBuildingLocked && ProjectCache.Instance.Bim.Buildings?.Count > 1)
				buttons.Add(new GroupButtonItem {
					// Building
					Text = L.T("Building"),
					ID = FilterButtonType.Building.ToString(),
					Badge = this.ViewModel.ControlPlanRegistrationFilter.Building?.Building != null || this.ViewModel.ControlPlanRegistrationFilter.BuildingSelectionType == FilterSelectionType.ShowAllWithout || this.ViewModel.ControlPlanRegistrationFilter.Building?.IsMap == true ? "1" : null,
				});

			// Zone-locked pages get none of the Zone, Level or Room buttons.
			if (!this.ViewModel.IsFilterZoneLocked) {
				// Zone needs a building selection other than "show all without", either no map
				// selection or an infrastructure project, and at least one zone layer.
				if (this.ViewModel.ControlPlanRegistrationFilter.BuildingSelectionType != FilterSelectionType.ShowAllWithout
					 && (this.ViewModel.ControlPlanRegistrationFilter.Building?.IsMap != true || UserCache.Instance.ProjectItemCache.CurrentProject.IsInfrastructure)
					 && ProjectCache.Instance.ProjectConfiguration.ZoneLayers?.Any() == true)
					buttons.Add(new GroupButtonItem {
						// Zone
						Text = L.T("Zone"),
						ID = FilterButtonType.Zone.ToString(),
						Badge = CountToBadge(this.ViewModel.ControlPlanRegistrationFilter.ZoneCount),
					});

				// Level and Room are offered only once a specific building is selected, since both
				// are read from that building's data.
				if (this.ViewModel.ControlPlanRegistrationFilter.Building?.Building != null) {
					buttons.Add(new GroupButtonItem {
						// Level
						Text = L.T("Level"),
						ID = FilterButtonType.Level.ToString(),
						Badge = CountToBadge(ViewModel.ControlPlanRegistrationFilter.LevelCount),
					});

					// Room appears when level selection is not "show all without" and the building
					// data has a room entry with HasRooms on the chosen level, or on any level
					// when no level is chosen.
					if (this.ViewModel.ControlPlanRegistrationFilter.LevelSelectionType != FilterSelectionType.ShowAllWithout
						 && ProjectCache.Instance.Bim.GetBuildingData(this.ViewModel.ControlPlanRegistrationFilter.Building.Building.BaseID).Rooms?.Any(roomData => (ViewModel.ControlPlanRegistrationFilter.Level == null || ViewModel.ControlPlanRegistrationFilter.Level.ID == roomData.LevelID) && (roomData?.HasRooms ?? false)) == true)
						buttons.Add(new GroupButtonItem {
							// Room
							Text = L.T("Room"),
							ID = FilterButtonType.Room.ToString(),
							Badge = CountToBadge(ViewModel.ControlPlanRegistrationFilter.RoomCount),
						});
				}
			}

			// Assigning replaces the whole button list, so the row always reflects the latest
			// filter.
			this.FilterButtonGroup.Buttons = buttons;
		}

		/// <summary>
		/// Translates a button ID back to its enum member and opens the matching selection page;
		/// each page receives the current value, a callback that stores the result in the filter,
		/// and RefreshFilter.
		/// </summary>
		private void FilterButtonGroup_OnButtonClicked(object sender, GroupButtonItem item) {
			if (item == null)
				return;

			// Enum.Parse throws ArgumentException for an ID that is not a member name.
			var type = (FilterButtonType)Enum.Parse(typeof(FilterButtonType), item.ID);
			// Selection is cleared first so the row shows no button as selected while the
			// selection page is open.
			this.FilterButtonGroup.SelectedButtonID = null;
			switch (type) {
				case FilterButtonType.MoreFilters:
					this.Filter_OnClicked();
					break;
				case FilterButtonType.RegistrationType:
					FilterUtilities.ShowSelectRegistrationTypePage(
						ViewModel.ControlPlanRegistrationFilter.SelectedControlPlanRegistrationTypes, filterResult => {
							ViewModel.ControlPlanRegistrationFilter.SelectedControlPlanRegistrationTypes = filterResult.SelectedItems;
						}, this.RefreshFilter, ViewModel.IsInspectionPlan);
					break;
				case FilterButtonType.Status:
					FilterUtilities.ShowSelectRegistrationStatusPage(ViewModel.PlanType, ViewModel.ControlPlanRegistrationFilter.SelectedStatus,
						filterResult => ViewModel.ControlPlanRegistrationFilter.SelectedStatus = filterResult.SelectedItems,
						this.RefreshFilter);
					break;
				case FilterButtonType.Building:
					FilterUtilities.ShowSelectBuildingPage(this.ViewModel.ControlPlanRegistrationFilter.Building, ViewModel.ControlPlanRegistrationFilter.BuildingSelectionType,
						 filterResultBuildings => {
							 this.ViewModel.ControlPlanRegistrationFilter.BuildingSelectionType = filterResultBuildings.FilterSelectionType;
							 // Only the first selected building is kept, so the building filter
							 // holds a single building.
							 this.ViewModel.ControlPlanRegistrationFilter.Building = filterResultBuildings.SelectedItems?.FirstOrDefault();
							 // The room selection is reset because rooms are read per building and
							 // may not exist in the newly chosen one.
							 this.ViewModel.ControlPlanRegistrationFilter.ResetRoom();
						 }, this.RefreshFilter);
					break;

				case FilterButtonType.Zone:
					ZoneUtilities.ShowSelectZonePage(this.ViewModel.ControlPlanRegistrationFilter.Zones, ViewModel.ControlPlanRegistrationFilter.ZoneSelectionType,
						 filterResultZones => {
							 this.ViewModel.ControlPlanRegistrationFilter.ZoneSelectionType = filterResultZones.FilterSelectionType;
							 this.ViewModel.ControlPlanRegistrationFilter.Zones = filterResultZones.SelectedItems;
						 }, this.RefreshFilter);
					break;
				case FilterButtonType.Level:
					FilterUtilities.ShowSelectLevelPage(this.ViewModel.ControlPlanRegistrationFilter.Level, this.ViewModel.ControlPlanRegistrationFilter.Building?.Building, this.ViewModel.ControlPlanRegistrationFilter.LevelSelectionType,
						 filterResultLevel => {
							 this.ViewModel.ControlPlanRegistrationFilter.LevelSelectionType = filterResultLevel.FilterSelectionType;
							 this.ViewModel.ControlPlanRegistrationFilter.Level = filterResultLevel.SelectedItems?.FirstOrDefault();
							 // Rooms are recomputed from the new level so the room filter stays
							 // consistent with it.
							 this.ViewModel.ControlPlanRegistrationFilter.UpdateRoomsFromLevel();
						 }, this.RefreshFilter);
					break;
				case FilterButtonType.Room:
					FilterUtilities.ShowSelectRoomPage(this.ViewModel.ControlPlanRegistrationFilter.Rooms, this.ViewModel.ControlPlanRegistrationFilter.Building?.Building, ViewModel.ControlPlanRegistrationFilter.RoomSelectionType, this.ViewModel.ControlPlanRegistrationFilter.Level,
						 filterResultRooms => {
							 this.ViewModel.ControlPlanRegistrationFilter.RoomSelectionType = filterResultRooms.FilterSelectionType;
							 this.ViewModel.ControlPlanRegistrationFilter.Rooms = filterResultRooms.SelectedItems;
						 }, this.RefreshFilter);
					break;
			}
		}

		/// <summary>
		/// The filter page gets a clone, so edits there do not touch the live filter until
		/// FilterSelected delivers the result.
		/// </summary>
		private async void Filter_OnClicked() {
			var page = new ControlPlanRegistrationFilterMainPage((ControlPlanRegistrationFilter)this.ViewModel.Filter.Clone(), this.ViewModel.IsFilterZoneLocked, this.ViewModel.IsFilterBuildingLocked);
			// Both handlers are removed in ControlPlanRegistrationFilterMainPage_OnPopped, so the
			// popped page keeps no references to this page.
			page.FilterSelected += this.ControlPlanRegistrationFilterMainPage_OnFilterSelected;
			page.Popped += this.ControlPlanRegistrationFilterMainPage_OnPopped;
			await this.Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(page));
		}

		private void ControlPlanRegistrationFilterMainPage_OnPopped(object sender, EventArgs e) {
			var page = (ControlPlanRegistrationFilterMainPage)sender;
			page.FilterSelected -= this.ControlPlanRegistrationFilterMainPage_OnFilterSelected;
			page.Popped -= this.ControlPlanRegistrationFilterMainPage_OnPopped;
		}

		/// <summary>
		/// Applies the filter chosen on the main filter page, rebuilds the button row to match,
		/// then closes the modal page.
		/// </summary>
		private void ControlPlanRegistrationFilterMainPage_OnFilterSelected(object sender, ControlPlanRegistrationFilter filter) {
			this.ViewModel.Filter = filter;
			this.SetupFilterButtonGroup();
			this.Navigation.PopModalAsyncFixed();
		}

		/// <summary>
		/// Shows an activity popup driven by the view model's offline download model; closeOnDone
		/// closes it when the download finishes.
		/// </summary>
		private async void Download_OnClicked() {
			Analytics.TrackEvent("Registration", "Download", "ControlPlanRegistrationListPage");
			var popup = new ActivityPopupPage(ViewModel.GetOfflineDownloadViewModel(), closeOnDone: true);
			popup.Closed += this.OfflineDownloadClosed;
			await Navigation.PushPopupAsyncFixed(popup);
		}

		/// <summary>
		/// Runs the unsubscription and the removal of all popups on the main thread, whichever
		/// thread raised Closed.
		/// </summary>
		private void OfflineDownloadClosed(object sender, ActivityPopupViewModelBase.ClosedEvent args) {
			Device.BeginInvokeOnMainThread(() => {
				(sender as ActivityPopupPage).Closed -= this.OfflineDownloadClosed;
				this.Navigation.PopAllPopupAsyncFixed();
			});
		}

		/// <summary>
		/// Opens a drawing selection tree seeded with the location in the current filter;
		/// GotDrawing receives the chosen selection and GetCount is passed along for counting.
		/// </summary>
		private void ShowOnDrawing_OnClicked() {
			Analytics.TrackEvent("Registration", "Show on drawing", "ControlPlanRegistrationListPage");
			var selection = this.ViewModel.ControlPlanRegistrationFilter.GetSelection();
			var viewOnDrawingPopup = new DrawingSelectionTreePage(GotDrawing, selection, Mode.ViewRegistrations, ViewModel.GetCount);
			this.Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(viewOnDrawingPopup));
		}

		/// <summary>
		/// Closes the tree page, then opens the drawing with a filter narrowed to the chosen
		/// selection.
		/// </summary>
		private void GotDrawing(BimSelection selection) {
			this.Navigation.PopModalAsyncFixed();
			// A clone is changed so the list's own filter stays as it was.
			var filter = (ControlPlanRegistrationFilter)ViewModel.ControlPlanRegistrationFilter.Clone();
			filter.UpdateRoomsFromLevel(selection);
			filter.RemoveLocationFiltering(false);
			// The adjusted filter is also saved to the project settings before the drawing page is
			// built from it.
			ProjectCache.Instance.Settings.SetControlPlanRegistrationFilter(filter);

			var page = new DrawingPage(filter, selection, Mode.ViewRegistrations, false, false);

			this.Navigation.PushAsyncFixed(page);
		}

		/// <summary>
		/// The search runs on every text change, not only on submit.
		/// </summary>
		private void SearchTextChanged(object sender, TextChangedEventArgs args) => ViewModel.PerformSearch(args.NewTextValue);

		/// <summary>
		/// The search has already run on text change, so the search button only removes focus from
		/// the bar.
		/// </summary>
		private void SearchButtonPressed(object sender, EventArgs e) => (sender as SearchBar)?.Unfocus();

		/// <summary>
		/// The current ChecklistView.SelectedItem is read rather than the event args; rows are
		/// either pending outbox actions or synced compact items.
		/// </summary>
		private async void OnItemSelected(object sender, SelectedItemChangedEventArgs e) {
			switch (this.ChecklistView.SelectedItem) {
				// Outbox rows are reopened from their pending action, and only while
				// TryGetActionIfAvailable still finds it.
				case RegistrationAction outboxItem:
					switch (outboxItem.Type) {
						case ControlPlanRegistrationTypeEnum.Task:
							if (Outbox<TaskAction>.Instance.TryGetActionIfAvailable(outboxItem.Guid, out var taskAction)) {
								var composeTaskPage = new ComposeTaskPage(
									 taskAction.Data, null, false, taskAction,
									 false, null, null, null, null, null, false);

								await Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(composeTaskPage));
							}

							break;
						case ControlPlanRegistrationTypeEnum.Checklist:
							if (Outbox<ChecklistAction>.Instance.TryGetActionIfAvailable(outboxItem.Guid, out var checklistAction)) {
								// A queued checklist opens only when its template is available;
								// otherwise the returned reason is shown.
								var (_, isTemplateAvailable, isTemplateAvailableReason, isTemplateAvailableTitle) = FieldChecklistUtilities.IsChecklistTemplateAvailable(checklistAction.TypeID);
								if (isTemplateAvailable) {
									await Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(FieldChecklistUtilities.GetComposeChecklistPage(checklistAction)));
								} else {
									await DisplayAlert(isTemplateAvailableReason, isTemplateAvailableTitle, L.T("OK"));
								}
							}

							break;
						case ControlPlanRegistrationTypeEnum.Simple:
							// Simple registrations are permission-checked before the outbox
							// lookup, unlike tasks and checklists.
							if (await this.CanEditRegistration(outboxItem.ControlPlanItemIDs))
								if (Outbox<ControlPlanRegistrationAction>.Instance.TryGetActionIfAvailable(outboxItem.Guid, out var action))
									await this.OpenOutboxRegistration(action);

							break;
					}
					break;
				// Synced rows: tasks open a report page; other types open an editable page for
				// users who may create registrations, otherwise a PDF.
				case ControlPlanRegistrationCompactItem item:
					if (item.Type == ControlPlanRegistrationTypeEnum.Task) {
						var reportPage = new ReportPage(new ReportViewModel(item.ID));
						await Navigation.PushAsyncFixed(reportPage);
						return;
					}

					// CanCreateRegistrations selects between editing and read-only viewing.
					if (this.ViewModel.CanCreateRegistrations) {
						if (!await this.CanEditRegistration(item.ControlPlanItemIDs))
							return;

						var page = this.GetControlPlanRegistrationPage(item);
						if (page != null) {
							await Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(page));
						} else {
							// GetControlPlanRegistrationPage can return a null page from the
							// checklist utilities; the row is then deselected so it can be tapped
							// again.
							this.ChecklistView.DeselectItem();
						}
					}
					else {
						// A planned registration has nothing to view yet, so a user without create
						// rights gets a permission alert instead.
						if (item.Status == CombinedCheckStatusEnum.Planned) {
							this.ChecklistView.DeselectItem();
							await DisplayAlert(null, L.T("You do not have permission to create this registration."), L.T("OK"));
							return;
						}

						var pdf = this.GetPdfForReadOnlyRegistration(item);
						await Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(pdf));
					}

					break;
			}
		}

		/// <summary>
		/// Returns false only when both canEdit and canCreate are false, so either right is enough
		/// to continue.
		/// </summary>
		private async Task<bool> CanEditRegistration(List<int> controlPlanItemIDs) {
			(bool canCreate, bool canEdit, string reason, string reasonDescription) = ControlPlanUtilities.CanEditControlPlanRegistration(controlPlanItemIDs);

			if (!canEdit && !canCreate) {
				// The list selection is cleared before the alert so the same row can be selected
				// again afterwards.
				this.ChecklistView.SelectedItem = null;
				await DisplayAlert(reason, reasonDescription, L.T("OK"));
				return false;
			}

			return true;
		}

		/// <summary>
		/// Picks one of four pages: planned or existing registration, each as checklist or simple
		/// type. Planned items open a compose page from Checklist.PlannedID; existing ones open by
		/// item ID.
		/// </summary>
		private Page GetControlPlanRegistrationPage(ControlPlanRegistrationCompactItem item) {
			Page page;
			if (item.Type == ControlPlanRegistrationTypeEnum.Checklist) {
				if (item.Status == CombinedCheckStatusEnum.Planned) {
					page = FieldChecklistUtilities.GetComposeChecklistPage(item.TypeID, item.Checklist.PlannedID, item.Title);
				}
				else {
					page = FieldChecklistUtilities.GetChecklistPage(item.TypeID, item.ID, item.Title, item.Checklist.IsCreatedFromPlanned2D3DChecklist);
				}
			}
			else {
				if (item.Status == CombinedCheckStatusEnum.Planned) {
					page = new ComposeControlPlanRegistrationPage(item.Checklist.PlannedID, item.Title);
				}
				else {
					page = new ComposeControlPlanRegistrationPage(item.ID, item.Title, item.Checklist.IsCreatedFromPlanned2D3DChecklist);
				}
			}

			return page;
		}

		private PDFViewerPage GetPdfForReadOnlyRegistration(ControlPlanRegistrationCompactItem item) {
			// The URL function is deferred until PDFViewerPage calls it; it then runs the print
			// service call on the thread pool with default export settings.
			async Task<string> getUrlFunc() => await Task.Run(async () =>
				 (await (await WS.GetPrintService()).PrintChecklistAsync(item.ID, new ChecklistExportSettings())).Value);

			return PDFViewerPage.GetPage(getUrlFunc, item.Title, true);
		}

		/// <summary>
		/// Outbox registrations reopen in the compose page with the same after-send callback used
		/// for new registrations.
		/// </summary>
		private async Task OpenOutboxRegistration(ControlPlanRegistrationAction action) {
			var composeRegistrationPage = new ComposeControlPlanRegistrationPage(action) {
				RegistrationSentCallback = GoToDrawingAfterRegistration,
			};

			await this.Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(composeRegistrationPage));
		}

		private void GoToDrawingAfterRegistration(RegistrationSentResult result) {
			var page = RegistrationUtilities.GetDrawingAfterRegistrationSent(result);
			// A null page means there is no drawing to show after sending, so nothing is pushed.
			if (page != null)
				Navigation.PushAsyncFixed(page);
		}

		protected override void OnAppearing() {
			base.OnAppearing();
			this.justCreated = false;
			// Clearing the selection each time the page appears lets the user tap the same row
			// again after returning, since selection events fire only when the selection changes.
			ChecklistView.SelectedItem = null;
		}

		/// <summary>
		/// Adds the checklist type, type name and subject to the base text to identify this page
		/// instance.
		/// </summary>
		public override string ToString() => $"{base.ToString()} TypeID={this.ViewModel.ReflectedChecklistTypeID} TypeName={this.ViewModel.TypeName} Subject={ViewModel.Subject}";

		/// <summary>
		/// StatusBar is null-conditional, so disposal also works when the element was never
		/// created.
		/// </summary>
		protected override void DisposePage() {
			this.StatusBar?.Dispose();
		}

		/// <summary>
		/// Opens the details popup for the control plan item shown by this page.
		/// </summary>
		private void InfoTapped(object sender, EventArgs e) => this.Navigation.PushPopupAsyncFixed(new ControlPlanItemDetails(ViewModel.ProjectID, ViewModel.Item.ID));

		/// <summary>
		/// Assigning Filter to itself sends the unchanged value through its setter again, so any
		/// work done there reruns after a selection page changes the filter in place.
		/// </summary>
		private void RefreshFilter() {
			ViewModel.Filter = ViewModel.Filter;
			SetupFilterButtonGroup();
		}

		/// <summary>
		/// Eventhandler for when item is tapped in more menu
		/// </summary>
		private async void MoreButtonClicked(object sender, object selectedItem) {
			// The selected item is cast directly, so a row of another type would throw
			// InvalidCastException.
			var controlPlanCompactItem = (ControlPlanRegistrationCompactItem)selectedItem;
			var identificationField = controlPlanCompactItem.Title;
			var actionSheetItems = new List<ActionSheetItem>();
			//Download checklist
			var downloadChecklistItem = new ActionSheetItem(L.T("Download PDF"), "Download.png");
			// An ID of 0, or one still queued in the checklist outbox, counts as uploading.
			var isUploading = controlPlanCompactItem.ID == 0 || Outbox<ChecklistAction>.Instance.ContainsAction(controlPlanCompactItem.ID);
			//Can't print checklist that are planned or being uploaded
			if (controlPlanCompactItem.Status != CombinedCheckStatusEnum.Planned && !isUploading) {
				// Download PDF is the only possible action, offered only for registrations that
				// are neither planned nor uploading.
				actionSheetItems.Add(downloadChecklistItem);
			}

			//Check if any action sheet items is added
			if (actionSheetItems.Count == 0) {
				// Reached when the only action was filtered out, for example for a planned
				// registration.
				await DisplayAlert(L.T("No actions"), null, L.T("OK"));
				return;
			}

			// The result is compared by reference with downloadChecklistItem to find which action
			// was picked.
			var actionSheetResult = await ActionSheet.Show(actionSheetItems, identificationField);
			//If download checklist is chosen
			if (actionSheetResult == downloadChecklistItem) {
				//If not connected offline
				if (!DependencyServiceFactory.AppUtils.IsInternetAvailable()) {
					// The report is produced by an online print service, so nothing is attempted
					// offline.
					await DisplayAlert(L.T("No connection"), L.T("You must be online to download the report."), L.T("OK"));
					return;
				}

				// Simple and checklist registrations share the checklist print page; tasks use the
				// task report page.
				switch (controlPlanCompactItem.Type) {
					case ControlPlanRegistrationTypeEnum.Simple:
					case ControlPlanRegistrationTypeEnum.Checklist:
						this.ShowChecklistPrintPage(controlPlanCompactItem.ID);
						break;
					case ControlPlanRegistrationTypeEnum.Task:
						this.ShowDownloadTaskReportPage(identificationField, controlPlanCompactItem.ID);
						break;
					// Any other registration type throws.
					default: throw new ArgumentOutOfRangeException(nameof(controlPlanCompactItem.Type));
				}
			}
		}

		/// <summary>
		/// Opens the print settings popup for one checklist; both handlers are removed in
		/// ChecklistPrintPage_Popped.
		/// </summary>
		private void ShowChecklistPrintPage(int checklistID) {
			var page = new PrintChecklistPopupPage(checklistID, false);
			page.PrintSettingsSelected += this.ChecklistPrintPage_PrintSettingsSelected;
			page.Popped += this.ChecklistPrintPage_Popped;
			this.Navigation.PushPopupAsyncFixed(page);
		}

		private void ChecklistPrintPage_Popped(object sender, EventArgs e) {
			var page = (PrintChecklistPopupPage)sender;
			page.PrintSettingsSelected -= this.ChecklistPrintPage_PrintSettingsSelected;
			page.Popped -= this.ChecklistPrintPage_Popped;
		}

		/// <summary>
		/// The ID and settings are read from the args before the settings popup is popped, then
		/// used by the deferred URL function.
		/// </summary>
		private async void ChecklistPrintPage_PrintSettingsSelected(object sender, ChecklistPrintArgs printArgs) {
			int checklistID = printArgs.ChecklistID;
			var printSettings = printArgs.ChecklistExportSettings;
			await this.Navigation.PopPopupAsyncFixed();

			// The print call runs on the thread pool only when PDFViewerPage requests the URL; the
			// viewer title comes from the page title, not the row title.
			async Task<string> getUrlFunc() => await Task.Run(async () => (await (await WS.GetPrintService()).PrintChecklistAsync(checklistID, printSettings)).Value);
			var page = PDFViewerPage.GetPage(getUrlFunc, this.ViewModel.PageTitle, true);
			await Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(page));
		}

		private async void ShowDownloadTaskReportPage(string identificationField, int taskID) {
			// The chosen attachment and image-size settings are passed to the task PDF report
			// call.
			var page = new PrintTaskPopupPage();
			page.PrintSettingsSelected += async (sender, settings) => {
				await this.Navigation.PopPopupAsyncFixed();
				// Unlike the checklist path, the returned value passes through
				// FieldUtilities.GetURL and the call is not wrapped in Task.Run.
				async Task<string> getUrlFunc() => FieldUtilities.GetURL((await (await WS.GetPrintService()).PrintPdfReportAsync(taskID, settings.IncludeAttachments, settings.ExtraLargeImages)).Value);
				var popupPage = PDFViewerPage.GetPage(getUrlFunc, identificationField, true);
				await this.Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(popupPage));
			};
			await this.Navigation.PushPopupAsyncFixed(page);
		}
	}
}
