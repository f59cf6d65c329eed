using Field.Caching;
using Field.Caching.Synchronization;
using Field.Controls;
using Field.Models;
using Field.Service;
using Field.Utilities;
using Field.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Common.Controls;
using Common.Controls.CarouselView;
using Common.Controls.Tree;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Field.Views
{
	/// <summary>
	/// Select Registration Type Page
	/// </summary>
	/// <seealso cref="Common.Controls.ExtendedPopupPage" />
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SelectRegistrationTypePage
	{
		#region Members

		/// <summary>
		/// The parent page.
		/// </summary>
		public Page ParentPage;

		/// <summary>
		/// Whether confirmation is shown before user is allowed to select another type.
		/// </summary>
		public bool ConfirmBeforeSelection;

		/// <summary>
		/// Gets the current page.
		/// </summary>
		/// <value>
		/// The current page.
		/// </value>
		private Page CurrentPage => ParentPage.Navigation.NavigationStack.FirstOrDefault();

		/// <summary>
		/// Gets the "sent callback", which is called immediately after the user selects a registration type.
		/// </summary>
		/// <value>
		/// The "sent callback", which is called immediately after the user selects a registration type.
		/// </value>
		private Action<RegistrationSentResult> SentCallback { get; set; }

		/// <summary>
		/// The view model
		/// </summary>
		public SelectRegistrationTypeViewModel ViewModel;

		/// <summary>
		/// Whether an item has been selected already.
		/// </summary>
		private bool ItemSelected = false;

		/// <summary>
		/// Gets or sets teh existing task.
		/// </summary>
		/// <value>
		/// The existing task.
		/// </value>
		public APP_PostTask ExistingTask { get; set; }

		/// <summary>
		/// The control plan item
		/// </summary>
		public APP_ControlPlanItem ControlPlanItem { get; set; }

		/// <summary>
		/// The existing photos
		/// </summary>
		public ObservableCollection<DocumentFile> ExistingPhotos { get; set; }

		/// <summary>
		/// The scroll to selected item on start.
		/// </summary>
		private bool ScrollToSelectedItemOnStart = true;

		#endregion

		//---------------------------------------------------------------------------------------
		#region Initialization

		/// <summary>
		/// Initializes a new instance of the <see cref="SelectRegistrationTypePage"/> class.
		/// </summary>
		/// <param name="previouslySelectedID">The previously selected task type identifier.</param>
		/// <param name="previouslySelectedChecklistTypeIdentifier">The previously selected checklist type identifier.</param>
		/// <param name="previouslySelectedType">The previously selected model for registration items (task, checklist, etc.).</param>
		/// <param name="selection">Selection information.</param>
		/// <param name="onlyShowTasks">If set to <c>true</c>, only tasks are shown.</param>
		/// <param name="filteredTasks">The filtered tasks.</param>
		/// <param name="predefinedSafetyCategoryID">The predefined safety category ID.</param>
		public SelectRegistrationTypePage(int? previouslySelectedID, ChecklistTypeIdentifier previouslySelectedChecklistTypeIdentifier, RegistrationType previouslySelectedType, BimSelection selection, Action<RegistrationSentResult> sentCallback, bool onlyShowTasks = false, List<APP_TaskTemplate> filteredTasks = null, int? predefinedSafetyCategoryID = null, int? previouslySelectedInspectionPlanItemID = null, bool isLinkedToNewTask = false, bool isCreatedFromSiteWalk = false)
		{
			InitializeComponent();

			// The view model holds all the previous-selection state. The Select* methods compare
			// against it to decide whether to just close the popup.
			ViewModel = new SelectRegistrationTypeViewModel(previouslySelectedID, previouslySelectedChecklistTypeIdentifier, previouslySelectedType, selection, onlyShowTasks, filteredTasks, predefinedSafetyCategoryID, previouslySelectedInspectionPlanItemID, isLinkedToNewTask, isCreatedFromSiteWalk);
			BindingContext = ViewModel;

			ViewModel.ItemsChanged += ViewModel_ItemsChanged;

			SentCallback = sentCallback;

			// If we have a selection, we use the zones to show exiting registrations in the stats bar
			ViewModel.ZonesForStatistics = ViewModel.Selection?.Zones;

			// Registration mode
			var segments = RegistrationUtilities.GetSegmentedControlOptions(ViewModel.AllowedRegistrationModes);
			// The mode buttons only appear when there is more than one mode to choose from. With
			// one mode the row is collapsed to zero height and hidden.
			if (segments.Count > 1)
			{
				ScrollableButtonGroupControl.Buttons = segments.Select(x => new GroupButtonItem { ID = x.ID, Text = x.Text, DataObject = x.Data }).ToList();
				ScrollableButtonGroupControl.ButtonClicked += ScrollableButtonGroupControl_ButtonClicked;
				// Segment IDs must match RegistrationMode.ToString(), because the click handler
				// turns the ID back into a mode with ToRegistrationType.
				ScrollableButtonGroupControl.SelectedButtonID = ViewModel.RegistrationMode.ToString();
			}
			else
			{
				RegistrationTypeRowDefinition.Height = 0;
				RegistrationTypeScrollableButtonGroupControlContainer.IsVisible = false;
			}

			// SetListItems runs here for the first tree and again on every ItemsChanged event.
			SetListItems();



			// This must run after the tree is set up. It reopens the plan that holds the first
			// remembered filter item, for inspection and test plan modes only.
			ShowPreviouslySelectedControlPlan();

			// Back button control plan
			BackButtonGrid.AddClickGesture(DeselectControlPlan);
		}

		#endregion

		//---------------------------------------------------------------------------------------
		#region User interface - Lifecycle

		/// <summary>
		/// When overridden, allows application developers to customize behavior immediately prior to the <see cref="T:Xamarin.Forms.Page" /> becoming visible.
		/// </summary>
		protected override void OnAppearing()
		{
			if (Device.RuntimePlatform == Device.iOS)
			{
				// Somehow one has to trigger a repaint within the popup frame. Most reliable way I have found is to decrease the size by 1, re-request the size and finally leave it with not size change
				RegistrationPopupFrame.MaxHeight -= 1;
				RegistrationPopupFrame.MaxHeight += 1;
				RegistrationPopupFrame.HeightRequest = -1;
			}

			base.OnAppearing();
		}

		#endregion

		//---------------------------------------------------------------------------------------
		#region User interface - Tree view

		/// <summary>
		/// Handles the ButtonClicked event of the ScrollableButtonGroupControl control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="GroupButtonItem"/> instance containing the event data.</param>
		private void ScrollableButtonGroupControl_ButtonClicked(object sender, GroupButtonItem e)
		{
			ViewModel.RegistrationMode = ScrollableButtonGroupControl.SelectedButtonID.ToRegistrationType();
			// Switching mode leaves any opened plan and clears the search, so the new mode starts
			// from its top level.
			ViewModel.ControlPlan = null;
			ClearSearchBar();
		}

		/// <summary>
		/// Handles the ItemsChanged event of the ViewModel control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void ViewModel_ItemsChanged(object sender, EventArgs e)
		{
			SetListItems();
		}

		/// <summary>
		/// Sets the tree view list items.
		/// </summary>
		private void SetListItems()
		{
			if (TypeTreeView.Root != null)
			{
				// The old root is unsubscribed before it is replaced, so a discarded tree cannot
				// raise clicks into this page.
				TypeTreeView.Root.DescendantClicked -= RegistrationTypesTreeRoot_OnDescendantClicked;
			}

			// The search text is read from the old root before the swap. It is then applied to the
			// new root, so rebuilt items stay filtered as the user typed them.
			var currentSearchString = TypeTreeView.Root?.CurrentSearchString;

			TypeTreeView.Root = ViewModel.RegistrationTypesTreeRoot;
			TypeTreeView.Root.DescendantClicked += RegistrationTypesTreeRoot_OnDescendantClicked;

			if(!String.IsNullOrWhiteSpace(currentSearchString))
			{
				TypeTreeView.Root.PerformSearch(currentSearchString);
			}
		}

		/// <summary>
		/// Handles the OnDescendantClicked event of the RegistrationTypesTreeRoot control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="treeNode">The tree node.</param>
		private void RegistrationTypesTreeRoot_OnDescendantClicked(object sender, TreeNode treeNode)
		{
			var node = (ExtendedTreeNode)treeNode;

			// Hiding the keyboard first keeps it from staying over the compose page that may open
			// next.
			SearchBarView.Unfocus();

			switch (node.DataObject)
			{
				case APP_TaskTemplate template:
					SelectTask(template, controlPlanItem: ControlPlanItem);
					break;
				case LatestTasksEntry latestTask:
					// A latest-task entry holds only a type ID, so its template is looked up. If
					// no template is found, SelectTask returns at once.
					var task = ProjectCache.Instance.TaskConfiguration.GetTemplate(latestTask.TypeID);
					SelectTask(task, latestTask, controlPlanItem: ControlPlanItem);
					Analytics.TrackEvent("Registration", "Latest task", null, null, false);
					break;
				case APP_ChecklistFolder folder:
					// Only checklist folders can be selected. Other folder types do nothing here.
					if (folder.Type != APP_ChecklistFolderTypeEnum.Checklist) break;
					SelectChecklist(folder.GetIdentifier());
					break;
				case APP_ControlPlan controlPlan:
					SelectControlPlan(controlPlan);
					break;
				case CaptureTypeEnum captureType:
					SelectCapture(captureType);
					break;
			}
		}

		#endregion

		//---------------------------------------------------------------------------------------
		#region Task selection

		/// <summary>
		/// Determines whether we can proceed.
		/// </summary>
		/// <returns></returns>
		private async Task<Boolean> CanProceed()
		{
			// As soon as user has selected one item, we need to ignore next one. This in the case where the user has tapped under some footprints and accidentially select two items right after each other
			if (ItemSelected || CurrentPage == null)
			{
				return false;
			}

			if (!await CanChangeType())
			{
				// A cancelled confirmation leaves the flag cleared, so the user can pick again.
				ItemSelected = false; // Re-enable to allow selection if user wants to
				return false;
			}

			// All recovery data is cleared only once the type change is certain. Saved input for
			// the old type must not come back on the new page.
			TaskDataRecovery.Clear();
			ChecklistDataRecovery.Clear();
			ControlPlanDataRecovery.Clear();
			CaptureDataRecovery.Clear();

			ItemSelected = true;
			return true;
		}

		/// <summary>
		/// Selects the task.
		/// </summary>
		/// <param name="template">The template.</param>
		/// <param name="selectedLatestTask">The selected latest task.</param>
		/// <param name="controlPlanItem">The control plan item.</param>
		private async void SelectTask(APP_TaskTemplate template, LatestTasksEntry selectedLatestTask = null, APP_ControlPlanItem controlPlanItem = null)
		{
			if (template == null)
			{
				return;
			}

			// Collapse thte popup if the user tries to select the already selected registration task, checklist of registration type in case deselect single zone / building is an option
			if (ViewModel.PreviouslySelectedID == template.TypeID && 
				(controlPlanItem == null || ViewModel.PreviouslySelectedInspectionPlanItemID == controlPlanItem.ID) && 
				ViewModel.PreviouslySelectedType == RegistrationType.Task && 
				selectedLatestTask == null)
			{
				await Navigation.PopPopupAsyncFixed();
				return;
			}

			if (!await CanProceed())
			{
				return;
			}

			// If the registration is to be linked to a new task, we return the selected task type ID and return.
			if (ViewModel.IsLinkedToNewTask)
			{
				var registrationSentResult = new RegistrationSentResult { TaskTypeID = template.TypeID };
				SentCallback?.Invoke(registrationSentResult);
				return;
			}

			// Otherwise a new task
			var task = TaskUtilities.CreateTask();
			task.TypeID = template.TypeID;
			task.Title = ExistingTask?.Title;
			task.Locations = ExistingTask?.Locations;
			// The description is dropped when it still equals the old template's default text. A
			// user-typed description is kept.
			task.Description = ShouldResetTaskDescription() ? null : ExistingTask?.Description;
			// Checklist IDs fall back to 0 when there is no existing task.
			task.ChecklistID = ExistingTask?.ChecklistID ?? 0;
			task.ChecklistGuid = ExistingTask?.ChecklistGuid;
			task.ChecklistDataClassItemID = ExistingTask?.ChecklistDataClassItemID;
			task.ChecklistDataClassItemIDDynamicInstanceID = ExistingTask?.ChecklistDataClassItemIDDynamicInstanceID;
			task.ChecklistTemplateID = ExistingTask?.ChecklistTemplateID ?? 0;

			// If we have selected from the latest tasks, we want to update the date of the entry, so it moves up the list
			if (selectedLatestTask != null && !template.IsSafetyObservation)
			{
				ProjectCache.Instance.LatestTasks.UpdateItem(selectedLatestTask, task);
			}

			// Compose the task
			var newPage = new ComposeTaskPage(task, ViewModel.Selection, usePreviouslySelectedType: false, existingPhotos: ExistingPhotos, inspectionPoint: controlPlanItem, predefinedSafetyCategoryID: ViewModel.PredefinedSafetyCategoryID, checklistTypeIdentifier: ViewModel.PreviouslySelectedChecklistTypeIdentifier, createdFromSiteWalk: ViewModel.PreviouslyIsCreatedFromSiteWalk);

			// Set is changed for the new page if the current page has chagned
			// ComposeTaskPage uses an observable photo collection
			if (CurrentPage is ComposeTaskPage currentComposeTaskPage && currentComposeTaskPage.IsChanged)
			{
				newPage.SetIsChanged();
			}

			ShowComposePage(newPage);
		}

		/// <summary>
		/// Selects the checklist.
		/// </summary>
		/// <param name="identifier">Identification information for the selected item.</param>
		/// <param name="checkProceed">True to check proceed, false to suppress it.</param>
		private async void SelectChecklist(ChecklistTypeIdentifier identifier, bool checkProceed = true)
		{
			// Collapse thte popup if the user tries to select the already selected registration task, checklist of registration type in case deselect single zone / building is an option
			if (ViewModel.PreviouslySelectedChecklistTypeIdentifier.IsEqual(identifier) && ViewModel.PreviouslySelectedType == RegistrationType.Checklist)
			{
				await Navigation.PopPopupAsyncFixed();
				return;
			}

			// checkProceed is false when SelectControlPlanItem has already run CanProceed. Running
			// it again would fail, because ItemSelected is already true.
			if (checkProceed && !await CanProceed())
			{
				return;
			}

			var (template, templateAvailable, message, title) = FieldChecklistUtilities.IsChecklistTemplateAvailable(identifier.TypeID);
			if (!templateAvailable)
			{
				// Each failure path clears ItemSelected before showing the alert, or no other item
				// could be picked afterwards.
				ItemSelected = false; // Re-enable to allow selection if user wants to
				await DisplayAlert(message, title, L.T("OK"));
				return;
			}

			// Whether a BIM selection is present is passed on to the creation check.
			var (checklist, canCreateChecklist, message1, title1) = FieldChecklistUtilities.CanCreateChecklist(template, ViewModel.Selection != null);
			if (!canCreateChecklist)
			{
				ItemSelected = false; // Re-enable to allow selection if user wants to
				await DisplayAlert(message1, title1, L.T("OK"));
				return;
			}

			var newPage = FieldChecklistUtilities.GetComposeChecklistPage(checklist, identifier, ViewModel.Selection);
			ShowComposePage(newPage);
		}

		#endregion

		//===================================================
		#region Control Plan

		/// <summary>
		/// Selects the control plan.
		/// </summary>
		/// <param name="controlPlan">The control plan.</param>
		private void SelectControlPlan(APP_ControlPlan controlPlan)
		{
			ViewModel.ControlPlan = controlPlan;
		}

		/// <summary>
		/// Deselects the control plan.
		/// </summary>
		/// <param name="visualElement">The visual element.</param>
		private void DeselectControlPlan(VisualElement visualElement)
		{
			ViewModel.ControlPlan = null;
			ClearSearchBar();
		}

		/// <summary>
		/// Selects the control plan item.
		/// </summary>
		/// <param name="item">The item.</param>
		private async void SelectControlPlanItem(APP_ControlPlanItem item)
		{
			// Collapse thte popup if the user tries to select the already selected registration task, checklist of registration type in case deselect single zone / building is an option
			if (ViewModel.PreviouslySelectedID == item.ID && ViewModel.PreviouslySelectedType == RegistrationType.ControlPlanRegistration)
			{
				await Navigation.PopPopupAsyncFixed();
				return;
			}

			if (!await CanProceed())
			{
				return;
			}

			// A plan item with an attached checklist template opens that checklist instead of a
			// plan registration.
			if (item.AttachedChecklistTemplateID != null)
			{
				SelectChecklist(item.AttachedChecklistTypeIdentifier, false);
				return;
			}

			var item1 = ControlPlanUtilities.GetNewControlPlanRegistration(item.ID);
			var (firstResult, secondResult, message, title) = ControlPlanUtilities.CanEditControlPlanRegistration(item1?.ItemIDs ?? new List<int>());
			// The page opens if either edit check passes, but only when a registration was
			// created. Otherwise the row is deselected and the returned message is shown.
			if ((secondResult || firstResult) && item1 != null)
			{
				// New
				var newPage = new ComposeControlPlanRegistrationPage(item1, null, ViewModel.Selection);
				ShowComposePage(newPage);
				return;
			}

			// Deselect
			ControlPlan.DeselectAll();
			ItemSelected = false; // Re-enable to allow selection if user wants to
			await DisplayAlert(message, title, L.T("OK"));
			return;
		}

		/// <summary>
		/// Selects the inspection plan item.
		/// </summary>
		/// <param name="item">The item.</param>
		private void SelectInspectionPlanItem(APP_ControlPlanItem item)
		{
			SelectControlPlanItem(item);

			// In inspection plan mode the row is cleared at once, so the same point can be tapped
			// again later.
			ControlPlan.DeselectAll();
		}

		/// <summary>
		/// Handles the OnItemSelected event of the ControlPlan control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="item">The item.</param>
		private void ControlPlan_OnItemSelected(object sender, APP_ControlPlanItem item)
		{
			// Inspection plan items without a checklist go through SelectInspectionPlanItem, which
			// also clears the list selection.
			if (ViewModel.RegistrationMode == RegistrationMode.InspectionPlan && item.AttachedChecklistTypeIdentifier == null)
			{
				SelectInspectionPlanItem(item);
				return;
			}

			SelectControlPlanItem(item);
		}

		/// <summary>
		/// Shows the last selected control plan.
		/// </summary>
		private void ShowPreviouslySelectedControlPlan()
		{
			if (ViewModel.RegistrationMode is RegistrationMode.InspectionPlan || ViewModel.RegistrationMode is RegistrationMode.TestPlan)
			{
				var selectedItemIDs = ProjectCache.Instance.Settings.GetControlPlanRegistrationFilter(ViewModel.RegistrationMode)?.ItemIDs;

				// With no stored filter, ID 0 is looked up. When that gives no plan, the tree
				// stays at its top level.
				var controlPlan = ProjectCache.Instance.ControlPlanConfiguration.GetControlPlanFromItemID(selectedItemIDs?.FirstOrDefault() ?? 0);
				if (controlPlan != null)
				{
					SelectControlPlan(controlPlan);
				}
			}
		}

		#endregion
		//===================================================
		#region Capture

		/// <summary>
		/// Selects the capture.
		/// </summary>
		/// <param name="captureType">Type of the capture.</param>
		private async void SelectCapture(CaptureTypeEnum captureType)
		{
			if (!await CanProceed())
			{
				return;
			}

			Page newPage;
			if (captureType == CaptureTypeEnum.SiteWalk)
			{
				newPage = new CaptureSiteWalkPage(ViewModel.Selection);
			}
			else
			{
				newPage = new CaptureGalleryPage(ViewModel.Selection, captureType);
			}
			ShowComposePage(newPage);
		}

		#endregion
		//===================================================
		#region Interaction

		/// <summary>
		/// Shows the passed page instead of the current page.
		/// </summary>
		/// <param name="newPage">The new page.</param>
		private async void ShowComposePage(Page newPage)
		{
			(newPage as IComposePage).RegistrationSentCallback = SentCallback;

			// Do the thing
			// Named like this because there has been a problem with timing. At some point when spamming selection, so some page was to be popped and there was a frame where the stack only have the popup page. This led to a nullpointer exception when it did not exist
			ParentPage.Navigation.ReplacePage(CurrentPage, newPage);
			await Navigation.PopPopupAsyncFixed();
		}

		/// <summary>
		/// Determines whether [can edit deviation].
		/// </summary>
		/// <returns></returns>
		private async Task<bool> CanChangeType()
		{
			// Without ConfirmBeforeSelection, the change is always allowed.
			bool shouldShowBeforeRedo = ConfirmBeforeSelection ? await DisplayAlert(L.T("Are you sure you want to change type?"), L.T("Unsaved changes will be lost."), L.T("Change type"), L.T("Cancel")) : true;

			return shouldShowBeforeRedo;
		}

		/// <summary>
		/// Determines whether [should reset task description].
		/// </summary>
		/// <returns></returns>
		private bool ShouldResetTaskDescription()
		{
			if (ViewModel.PreviouslySelectedType == RegistrationType.Task && ViewModel.PreviouslySelectedID != null && ExistingTask != null)
			{
				var task = ProjectCache.Instance.TaskConfiguration.GetTemplate((int)ViewModel.PreviouslySelectedID);
				if (task != null && task.DefaultDescription == ExistingTask.Description)
				{
					return true;
				}
			}
			return false;
		}

		#endregion

		//---------------------------------------------------------------------------------------
		#region Events

		/// <summary>
		/// Handles the OnItemSelected event of the TypeTreeView control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="SelectedItemChangedEventArgs"/> instance containing the event data.</param>
		private void TypeTreeView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			if (e.SelectedItem is ExtendedTreeNode node)
			{
				// Group rows expand on tap. Leaf rows act as a click and go through
				// DescendantClicked.
				if (node.IsExpandable)
				{
					node.OnExpand();
				}
				else
				{
					node.OnClicked(null);
				}
			}
		}

		/// <summary>
		/// Triggered when the user presses the search button on the virtual keyboard for SearchBar.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
		private void SearchBar_OnSearchButtonPressed(object sender, EventArgs e)
		{
			SearchBarView?.Unfocus();
		}

		/// <summary>
		/// Handles the OnTextChanged event of the SearchBar control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="TextChangedEventArgs"/> instance containing the event data.</param>
		private async void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
		{
			// The search goes to whichever list is visible, either the plan list or the type tree.
			if (ViewModel.ShowControlPlan == true)
			{
				await ControlPlan.PerformSearch(e.NewTextValue);
			}
			else
			{
				ViewModel.RegistrationTypesTreeRoot.PerformSearch(e.NewTextValue);
			}
		}

		/// <summary>
		/// Clears the search bar.
		/// </summary>
		private void ClearSearchBar()
		{
			SearchBarView.Text = null;
		}

		/// <summary>
		/// Invoked when [property changed].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
		private void TypeTreeView_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// iOS is a rediculous piece of junk...
			if (e.PropertyName == "ItemsSource")
			{
				if (Device.RuntimePlatform == Device.iOS)
				{
					// On iOS the scroll waits 75 ms after ItemsSource changes, then runs on the
					// main thread, because the rows are not yet laid out right away.
					Task.Delay(75).ContinueWith(t => Device.BeginInvokeOnMainThread(ScrollToSelectedItem));
				}
				else
				{
					Device.BeginInvokeOnMainThread(ScrollToSelectedItem);
				}
			}
		}

		/// <summary>
		/// Scrolls to the selected item.
		/// </summary>
		private void ScrollToSelectedItem()
		{
			// Scrolling to the selected item happens only for the first ItemsSource change. Later
			// rebuilds, such as those from searching, keep the user's scroll position.
			if (!ScrollToSelectedItemOnStart)
			{
				return;
			}

			ScrollToSelectedItemOnStart = false;

			var item = TypeTreeView.ItemsSource.GetList().FirstOrDefault(x => (x as ExtendedTreeNode)?.IsSelected == true);
			// iOS scrolls the item to the top. Other platforms only bring it into view.
			var scrollToPosition = Device.RuntimePlatform == Device.iOS ? ScrollToPosition.Start : ScrollToPosition.MakeVisible;

			if (item != null)
			{
				TypeTreeView.ScrollToItem(item, scrollToPosition, false);
			}
		}

		/// <summary>
		/// Disposes the page.
		/// </summary>
		protected override void DisposePage()
		{
			base.DisposePage();

			// The plan list is disposed after the base page's own cleanup.
			ControlPlan.Dispose();
		}

		#endregion
	}
}
