/*
 * Holds the state of one control plan registration while it is being composed, and sends it to the
 * outbox. There are three ways to start: from a reflected checklist ID, from a planned ID, or from
 * an existing post registration, which includes recovered data. The two Update overloads load
 * data, and Setup copies a loaded registration into the Registration, Location and Photos
 * properties. Those setters write through to Registration and save recovery data. Save checks the
 * form, builds an outbox action, commits it and clears recovery data. The master constructor locks
 * the outbox action for the registration's Guid, and DisposeViewModel unlocks it unless
 * OverrideUnlockAction is set.
 */
using Common.Caching;
using Common.Caching.Synchronization;
using Common.Controls;
using Common.DependencyServices;
using Common.Models;
using Common.Utilities;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Models;
using Field.Service;
using Field.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Field.ViewModels
{
	internal class ComposeControlPlanRegistrationViewModel : Common.ViewModels.ViewModelBase
	{
		public event EventHandler ItemsChanged = null;

		public event EventHandler RegistrationSent = null;

		/// <summary>
		/// Set only by the master constructor. When true, SetLocationAction leaves the
		/// registration's LocationAction as it is.
		/// </summary>
		public readonly bool Recovered = false;

		private List<APP_ControlPlanItem> _SelectedItems = new List<APP_ControlPlanItem>();
		public List<APP_ControlPlanItem> SelectedItems
		{
			get
			{
				return _SelectedItems;
			}
			// Needs a non-null Registration. The item IDs are written back into it, so the
			// registration always mirrors this list.
			set
			{
				_SelectedItems = value ?? new List<APP_ControlPlanItem>();
				this.Registration.ItemIDs = _SelectedItems.Select((APP_ControlPlanItem item) => item.ID).ToList();
				this.SaveRecoveryData();
			}
		}

		public List<int> SelectedItemIDs => SelectedItems?.Select(item => item.ID).ToList() ?? new List<int>();

		public bool GotData { get { return Registration != null; } }

		private bool _IsChanged = false;

		/// <summary>
		/// Once true it stays true: the setter ignores every later assignment. Only the Update
		/// overloads reset the backing field directly.
		/// </summary>
		public bool IsChanged
		{
			get => _IsChanged;
			set
			{
				if (IsChanged == false) _IsChanged = value;
			}
		}

		public FormattedString LocationTextFormatted
		{
			get
			{
				return this.Location?.ToLocationTextFormatted("\n") ?? new FormattedString();
			}
		}

		private BimSelection _Location;
		public BimSelection Location
		{
			get
			{
				return _Location;
			}
			set
			{
				this._Location = value;
				// Writes through to Registration, so Registration must be assigned before
				// Location. Both the master constructor and Setup keep that order.
				this.Registration.Location = this.Location == null ? null : this.Location.ToPostLocation();
				this.ScreenCaptureLocation = this.Location?.Clone();
				this.OnPropertyChanged(nameof(LocationTextFormatted));
				this.SaveRecoveryData();
			}
		}

		public PostActionEnum LocationAction
		{
			set
			{
				this.Registration.LocationAction = value;
			}
		}

		/// <summary>
		/// Set from outside. ValidateForm only runs the location validity check when this is true
		/// or the registration is new.
		/// </summary>
		public bool LocationChanged = false;

		/// <summary>
		/// If there is no location and the planned item needs a zone, returns the zone selection
		/// for the planned item's zone name. Otherwise returns a clone of the current location, or
		/// the project's default location when there is none.
		/// </summary>
		public BimSelection LocationClone => (this.Location == null && IsPlannedLocationRequired) ? DrawingUtilities.GetZoneSelectionForPlannedItem(this.PlannedItem.ZoneName) :
			this.Location?.Clone() ?? LocationUtilities.GetLocationFromProjectSettings();

		/// <summary>
		/// Refreshed with a clone every time Location is assigned.
		/// </summary>
		public BimSelection ScreenCaptureLocation;

		private ObservableCollection<DocumentFile> _Photos = null;

		public ObservableCollection<DocumentFile> Photos
		{
			// Until a collection is assigned, each call returns a new empty collection that is not
			// stored.
			get
			{
				return this._Photos ?? new ObservableCollection<DocumentFile>();
			}
			set
			{
				// A change is only recorded when a collection was already set and the counts
				// differ. Going from 2 to 3 photos marks the form changed, but the first
				// assignment never does.
				if (_Photos != null)
				{
					if (_Photos?.Count != value?.Count) IsChanged = true;
				}

				this._Photos = value;
				this.OnPropertyChanged(nameof(Photos));
				// Passes true so the photos are saved with the recovery data. This is the only
				// caller shown that does so.
				this.SaveRecoveryData(true);
			}
		}

        public string Comment
        {
            get
            {
                return Registration?.Comment ?? "";
            }
            // If Registration is null, the text is dropped and the getter keeps returning an empty
            // string.
            set
            {
				if (!value.IsEqual(this.Comment)) IsChanged = true;

				if (Registration != null)
				{
					Registration.Comment = value;
				}
				this.OnPropertyChanged("Comment");
			}
		}

		public string TypeName { get; private set; }

		public int ControlPlanID { get; private set; }

		public ControlPlanTypeEnum PlanType { get; private set; }

		public bool IsPlanned => PlannedItem != null;

		public readonly bool IsCreatedFromPlanned2D3DRegistration = false;

		private APP_PostControlPlanRegistration _Registration = null;
		private APP_PostControlPlanRegistration Registration
		{
			get
			{
				return this._Registration;
			}
			// The value must be non-null. Each item ID is looked up in the configuration, and IDs
			// with no match are dropped. Assigning SelectedItems then writes the filtered IDs
			// back, so ItemIDs [4, 7] with no item 7 becomes [4].
			set
			{
				this._Registration = value;
				var items = value.ItemIDs.Select(id => ProjectCache.Instance.ControlPlanConfiguration.GetControlPlanItemFromItemID(id)).Where(item => item != null).ToList();
				this.SelectedItems = items;
				this.OnPropertyChanged("Comment");
			}
		}

		private string RegistrationName { get; set; }

		public bool IsNew
		{
			// Also false when Registration is null, because null is not equal to 0.
			get => Registration?.ID == 0;
		}

		public bool InOutbox
		{
			get => Outbox<ControlPlanRegistrationAction>.Instance.ContainsAction(Registration?.Guid);
		}

		public bool SaveEnabled
		{
			get => !IsBusy && !NoData;
		}

		public PlannedItem PlannedItem { get; set; }

		public bool IsPlannedLocationRequired => IsPlanned && PlannedItem != null && PlannedItem.Type == PlannedItemTypeEnum.CountOnZone;

		public bool LocationRequired => SelectedItems.Any(x => x.LocationRequired) || IsPlannedLocationRequired;

		public bool OverrideUnlockAction = false;

		public bool PhotoRequired => SelectedItems.Any(x => x.PhotoRequired);

		private ControlPlanTaskContainer _controlPlanTaskContainer;
		public ControlPlanTaskContainer ControlPlanTaskContainer
		{
			get => _controlPlanTaskContainer;
			// A null value is ignored. Because IsChanged is sticky, the container's changed flag
			// can set it to true but never clear it.
			set
			{
				if (value == null)
				{
					return;
				}
				_controlPlanTaskContainer = value;
				IsChanged = ControlPlanTaskContainer.IsControlPlanRegistrationChanged;
			}
		}

		/// <summary>
		/// Used by Save to report how many seconds passed between construction and the save
		/// attempt.
		/// </summary>
		private DateTime composeStarted = DateTime.Now;

		// Create from common location
		public ComposeControlPlanRegistrationViewModel(int reflectedChecklistID, string registrationName, bool isCreatedFromPlanned2D3DRegistration)
		{
			PageTitle = registrationName;
			RegistrationName = registrationName;
			ShowRefreshButton = true;
			IsCreatedFromPlanned2D3DRegistration = isCreatedFromPlanned2D3DRegistration;
			// Deletes stale cached data first, so the cache read in Update does not return it. The
			// refresh command then passes false and always reloads.
			ControlPlanUtilities.DeleteIfOutdated(ProjectID, reflectedChecklistID);
			Update(reflectedChecklistID, null, true);
			RefreshCommand = new ClickCommand(() =>
			{
				Update(reflectedChecklistID, null, false);
			});
		}

		// Create from planned control plan json
		public ComposeControlPlanRegistrationViewModel(string plannedID, string registrationName, BimSelection selection)
		{
			PageTitle = registrationName;
			RegistrationName = registrationName;
			ShowRefreshButton = true;
			Update(null, plannedID, true, selection);
			RefreshCommand = new ClickCommand(() =>
			{
				Update(null, plannedID, false, selection);
			});
		}

		// Create from recovered data
		public ComposeControlPlanRegistrationViewModel(ControlPlanDataRecovery.ControlPlanRecoveryDataContainer controlPlanDateRecoveryContainer) : this(controlPlanDateRecoveryContainer.PostControlPlan, true, controlPlanDateRecoveryContainer.GetDocumentFiles(), controlPlanDateRecoveryContainer.GetLocation(), controlPlanDateRecoveryContainer.PlannedItem, null, controlPlanDateRecoveryContainer.IsCreatedFromPlanned2D3DRegistration) { }

		// Master constructor
		public ComposeControlPlanRegistrationViewModel(APP_PostControlPlanRegistration registration, bool recovered = false, List<DocumentFile> existingPhotos = null,
			BimSelection selection = null, PlannedItem plannedItem = null, ControlPlanTaskContainer controlPlanTaskContainer = null, bool isCreatedFromPlanned2D3DRegistration = false)
		{
			// Locks the action before anything else. DisposeViewModel unlocks it, unless
			// OverrideUnlockAction is set.
			Outbox<ControlPlanRegistrationAction>.Instance.LockAction(registration.Guid);
			Recovered = recovered;
			// Must come before Location, whose setter writes into Registration.
			Registration = registration;
			Location = selection ?? BimSelection.From(registration.Location);
			ControlPlanTaskContainer = controlPlanTaskContainer;
			PlannedItem = plannedItem;
			IsCreatedFromPlanned2D3DRegistration = isCreatedFromPlanned2D3DRegistration;
			Update(registration, existingPhotos);
			RefreshCommand = new ClickCommand(() =>
			{
				// Refresh reuses the same registration and photo list. The photo list is copied in
				// Update, so refreshing does not add photos twice.
				Update(registration, existingPhotos);
			});
		}

		protected override void DisposeViewModel()
		{
			base.DisposeViewModel();

			// When this is set, both locks are left for whatever takes over the registration.
			if (!OverrideUnlockAction)
			{
				Outbox<ControlPlanRegistrationAction>.Instance.UnlockAction(this.Registration?.Guid);
				Outbox<TaskAction>.Instance.UnlockAction(ControlPlanTaskContainer?.Task?.Guid); // Unlock control plan task if it exists
			}
		}

		protected override void OnIsBusyChanged()
		{
			base.OnIsBusyChanged();
			// SaveEnabled depends on IsBusy, so bindings are notified whenever IsBusy changes.
			this.OnPropertyChanged(nameof(SaveEnabled));
		}

		private async void Update(int? reflectedChecklistID, string plannedID, bool getFromCache, BimSelection selection = null)
		{
			NoData = true;
			UpdateNoData(false, true);

			var cache = ProjectCache.Instance.GetControlPlanRegistrationCache(ProjectID);
			// With getFromCache, the cache is read by checklist ID when one is given, and by
			// planned ID otherwise. Without it, the cache is skipped and a load is forced.
			var apiReg = getFromCache ? (reflectedChecklistID.HasValue ? cache.Get(reflectedChecklistID.Value) : cache.Get(plannedID)) : null;
			var fail = false;
			string errorMessage = null;
			if (apiReg == null)
			{
				try
				{
					if (DependencyServiceFactory.AppUtils.IsInternetAvailable())
					{
						apiReg = reflectedChecklistID.HasValue ? await cache.LoadAsync(reflectedChecklistID.Value) : await cache.LoadAsync(plannedID);
					}
					else
					{
						// Being offline counts as a failure and no load is attempted.
						fail = true;
					}
				}
				catch (Exception e)
				{
					fail = true;
                    // An error message is only shown for invalid user input exceptions. Other
                    // exceptions just mark the load as failed.
                    if (CalbedexUtil.IsInvalidUserInputException(e, out string _))
                    {
                        errorMessage = e.Message;
                    }
				}
			}

			NoData = apiReg == null;

			UpdateNoData(fail, false, errorMessage: errorMessage);
			if (apiReg != null)
			{
				Setup(apiReg, selection);
				ItemsChanged?.Invoke(this, EventArgs.Empty);
            }

			// Writes the field directly, because the sticky setter cannot clear it. The Photos
			// assignment in Setup may have set it during a refresh.
			_IsChanged = false;
		}

		private async void Update(APP_PostControlPlanRegistration registration, List<DocumentFile> existingPhotos = null)
		{
			NoData = true;
			UpdateNoData(false, true);

			ControlPlanConfigurationCache controlPlanConfig = ProjectCache.Instance.ControlPlanConfiguration;
			// If the control plan or its type is missing, the form shows an error and stays in the
			// no-data state.
			var controlPlan = await controlPlanConfig.GetControlPlanAsync(registration.ControlPlanID);

			if (controlPlan == null)
			{
				SetErrorMessage();
				return;
			}

			var checklistType = await controlPlanConfig.GetControlPlanTypeAsync(registration.ControlPlanID, registration.ControlPlanType);

			if (checklistType == null)
			{
				SetErrorMessage();
				return;
			}

			TypeName = checklistType.Name;
			ControlPlanID = controlPlan.ID;
			RegistrationName = controlPlan.ReflectedChecklistPrefix;
			PlanType = controlPlan.PlanType;

			// The project settings remember the registration mode that matches this plan type.
			ProjectCache.Instance.Settings.RegistrationMode = ControlPlanUtilities.ControlPlanTypeToRegistrationMode(PlanType).Value;

			SetLocationAction(registration);

			// Set reflected checklist type
			Registration.ChecklistTypeID = controlPlan.ReflectedChecklistTypeID.HasValue ? controlPlan.ReflectedChecklistTypeID.Value : 0;
			Registration.ChecklistTemplateID = controlPlan.ReflectedChecklistTemplateID.HasValue ? controlPlan.ReflectedChecklistTemplateID.Value : 0;

            // Create GUID if we haven't recovered a registration
            if (string.IsNullOrEmpty(Registration.Guid)) Registration.Guid = Guid.NewGuid().ToString();

			PageTitle = TypeName;

			// Copies the list so that SetPhotos, which appends to it, never changes the caller's
			// list that refresh reuses.
			List<DocumentFile> currentPhotos = new List<DocumentFile>(existingPhotos ?? new List<DocumentFile>());

			SetPhotos(registration.Photos, currentPhotos);

			NoData = false;
			// Only reached when both the control plan and its type were found.
			UpdateNoData(false, false);
		}

		private void SetErrorMessage()
		{
			var errMessage = L.T("Template is not available");

			NoData = true;
			UpdateNoData(false, false, errMessage);
		}

		private void Setup(APP_ControlPlanRegistration registration, BimSelection selection)
		{
			PlannedItem = registration.PlannedItem;

			Registration = registration.PostData;
			// The stored location is applied first. For element group planned items it is then
			// updated from the caller's selection, when that selection has a drawing.
			Location = BimSelection.From(registration.Location2);

			if (PlannedItem?.Type == PlannedItemTypeEnum.ElementGroup && selection?.Drawing != null)
            {
				Location = LocationUtilities.UpdatePlannedLocation(Location, selection);
            }

			TypeName = registration.TypeName;
			ControlPlanID = registration.ControlPlanID;

			// Defaults to None, and becomes Save only for planned 2D or 3D items.
			Registration.LocationAction = PostActionEnum.None;
			if (PlannedItem?.Is2DOr3D() == true)
			{
				Registration.LocationAction = PostActionEnum.Save;
			}

			var controlPlan = ProjectCache.Instance.ControlPlanConfiguration.GetControlPlan(registration.ControlPlanID);
			if (controlPlan == null)
			{
				SetErrorMessage();
				return;
			}
			PlanType = controlPlan.PlanType;

			// The identification field fills the title and name only when they are still empty.
			if (string.IsNullOrWhiteSpace(PageTitle)) PageTitle = registration.IdentificationField;

			// Create GUID if we haven't recovered a registration
			if (string.IsNullOrEmpty(Registration.Guid)) Registration.Guid = Guid.NewGuid().ToString();

			if (string.IsNullOrEmpty(RegistrationName)) RegistrationName = registration.IdentificationField;

			List<DocumentFile> photos = new List<DocumentFile>();
			foreach (APP_ControlPlanRegistrationPhoto p in registration.Photos)
			{
				var document = new DocumentFile
				{
					Guid = p.Guid,
					OriginalPath = FieldUtilities.GetURL(p.Url),
					ThumbnailPath = p.Thumbnail.HTTPSify()
				};
				// File store attachments are wrapped, made read-only, and shown with a gray
				// overlay and their file name as caption.
				if (p.AreaFileRevisionID != null)
				{
					document.Data = ModuleFileStore.Utilities.FileStoreAttachment.From(p.AreaFileRevisionID);
					document.IsEditable = false;
					document.OverlayImage = "FileStoreGray.png";
					document.Caption = p.FileName;
				}

				photos.Add(document);
			}

			// Assigning here saves recovery data, but only if the form has already changed.
			Photos = new ObservableCollection<DocumentFile>(photos);
		}

		public async Task<bool> Save()
		{
			// Tracked before the SaveEnabled check, so every attempt is counted, including ones
			// that are rejected.
			Analytics.TrackEvent("Registration", "Send", "ControlPlanRegistration", Convert.ToInt32((DateTime.Now - composeStarted).TotalSeconds));

			if (!SaveEnabled) return false;

			if (!await ValidateForm())
			{
				return false;
			}

			// Remote and file store photos go to the action on their own. Only local photos are
			// turned into post images on the registration.
			var fileStoreImages = Photos.Where(photo =>
				photo != null && (photo.IsRemoteFile || photo.IsFileStoreFile())).ToList();

			Registration.Photos = Photos.Where(photo =>
				photo != null && !photo.IsRemoteFile && !photo.IsFileStoreFile()).Select(document => document.ToPostImage()).ToList();

			var registration = new ControlPlanRegistrationAction(this.Registration, this.ControlPlanID, this.PlannedItem, ProjectCache.Instance.ProjectID, fileStoreImages, Location?.Zones, this.IsCreatedFromPlanned2D3DRegistration)
			{
				Name = this.RegistrationName,
				IsCreatedFromPlanned2D3DRegistration = this.IsCreatedFromPlanned2D3DRegistration,
			};

			// Remembers the selected items for this plan type in the project settings.
			ProjectCache.Instance.Settings.UpdateControlPlanRegistrationSettings(this.SelectedItemIDs, this.PlanType);

            if (this.ControlPlanTaskContainer?.Task != null)
            {
                // Any pending task action for the linked task is deleted before the registration
                // is committed.
                Outbox<TaskAction>.Instance.DeleteAction(this.ControlPlanTaskContainer.Task.Guid);
            }

            Outbox<ControlPlanRegistrationAction>.Instance.CommitAction(registration);
			// An existing registration has a positive ID, and its cached copy is removed once the
			// edit is queued.
			if (Registration.ID > 0)
			{
				// Delete from cache
				ProjectCache.Instance.GetControlPlanRegistrationCache(ProjectID).Delete(Registration.ID);
			}

			RegistrationSent?.Invoke(this, EventArgs.Empty);

			// Cleared last, after the commit and the event.
			ControlPlanDataRecovery.Clear(); // Must always be cleared when registration is saved to outbox

			return true;
		}

		/// <summary>
		/// Photos with no Data are skipped. The others are decoded as JPG files that can be edited
		/// and deleted, appended to the given list, and the list is then assigned to Photos.
		/// </summary>
		private void SetPhotos(List<PostControlPlanImage> registrationPhotos, List<DocumentFile> photos)
		{
			if (registrationPhotos != null)
			{
				foreach (var photo in registrationPhotos)
				{
					if (photo.Data != null)
					{
						var photoFile = DependencyService.Get<IPhotoUtil>().CreatePhotoFile(photo.Data, FileType.IMAGE_JPG) as PhotoFile;
                        
                        photoFile.Metadata = photo.Metadata?.Select(m => new KeyValuePair<string, string>(m.Key, m.Value)).ToList();

						photoFile.IsDeletable = true;
						photoFile.IsEditable = true;
						photos.Add(photoFile);
					}
				}
			}

			this.Photos = new ObservableCollection<DocumentFile>(photos);
        }

		private void SetLocationAction(APP_PostControlPlanRegistration registration)
        {
			if (!Recovered) // Don't touch location action when registration is recovered
            {
				if (IsNew)
				{
					// A new registration saves its location only if it came with one. An existing
					// registration never changes its location.
					this.Registration.LocationAction = (registration.Location == null) ? PostActionEnum.None : PostActionEnum.Save;
				}
				else
				{
					this.Registration.LocationAction = PostActionEnum.None;
				}
			}
		}

		/// <summary>
		/// Checks run in order and the first one that fails shows an alert and returns false. The
		/// planned zone check comes before the generic location check, so the alert names the zone.
		/// The last check asks the user to confirm, and the answer becomes the result.
		/// </summary>
		private async Task<bool> ValidateForm()
		{
			if (IsPlannedLocationRequired && Location == null)
			{
				await Navigation.DisplayAlert(L.T("Location is required"), string.Format(L.T("The registration can only be created in the zone {0}"), PlannedItem.ZoneName), L.T("OK"));
				return false;
			}

			if (LocationRequired && Location == null)
			{
				await Navigation.DisplayAlert(L.T("Location is required"), null, L.T("OK"));
				return false;
			}

			if (PhotoRequired && Photos.Count == 0)
			{
				await Navigation.DisplayAlert(L.T("Photo is required"), null, L.T("OK"));
				return false;
			}

			if (LocationChanged || IsNew)
			{
				if (!LocationUtilities.IsValidLocation(Registration.Location, "Control plan")) return false;
			}

			if (string.IsNullOrWhiteSpace(Comment) && Photos.Count == 0)
			{
				await Navigation.DisplayAlert(L.T("Photo or comment is required"), L.T("You must add either a photo or a comment."), L.T("OK"));
				return false;
			}

			if (SelectedItemIDs.Count == 0)
			{
				await Navigation.DisplayAlert(L.T("No inspection points"), L.T("You must add at least one inspection point."), L.T("OK"));
				return false;
			}

			if (Location == null && !InOutbox && IsNew && BimUtilities.ProjectPotentiallyContainsBuildings())
			{
				return await Navigation.DisplayAlert(L.T("No location"), L.T("Are you sure you want to save the registration without location?"), L.T("Save without location"), L.T("Cancel"));
			}
			return true;
		}

		public void OnDocumentAttachmentDeleted(DocumentFile document) => IsChanged = true;

		public async Task<(APP_ControlPlanItem controlPlanItem, string failTitle, string failMessage)> GetControlPlanItemAndUpdateControlPlanTaskContainer()
		{
			// Exactly one inspection point is required. A null Registration also fails here,
			// because null is not equal to 1.
			if (Registration?.ItemIDs.Count != 1)
			{
				return (null, L.T("Cannot create task"), L.T("You can only have 1 inspection point selected when changing to task."));
			}
			var itemID = Registration.ItemIDs.First();

			var allowedTemplates = ProjectCache.Instance.TaskConfiguration.GetAllowedTemplatesForInspectionPlan(itemID);
			if (!allowedTemplates.Any())
			{
				return (null, L.T("Cannot create task"), L.T("There are no tasks associated with inspection plans. Please contact your administrator."));
			}

			int taskTypeID;
			// With a single allowed template it is used directly; with several, the user picks one
			// from an action sheet.
			if (allowedTemplates.Count == 1)
			{
				taskTypeID = allowedTemplates.First().TypeID;
			}
			else
			{
				var result = await ActionSheet.Show(
					new List<ActionSheetItem>(allowedTemplates.Select(t =>
						new ActionSheetItem(t.Name, CalbedexUtil.OnPlatform("TaskTemplateOutline.png","TaskTemplate.png"), false, Color.Transparent, t.TypeID)).ToList()));

				if (result?.Data is int) taskTypeID = (int)result.Data;
				else return (null, null, null);
			}

			if (ControlPlanTaskContainer == null)
			{
				ControlPlanTaskContainer = new ControlPlanTaskContainer();
			}
			// The existing task is kept when its type already matches. Otherwise a new task
			// replaces it, keeping the old title and description.
			if (ControlPlanTaskContainer.Task == null || ControlPlanTaskContainer.Task.TypeID != taskTypeID)
			{
				var postTask = TaskUtilities.CreateTask();
				postTask.TypeID = taskTypeID;
				postTask.Title = ControlPlanTaskContainer.Task?.Title;
				postTask.Description = ControlPlanTaskContainer.Task?.Description;
				ControlPlanTaskContainer.Task = postTask;
			}

			Registration.Photos = new List<PostControlPlanImage>(); // Task photos cannot be added to control plan registration. Prevent these from being added.

			ControlPlanTaskContainer.ControlPlanRegistration = this.Registration;
			// Uses or-assignment, so an earlier task change is never cleared.
			ControlPlanTaskContainer.IsTaskChanged |= HasControlPlanTaskSharedData;
			ControlPlanTaskContainer.IsControlPlanRegistrationChanged = IsChanged || HasControlPlanTaskSharedData;
			ControlPlanTaskContainer.PlannedItem = PlannedItem;


			return (ProjectCache.Instance.ControlPlanConfiguration.GetControlPlanItemFromItemID(itemID), null, null);
		}

		private bool HasControlPlanTaskSharedData
		{
			get
			{
				// Photos are always shared with the task; a location only for a type other than 2D/3D registration
				if (Photos.Any())
				{
					return true;
				}
				if (Location != null)
				{
					return !(PlannedItem?.Is2DOr3D() == true);
				}
				return false;
			}
		}

		public void SaveRecoveryData(bool savePhotos = false)
		{
			// Nothing is written until the form has changed, so the assignments made while loading
			// do not create recovery data. Nothing is written after disposal either.
			if (IsChanged && !IsDisposed)
			{
				ControlPlanDataRecovery.Save(Registration, Photos, PlannedItem, Location, savePhotos, IsCreatedFromPlanned2D3DRegistration);
			}
		}
	}
}
