/*
 * Shows a list of checklists, either for a checklist type, a custom filter, a given view model, or
 * a room, zone or 3D element. Users can switch between started and completed, narrow the list
 * through filter buttons and search, open, duplicate or print items, and compose new ones. Every
 * constructor and factory ends in Setup, which subscribes to the view model's ListUpdated and the
 * BIM cache's CacheChanged, starts a background update and builds the controls; DisposePage
 * removes both subscriptions. Filter edits write into ViewModel.ChecklistFilter and then call
 * RefreshFilter or ChecklistFilterMainPage_OnFilterSelected, which rebuild the buttons and status
 * counts. Child pages get their events unhooked in their Popped handlers.
 */
using Common.Caching.Synchronization;
using Common.Controls;
using Common.DependencyServices;
using Common.Extensions;
using Common.Models;
using Common.Models.Checklist;
using Common.Utilities;
using Common.ViewModels;
using Common.Views;
using Common.Views.Popups;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Models;
using Field.Models.Checklist;
using Field.Service;
using Field.Services;
using Field.Utilities;
using Field.ViewModels;
using Field.Views.Popups;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using BIMProxy;
using ComposeChecklistPage = Field.Views.ComposeChecklistPage;

namespace Field.Views
{
	public partial class ChecklistListPage : ExtendedContentPage
	{
		/// <summary>
		/// Shared by every handler below and also set as the BindingContext, so XAML bindings and
		/// code read the same instance.
		/// </summary>
		public ChecklistListViewModel ViewModel;
		private bool justCreated = true;

		#region ChecklistListPage(s)

		public ChecklistListPage(ChecklistTypeIdentifier identifier)
		{
			ViewModel = new ChecklistListViewModel(identifier);
			BindingContext = ViewModel;

			Setup();
		}

		public ChecklistListPage(APP_CustomChecklistFilter filter)
		{
			ViewModel = new ChecklistListViewModel(filter);
			BindingContext = ViewModel;

			Setup();
		}

		/// <summary>
		/// The factory methods use this constructor. It takes a view model the caller has already
		/// built and runs the same Setup as the other constructors.
		/// </summary>
		public ChecklistListPage(ChecklistListViewModel viewModel)
		{
			ViewModel = viewModel;
			BindingContext = ViewModel;

			Setup();
		}

		#region Constructors that have enough data to construct the ViewModel from inside the constructor

		/// <summary>
		/// Each factory builds the view model through the matching static ChecklistListViewModel
		/// factory and passes it to the view-model constructor, so only the view model differs
		/// between them.
		/// </summary>
		public static ChecklistListPage CreateForRoom(int projectID, string pageTitle, string roomName, string roomExternalID, int baseBuildingID)
		{
			var viewModel = ChecklistListViewModel.CreateForRoom(projectID, pageTitle, roomName, roomExternalID, baseBuildingID);
			var result = new ChecklistListPage(viewModel);

			return result;
		}

		public static ChecklistListPage CreateForZone(int projectID, string pageTitle, string zoneName, int baseBuildingID, bool zoneOnMap)
		{
			var viewModel = ChecklistListViewModel.CreateForZone(projectID, pageTitle, zoneName, baseBuildingID, zoneOnMap);
			var result = new ChecklistListPage(viewModel);

			return result;
		}

		public static ChecklistListPage CreateForElement3D(int projectID, string pageTitle, string elementUniqueID, int baseBuildingID)
		{
			var viewModel = ChecklistListViewModel.CreateForElement3D(projectID, pageTitle, elementUniqueID, baseBuildingID);
			var result = new ChecklistListPage(viewModel);

			return result;
		}

		#endregion

		/// <summary>
		/// Common setup for all constructors
		/// </summary>
		private void Setup(bool loadFromCache = true)
		{
			// The subscriptions are made before the background update starts, so no ListUpdated
			// raised during that update is missed. Both are removed in DisposePage.
			ViewModel.ListUpdated += ListUpdated;
			ProjectCache.Instance.Bim.CacheChanged += Bim_CacheChanged;

			// Every shown constructor calls Setup() without arguments, so loadFromCache is true
			// here. The update runs on the thread pool, which is why ListUpdated marshals its work
			// to the main thread.
			Task.Run(() => ViewModel.Update(loadFromCache)).ContinueWith(CrashReporting.ReportError,
				TaskContinuationOptions.OnlyOnFaulted); // Run update in background and Ignore returned task, and report error if anything goes wrong

			// Must come before the calls below, because they use the XAML-named controls
			// (RegistrationTypeSegmentedControl, FilterButtonGroup, ChecklistView) that this call
			// creates.
			InitializeComponent();

			UpdateStatusSegmentedControls();

			SetupToolbarItems();

			// The option is selected before ValueChanged is subscribed, so this first assignment
			// does not run the handler. The filter status is therefore set to Started directly, to
			// match the selection.
			RegistrationTypeSegmentedControl.SelectedOptionID = ChecklistStatusEnum.Started.ToString();
			RegistrationTypeSegmentedControl.ValueChanged += RegistrationTypeSegmentedControl_ValueChanged;
			ViewModel.ChecklistFilter.SetStatus(ChecklistStatusEnum.Started);

			// Built last, after the filter status is set, because the buttons and badges are
			// derived from the current ChecklistFilter.
			SetupFilterButtonGroup();
		}

		#endregion

		#region Enums

		/// <summary>
		/// Button IDs are the ToString of these names. FilterButtonGroup_OnButtonClicked maps them
		/// back with Enum.Parse, so a member name and its button ID always match.
		/// </summary>
		private enum FilterButtonType
		{
			Zone,
			Level,
			CreatedBy,
			ModifiedBy,
			Building,
			MoreFilters,
			Room
		}

		#endregion

		#region Setup

		/// <summary>
		/// All three items are created, but only those allowed by the view model's Show flags are
		/// added, in the order drawing, compose, download. ListUpdated and the filter-selected
		/// handler run this again, so the toolbar follows the flags as they stand at that moment.
		/// </summary>
		private void SetupToolbarItems()
		{
			ExtendedToolbarItem composeToolbarItem = new ExtendedToolbarItem()
			{
				IconImageSource = IconSet.Plus,
				Order = ToolbarItemOrder.Primary,
				Command = new ClickCommand(Compose_OnClicked)
			};
			ExtendedToolbarItem showOnDrawingToolbarItem = new ExtendedToolbarItem()
			{
				Text = "Show on drawing".T(),
				Order = ToolbarItemOrder.Secondary,
				Command = new ClickCommand(ShowOnDrawing_OnClicked)
			};
			ExtendedToolbarItem downloadToolbarItem = new ExtendedToolbarItem()
			{
				Text = "Prepare for offline".T(),
				Order = ToolbarItemOrder.Secondary,
				Command = new ClickCommand(Download_OnClicked)
			};

			List<ExtendedToolbarItem> items = new List<ExtendedToolbarItem>();
			if (ViewModel.ShowDrawingButton) items.Add(showOnDrawingToolbarItem);
			if (ViewModel.ShowComposeButton) items.Add(composeToolbarItem);
			if (ViewModel.ShowDownloadButton) items.Add(downloadToolbarItem);

			SetToolbarItems(items);
		}

		private void SetupFilterButtonGroup()
		{
			// A count of zero gives null, so no badge is shown. A count of 3 gives the badge "3".
			string CountToBadge(int count) => count == 0 ? null : count.ToString();

			List<GroupButtonItem> items = new List<GroupButtonItem>
			{
				new GroupButtonItem {Image = IconSet.FilterSmall, ID = FilterButtonType.MoreFilters.ToString()},
				new GroupButtonItem {Text = "Created by".T(), ID = FilterButtonType.CreatedBy.ToString(), Badge = CountToBadge(ViewModel.ChecklistFilter.CreatedByCount)},
				new GroupButtonItem {Text = "Modified by".T(), ID = FilterButtonType.ModifiedBy.ToString(), Badge = CountToBadge(ViewModel.ChecklistFilter.ModifiedByCount)}
			};

			// With zone filtering locked, none of the Building, Zone, Level or Room buttons are
			// offered. Only More filters, Created by and Modified by remain.
			if (!ViewModel.IsFilterZoneLocked)
			{
				if (!ViewModel.IsFilterBuildingLocked)
				{
					// Shown only when there are at least two buildings. If Buildings is null, null
					// > 1 is false, so no button is added. The badge is "1" whenever a building, a
					// map or "show all without" is chosen, because at most one building is kept.
					if (ProjectCache.Instance.Bim.Buildings?.Count() > 1) items.Add(new GroupButtonItem
					{
						Text = FilterUtilities.GetLocationBuildingOrAreaLabel(),
						ID = FilterButtonType.Building.ToString(),
						Badge = ViewModel.ChecklistFilter.Building?.Building == null && ViewModel.ChecklistFilter.BuildingSelectionType != FilterSelectionType.ShowAllWithout && !(ViewModel.ChecklistFilter.Building?.IsMap ?? false) ? null : "1"
					});
				}

				// Zone is hidden when showing items without a building. It is also hidden when a
				// map is chosen, unless the project is infrastructure, and it needs at least one
				// zone layer.
				if (ViewModel.ChecklistFilter.BuildingSelectionType != FilterSelectionType.ShowAllWithout)
				{
					if (ViewModel.ChecklistFilter.Building?.IsMap != true || UserCache.Instance.ProjectItemCache.CurrentProject.IsInfrastructure) 
					{
						if (ProjectCache.Instance.ProjectConfiguration.ZoneLayers?.Any() == true)
							items.Add(new GroupButtonItem {Text = "Zone".T(), ID = FilterButtonType.Zone.ToString(), Badge = CountToBadge(ViewModel.ChecklistFilter.ZoneCount) });
					}
				}

				// Level, and then Room, apply only once a concrete building is selected, because
				// both are scoped to that building's data.
				if (ViewModel.ChecklistFilter.Building?.Building != null)
				{
					items.Add(new GroupButtonItem {Text = "Level".T(), ID = FilterButtonType.Level.ToString(), Badge = CountToBadge(ViewModel.ChecklistFilter.LevelCount)});

					if (ViewModel.ChecklistFilter.LevelSelectionType != FilterSelectionType.ShowAllWithout)
					{
						// Room is offered only if the building has room data with HasRooms. When a
						// level is chosen, only that level's entries count. The "== true" turns a
						// null Rooms list into false.
						if (ProjectCache.Instance.Bim.GetBuildingData(ViewModel.ChecklistFilter.Building.Building.BaseID).Rooms?.Any(roomData => (ViewModel.ChecklistFilter.Level == null || ViewModel.ChecklistFilter.Level.ID == roomData.LevelID) && roomData?.HasRooms == true) == true)
							items.Add(new GroupButtonItem { Text = "Room".T(), ID = FilterButtonType.Room.ToString(), Badge = CountToBadge(ViewModel.ChecklistFilter.RoomCount) });
					}
				}
			}

			// Assigning the list replaces the whole button set, so buttons that no longer qualify
			// disappear.
			FilterButtonGroup.Buttons = items;
		}

		/// <summary>
		/// Runs after each selection page made by FilterButtonGroup_OnButtonClicked.
		/// </summary>
		private void RefreshFilter()
		{
			// Assigning Filter to itself runs its setter again with the same reference. The
			// selection callbacks only change ChecklistFilter's members, so this call sends the
			// edited state back through the view model.
			ViewModel.Filter = ViewModel.Filter;

			DrawingUtilities.SetTasksChanged();
			SetupFilterButtonGroup();

			UpdateStatusSegmentedControls();
		}
		#endregion

		#region EventHandlers
		/// <summary>
		/// Can be raised while the background update started in Setup is running, so the control
		/// work is posted to the main thread.
		/// </summary>
		private void ListUpdated(object sender, EventArgs args)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				UpdateStatusSegmentedControls();
				SetupToolbarItems();
			});
		}

		/// <summary>
		/// Replaces the segment children on each call, passing the started count before the
		/// completed count, so the labels show the current totals.
		/// </summary>
		private void UpdateStatusSegmentedControls()
		{
			var completedCount = ViewModel.GetCount(ChecklistStatusEnum.Completed);
			var startedCount = ViewModel.GetCount(ChecklistStatusEnum.Started);

			var segmentedOptions = FieldChecklistUtilities.GetStatusSegmentedControlOptions(startedCount, completedCount);

			RegistrationTypeSegmentedControl.Children = segmentedOptions;
		}

		/// <summary>
		/// The alert text starts with the template-availability result. A linked-checklist message
		/// replaces it, and a CanCreateChecklist error replaces that, so the last failing check
		/// supplies the text. A TypeIdentifier of null sends TypeID 0 to both checks.
		/// </summary>
		private async void Compose_OnClicked()
		{
			Analytics.TrackEvent("Registration", "New", "ChecklistListPage");

			var(checklistTemplate, canCreate, title, message) = FieldChecklistUtilities.IsChecklistTemplateAvailable(ViewModel.TypeIdentifier?.TypeID ?? 0);
			if (FieldChecklistUtilities.IsAttachedToLinkedChecklist(checklistTemplate, false, out string attachedTitle,
				out string attachedMessage))
			{
				(title, message) = (attachedTitle, attachedMessage);
			}

			var (checklist, canCreateChecklist, createErrorTitle, createErrorMessage) = FieldChecklistUtilities.CanCreateChecklist(ViewModel.TypeIdentifier?.TypeID ?? 0, false);
			if (!canCreateChecklist)
			{
				(title, message) = (createErrorTitle, createErrorMessage);
			}

			Page composePage = null;
			// A typed compose page needs both checks to pass and a template that exists and is not
			// linked.
			if (canCreate && canCreateChecklist && checklistTemplate != null && !checklistTemplate.IsLinked())
			{
				composePage = FieldChecklistUtilities.GetComposeChecklistPage(checklist, ViewModel.TypeIdentifier);
			}
			else if (ViewModel.IsFromLandingPage || ViewModel.IsCustomFilter)
			{
				// For the landing page or a custom filter, the code falls back to the general form
				// registration page instead of showing an alert.
				composePage = await RegistrationUtilities.GetNewRegistrationPage(RegistrationMode.Form);
			}

			if (composePage != null)
			{
				// The cast throws if the page does not implement IComposePage. The callback lets a
				// sent registration continue to GoToDrawingAfterRegistration.
				ProjectCache.Instance.Settings.RegistrationMode = RegistrationMode.Form;
				var composePageToShow = (IComposePage)composePage;
				composePageToShow.RegistrationSentCallback = GoToDrawingAfterRegistration;
				await Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(composePage));
			}
			else
			{
				// Reached only when no compose page was obtained. It shows the title and message
				// chosen by the checks above.
				await DisplayAlert(title, message, "OK".T());
			}
		}

		private void ShowOnDrawing_OnClicked()
		{
			Analytics.TrackEvent("Registration", "Show on drawing", "ChecklistListPage");

			// The tree page gets the current filter's BIM selection and ViewModel.GetCount, so it
			// can show counts per node. The chosen selection comes back through GotDrawing.
			var bimSelection = ViewModel.ChecklistFilter.GetSelection();
			var drawingSelectionTreePage = new DrawingSelectionTreePage(GotDrawing, bimSelection, Mode.ViewRegistrations,
				ViewModel.GetCount);

			Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(drawingSelectionTreePage));
		}

		/// <summary>
		/// Pops the tree page, then works on a clone so that the list's own filter keeps its
		/// location settings.
		/// </summary>
		private void GotDrawing(BimSelection selection)
		{
			Navigation.PopModalAsyncFixed();

			var copiedFilter = (ChecklistFilter)ViewModel.ChecklistFilter.Clone();
			// The rooms are taken from the selection's level, and the copy's location filtering is
			// cleared. Location is then given only by the selection passed to DrawingPage.
			copiedFilter.UpdateRoomsFromLevel(selection);
			copiedFilter.RemoveLocationFiltering();

			// For linked templates, both started and completed checklists are shown on the
			// drawing, whatever status the list had.
			if (ViewModel.Template?.IsLinked() == true)
			{
				copiedFilter.IncludeCompleted = true;
				copiedFilter.IncludeStarted = true;
			}

			// The same copy is stored in the project settings and passed to the drawing page.
			ProjectCache.Instance.Settings.SetChecklistFilter(copiedFilter);

			var drawingPage = new DrawingPage(copiedFilter, selection, true, true);
			Navigation.PushAsyncFixed(drawingPage);
		}

		private async void Download_OnClicked()
		{
			Analytics.TrackEvent("Registration", "Download", "ChecklistListPage");

			// OfflineDownloadClosed unhooks itself and closes the popups when the activity popup
			// reports Closed.
			var page = new ActivityPopupPage(ViewModel.GetOfflineDownloadViewModel(), true);
			page.Closed += OfflineDownloadClosed;
			await Navigation.PushPopupAsyncFixed(page);
		}

		/// <summary>
		/// Runs on the main thread. It unsubscribes using the sender so the popup holds no handler,
		/// then pops every popup, not only this one.
		/// </summary>
		void OfflineDownloadClosed(object sender, ActivityPopupViewModelBase.ClosedEvent args)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				(sender as ActivityPopupPage).Closed -= OfflineDownloadClosed;
				Navigation.PopAllPopupAsyncFixed();
			});
		}

		/// <summary>
		/// Enum.Parse throws for an ID that is not a member name. All IDs come from
		/// SetupFilterButtonGroup. The selection is cleared so the button does not stay
		/// highlighted.
		/// </summary>
		private void FilterButtonGroup_OnButtonClicked(object sender, GroupButtonItem item)
		{
			if (item == null) return;

			FilterButtonType enumItem = (FilterButtonType) Enum.Parse(typeof(FilterButtonType), item.ID);
			FilterButtonGroup.SelectedButtonID = null;

			switch (enumItem)
			{
				case FilterButtonType.Zone:
					// Every case follows the same pattern: open a selection page with the current
					// values, write the result into ChecklistFilter through the first callback,
					// and pass RefreshFilter as the second.
					ZoneUtilities.ShowSelectZonePage(ViewModel.ChecklistFilter.Zones, ViewModel.ChecklistFilter.ZoneSelectionType, filterResultZones =>
						{
							ViewModel.ChecklistFilter.ZoneSelectionType = filterResultZones.FilterSelectionType;
							ViewModel.ChecklistFilter.Zones = filterResultZones.SelectedItems;
						}, RefreshFilter);
					break;

				case FilterButtonType.CreatedBy:
					FilterUtilities.ShowSelectUserPage("Created by".T(),
						ViewModel.ChecklistFilter.CreatedBy, filterResultUsers =>
						{
							ViewModel.ChecklistFilter.CreatedBy = filterResultUsers.SelectedItems;
						}, RefreshFilter);
					break;

				case FilterButtonType.ModifiedBy:
					FilterUtilities.ShowSelectUserPage("Modified by".T(),
						ViewModel.ChecklistFilter.ModifiedBy, filterResultUsers =>
						{
							ViewModel.ChecklistFilter.ModifiedBy = filterResultUsers.SelectedItems;
						}, RefreshFilter);
					break;

				// Only the first selected level is kept. Rooms are then recomputed for that level.
				case FilterButtonType.Level:
					FilterUtilities.ShowSelectLevelPage(
						ViewModel.ChecklistFilter.Level,
						ViewModel.ChecklistFilter.Building?.Building,
						ViewModel.ChecklistFilter.LevelSelectionType, 
						filterResultLevel =>
						{
							ViewModel.ChecklistFilter.LevelSelectionType = filterResultLevel.FilterSelectionType;
							ViewModel.ChecklistFilter.Level = filterResultLevel.SelectedItems?.FirstOrDefault();
							ViewModel.ChecklistFilter.UpdateRoomsFromLevel();
						},
						RefreshFilter);
					break;

				// Only the first building is kept. ResetRoom clears the room choice, because rooms
				// belong to a specific building.
				case FilterButtonType.Building:
					FilterUtilities.ShowSelectBuildingPage(
						ViewModel.ChecklistFilter.Building, 
						ViewModel.ChecklistFilter.BuildingSelectionType,
						filterResultBuildings =>
						{
							ViewModel.ChecklistFilter.BuildingSelectionType = filterResultBuildings.FilterSelectionType;
							ViewModel.ChecklistFilter.Building = filterResultBuildings.SelectedItems?.FirstOrDefault();
							ViewModel.ChecklistFilter.ResetRoom();
						},
						RefreshFilter);
					break;

				case FilterButtonType.Room:
					// The current level is passed so the room list can be scoped to it.
					FilterUtilities.ShowSelectRoomPage(ViewModel.ChecklistFilter.Rooms,
						ViewModel.ChecklistFilter.Building?.Building,
						ViewModel.ChecklistFilter.RoomSelectionType,
						ViewModel.ChecklistFilter.Level,
						(filterResultRooms) =>
						{
							ViewModel.ChecklistFilter.RoomSelectionType = filterResultRooms.FilterSelectionType;
							ViewModel.ChecklistFilter.Rooms = filterResultRooms.SelectedItems;
						}, RefreshFilter);
					break;

				case FilterButtonType.MoreFilters: 
					Filter_OnClicked();
					break;
			}
		}

		private async void Filter_OnClicked()
		{
			// The filter page edits a clone, so the live filter changes only when FilterSelected
			// delivers a result. If Filter is null, ?. passes null. The lock flags match those
			// that hide buttons in SetupFilterButtonGroup.
			var page = new ChecklistFilterMainPage((ChecklistFilter) ViewModel.Filter?.Clone(),
				ViewModel.IsFilterZoneLocked,
				ViewModel.IsFilterBuildingLocked);

			page.FilterSelected += ChecklistFilterMainPage_OnFilterSelected;
			page.Popped += ChecklistFilterMainPage_OnPopped;

			await Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(page));
		}

		/// <summary>
		/// Removes both subscriptions made in Filter_OnClicked, so a popped filter page holds no
		/// handler.
		/// </summary>
		private void ChecklistFilterMainPage_OnPopped(object sender, EventArgs e)
		{
			var page = (ChecklistFilterMainPage) sender;
			page.FilterSelected -= ChecklistFilterMainPage_OnFilterSelected;
			page.Popped -= ChecklistFilterMainPage_OnPopped;
		}

		/// <summary>
		/// Replaces the whole filter, then rebuilds the status counts, the toolbar and the buttons.
		/// Unlike RefreshFilter, it also rebuilds the toolbar but does not call
		/// DrawingUtilities.SetTasksChanged.
		/// </summary>
		private void ChecklistFilterMainPage_OnFilterSelected(object sender, ChecklistFilter filter)
		{
			ViewModel.Filter = filter;
			UpdateStatusSegmentedControls();
			SetupToolbarItems();
			SetupFilterButtonGroup();

			Navigation.PopModalAsyncFixed();
		}

		/// <summary>
		/// ToChecklistStatus throws ArgumentOutOfRangeException for an ID it cannot map. In that
		/// case the error is reported and the control is reset to the view model's current status.
		/// </summary>
		private void RegistrationTypeSegmentedControl_ValueChanged(object sender, EventArgs e)
		{
			try
			{
				ViewModel.Status = RegistrationTypeSegmentedControl.SelectedOptionID.ToChecklistStatus();
			}
			catch (ArgumentOutOfRangeException error)
			{
				CrashReporting.ReportError(error, "RegistrationTypeSegmentedControl_ValueChanged tried to convert ChecklistStatus: " + RegistrationTypeSegmentedControl.SelectedOptionID);
				RegistrationTypeSegmentedControl.SelectedOptionID = ViewModel.Status.ToString();
			}
		}

		/// <summary>
		/// The query is stored in the filter as well as searched, and the search runs on every
		/// keystroke.
		/// </summary>
		private void SearchTextChanged(object sender, TextChangedEventArgs args)
		{
			ViewModel.ChecklistFilter.SearchText = args.NewTextValue;
			ViewModel.PerformSearch(args.NewTextValue);
		}

		/// <summary>
		/// Only removes focus from the search bar, because the search has already run in
		/// SearchTextChanged.
		/// </summary>
		private void SearchButtonPressed(object sender, EventArgs e)
		{
			(sender as SearchBar)?.Unfocus();
		}

		/// <summary>
		/// Any item that is not a ChecklistCompactItem is ignored. An outbox item must also pass
		/// that first test, so it is checked before the general case to reach its own branch.
		/// </summary>
		private async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			if (!(ChecklistView.SelectedItem is ChecklistCompactItem))
				return;

			if (ChecklistView.SelectedItem is OutboxChecklistCompactItem outboxChecklistCompactItem)
			{
				// If the outbox no longer has the action, nothing opens.
				if (!Outbox<ChecklistAction>.Instance.TryGetActionIfAvailable(outboxChecklistCompactItem.Guid, out var checklistAction))
					return;

				await OpenChecklist(checklistAction);
			}
			else if (ChecklistView.SelectedItem is ChecklistCompactItem checklistCompactItem)
			{
				// If the template is unavailable, an alert is shown and the row is deselected so
				// it can be tapped again.
				var(checklistTemplate, canCreate, title, message) = FieldChecklistUtilities.IsChecklistTemplateAvailable(checklistCompactItem.TypeID);
				if (!canCreate)
				{
					await DisplayAlert(title, message, "OK".T());
					ChecklistView.DeselectItem();
					return;
				}

				// A null page means nothing is shown.
				var checklistPage = FieldChecklistUtilities.GetChecklistPageWithOutboxCheck(checklistCompactItem.TypeID,
					checklistCompactItem.ID,
					checklistCompactItem.Title,
					checklistCompactItem.IsCreatedFromPlanned2D3DChecklist);

				if (checklistPage != null)
					await Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(checklistPage));
			}
		}

		/// <summary>
		/// Returns true only after pushing a compose page. It returns false for a null action or
		/// null Data, or after showing an alert when the template is unavailable.
		/// </summary>
		private async Task<bool> OpenChecklist(ChecklistAction action)
		{
			if (action?.Data != null)
			{
				var (checklistTemplate, canEdit, title, message) = FieldChecklistUtilities.IsChecklistTemplateAvailable(action.TypeID);
				if (canEdit)
				{
					await Navigation.PushModalAsyncFixed(
						new ExtendedNavigationPage(FieldChecklistUtilities.GetComposeChecklistPage(action)));

					return true;
				}

				await DisplayAlert(title, message, "OK".T());
			}

			return false;
		}

		/// <summary>
		/// Runs as RegistrationSentCallback and pushes a drawing only when one is returned.
		/// </summary>
		private void GoToDrawingAfterRegistration(RegistrationSentResult result)
		{
			var drawingPage = RegistrationUtilities.GetDrawingAfterRegistrationSent(result);
			if (drawingPage != null)
			{
				Navigation.PushAsyncFixed(drawingPage);
			}
		}

		/// <summary>
		/// Clearing the selection lets the same row be tapped again after returning from a pushed
		/// page.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();

			justCreated = false;
			ChecklistView.SelectedItem = null;
		}
		#endregion

		public override string ToString()
		{
			// With no identifier, this reads "… TypeID=0 TypeName=…".
			return $"{base.ToString()} TypeID={ViewModel.TypeIdentifier?.TypeID ?? 0} TypeName={ViewModel.TypeName}";
		}

		/// <summary>
		/// Reverses the two subscriptions made in Setup. A handler left on the ProjectCache
		/// singleton's event would keep this page referenced.
		/// </summary>
		protected override void DisposePage()
		{
			StatusBar?.Dispose();

			ViewModel.ListUpdated -= ListUpdated;
			ProjectCache.Instance.Bim.CacheChanged -= Bim_CacheChanged;
		}

		/// <summary>
		/// The cast throws if the item is not a ChecklistCompactItem. The chosen action is matched
		/// against the created ActionSheetItem instances by reference.
		/// </summary>
		private async void MoreButtonClicked(object sender, object selectedItem)
		{
			var checklistCompactItem = (ChecklistCompactItem) selectedItem;

			var checklistTitle = checklistCompactItem.Title;

			var menuOptions = new List<ActionSheetItem>();

			var template = ProjectCache.Instance.ChecklistConfiguration.GetTemplate(checklistCompactItem.TypeID);
			var downloadChecklistItem = new ActionSheetItem("Download PDF".T(), IconSet.Download);

			// An ID of 0, or an ID with a pending outbox action, counts as not yet on the server,
			// so no PDF is offered.
			var checkListIsInOutboxOrSave = checklistCompactItem.ID == 0 ||
			                                Outbox<ChecklistAction>.Instance.ContainsAction(checklistCompactItem.ID);

			if (template != null &&
			    checklistCompactItem.Status != ChecklistStatusEnum.Planned && !checkListIsInOutboxOrSave)
				menuOptions.Add(downloadChecklistItem);

			var duplicateChecklistItem = new ActionSheetItem("Duplicate checklist".T(), IconSet.Duplicate);
			if (template != null && template.IsActive && template.HasWriteChecklistAccess &&
			    !template.IsLinked() && !template.IsSafetyChecklist &&
			    !template.IsChecklistPDFType() //The user can't fill in anything in a PDF generated checklist so nothing will be able to be duplicated
			)
				menuOptions.Add(duplicateChecklistItem);

			// When neither action qualifies, a "No actions" alert is shown instead of an empty
			// sheet.
			if (menuOptions.Count == 0)
			{
				await DisplayAlert("No actions".T(), null, "OK".T());
				return;
			}

			var cancelAndChoice = await ActionSheet.Show(menuOptions, checklistTitle);

			if (cancelAndChoice == downloadChecklistItem)
			{
				// The template is non-null here, because the download item is only added when the
				// template exists.
				ShowChecklistPrintPage(checklistCompactItem.ID, template.IsHoldPointsChecklist);
			}
			else if (cancelAndChoice == duplicateChecklistItem)
			{
				DuplicateChecklist(template, checklistCompactItem);
			}
		}

		/// <summary>
		/// Loads the source checklist from the outbox action data or from the server. The flag
		/// records whether the loading popup was pushed, so it is popped on both the failure and
		/// success paths.
		/// </summary>
		private async void DuplicateChecklist(Field.Models.Checklist.ChecklistTemplate template, ChecklistCompactItem checklistCompactItem)
		{
			ChecklistBase checklist = null;
			var loadingPopupShown = false;

			if (checklistCompactItem is OutboxChecklistCompactItem outboxChecklistCompactItem)
			{
				if (!Outbox<ChecklistAction>.Instance.TryGetActionIfAvailable(outboxChecklistCompactItem.Guid,
					out var checklistAction))
					return;

				checklist = Models.Checklist.Checklist.From(checklistAction.Data,
					checklistCompactItem.GetIdentifier());
			}
			else
			{
				// Only the server path shows the loading popup, so only that path pops it below.
				await Navigation.PushPopupAsyncFixed(new LoadingPopup("Duplicating checklist...".T()));
				loadingPopupShown = true;

				try
				{
					// A load exception is reported and leaves checklist null, which falls through
					// to the error alerts below.
					var checklistManager = new ChecklistManager(checklistCompactItem.ID);
					await checklistManager.LoadChecklistAsync(false);
					checklist = checklistManager.Checklist;
				}
				catch (Exception e)
				{
					CrashReporting.ReportError(e);
				}
			}

			// The alert text depends on connectivity: a general error when online, and a
			// connection message otherwise.
			if (checklist == null)
			{
				if (DependencyServiceFactory.AppUtils.IsInternetAvailable())
				{
					await DisplayAlert("An error occurred".T(), null, "OK".T());
				}
				else
				{
					await DisplayAlert("No internet connection".T(),
						"Needs internet connection to duplicate this checklist".T(),
						"OK".T());
				}

				if (loadingPopupShown)
					await Navigation.PopPopupAsyncFixed();
				return;
			}

			Analytics.TrackEvent("Registration", checklist.Closed ? "Duplicate completed checklist" : "Duplicate started checklist", "ChecklistListPage");
			// The view model's type is preferred. When it is null, the item's own identifier is
			// used.
			ChecklistTypeIdentifier checklistType = ViewModel.TypeIdentifier ?? checklistCompactItem.GetIdentifier();

			var duplicatedChecklist = FieldChecklistUtilities.DuplicateChecklistData(template, checklist, checklistType);

			// The loading popup is removed before the compose page is pushed.
			if (loadingPopupShown)
				await Navigation.PopPopupAsyncFixed();

			await Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(
				new ComposeChecklistPage(duplicatedChecklist)));
		}

		#region Print Checklist

		/// <summary>
		/// The print popup's events are unhooked in PrintPage_Popped.
		/// </summary>
		private void ShowChecklistPrintPage(int checklistID, bool isHoldPointCheckList)
		{
			var page = new Popups.PrintChecklistPopupPage(checklistID, isHoldPointCheckList);
			page.PrintSettingsSelected += PrintPage_PrintSettingsSelected;
			page.Popped += PrintPage_Popped;

			Navigation.PushPopupAsyncFixed(page);
		}

		void PrintPage_Popped(object sender, EventArgs e)
		{
			var page = (PrintChecklistPopupPage) sender;
			page.PrintSettingsSelected -= PrintPage_PrintSettingsSelected;
			page.Popped -= PrintPage_Popped;
		}

		/// <summary>
		/// Closes the print popup first, then opens the PDF viewer with a factory delegate, so the
		/// print request runs only when the viewer calls it.
		/// </summary>
		private async void PrintPage_PrintSettingsSelected(object sender,
			ViewModels.Popups.ChecklistPrintArgs printArgs) // Downloading the actual print.
		{
			var checklistID = printArgs.ChecklistID;
			var printSettings = printArgs.ChecklistExportSettings;

			await Navigation.PopPopupAsyncFixed();

			var page = PDFViewerPage.GetPage(async () =>
			{
				// GetPrintService returns a task that is awaited for the service.
				// PrintChecklistAsync is then awaited and its Value returned, all inside Task.Run.
				return await Task.Run(async () => (await (await WS.GetPrintService()).PrintChecklistAsync(checklistID, printSettings)).Value);
			}, ViewModel.PageTitle);

			await Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(page));
		}

		#endregion

		/// <summary>
		/// Buildings and zone layers come from the caches and decide which buttons exist, so the
		/// group is rebuilt on the main thread after a cache change.
		/// </summary>
		private void Bim_CacheChanged(object sender, EventArgs e)
		{
			Device.BeginInvokeOnMainThread(SetupFilterButtonGroup);
		}
	}
}
