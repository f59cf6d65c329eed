/*
 * Drives the screen for composing or editing a checklist registration, on top of the shared
 * compose view model. Each constructor wraps a ChecklistManager built from an ID, a planned ID, a
 * checklist, a recovery container, a posted checklist or an outbox action. The constructors that
 * start from a checklist lock its outbox action, and DisposeViewModel unlocks it. When data is
 * ready, the control plan, hold points and work package are resolved from the checklist's type
 * identifier. ValidateForm gates saving, and AddToOutbox commits the result as a ChecklistAction.
 * The attachment overrides convert stored checklist items to and from ChecklistPhoto, DocumentFile
 * and PhotoFile objects for file-store files, photos and other files.
 */
namespace Field.ViewModels
{
	using Common.Caching;
	using Common.Caching.Synchronization;
	using Common.Controls;
	using Common.DependencyServices;
	using Common.Models;
	using Common.Models.Checklist;
	using Common.Utilities;
	using Field.Caching;
	using Field.Caching.Synchronization;
	using Field.Models;
	using Field.Models.Checklist;
	using Field.ModuleFileStore.Utilities;
	using Field.Service;
	using Field.Utilities;
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.IO;
	using System.Linq;
	using System.Threading.Tasks;
	using Xamarin.Forms;
	public class ComposeChecklistViewModel : ComposeChecklistViewModelBase
	{
		#region Fields

		/// <summary>
		/// Backing field for ControlPlanItem, whose setter also copies the item's ID into the
		/// checklist's type identifier.
		/// </summary>
		private APP_ControlPlanItem _ControlPlanItem;
		private ChecklistWorkPackage _WorkPackage;
		/// <summary>
		/// Captured when the view model is built; AddToOutbox reports the whole seconds elapsed
		/// since then to analytics.
		/// </summary>
		private readonly DateTime ComposeSessionStartedTime = DateTime.Now;

		/// <summary>
		/// Set to Complete or Forward by SetupHoldPoints, to Update by SaveChanges, and by
		/// UpdateHoldPointAction; ValidateForm reads it, and AddToOutbox copies it onto the
		/// checklist.
		/// </summary>
		public HoldPointActionEnum HoldPointAction;
		/// <summary>
		/// Set by SetupHoldPoints when the manager cannot edit the default hold point; while true,
		/// CanChangeLocation is false.
		/// </summary>
		private bool IsHoldPointLocationReadOnly;
		/// <summary>
		/// Set only by the planned-ID constructor; OnDataReady applies it to Location for
		/// element-group planned items that have a drawing.
		/// </summary>
		private BimSelection SelectionForPlannedItem { get; set; }

		/// <summary>
		/// Refreshed with a clone of the new value each time Location is set, and null when
		/// Location is null.
		/// </summary>
		public BimSelection ScreenCaptureLocation;

		#endregion Fields

		#region Constants

		/// <summary>
		/// Command key of the "Add task" action sheet item that GetQuickActions appends.
		/// </summary>
		public const string QUICK_ACTION_ADD_TASK = "quick_action_add_task";

		#endregion Constants

		#region Constructors

		/// <summary>
		/// Loads an existing checklist by ID, and getFromCache is passed through to the base.
		/// </summary>
		public ComposeChecklistViewModel(int checklistID, string title, bool getFromCache, bool isCreatedFromPlanned2D3D2D3DRegistration)
			: base(new ChecklistManager(checklistID), title, getFromCache)
		{
			this.IsCreatedFromPlanned2D3DRegistration = isCreatedFromPlanned2D3D2D3DRegistration;
		}

		/// <summary>
		/// Opens a planned checklist, always reading from the cache, and keeps the selection for
		/// OnDataReady.
		/// </summary>
		public ComposeChecklistViewModel(string plannedID, string title, BimSelection selectionForPlannedItem)
			: base(new ChecklistManager(plannedID), title, true)
		{
			SelectionForPlannedItem = selectionForPlannedItem;
		}

		/// <summary>
		/// The recovery, posted-checklist and outbox-action constructors all chain here, so each of
		/// them locks the checklist's outbox action by Guid until DisposeViewModel unlocks it.
		/// </summary>
		public ComposeChecklistViewModel(Field.Models.Checklist.Checklist checklist, BimSelectionBase selection)
			: base(new ChecklistManager(checklist), selection)
		{
			Outbox<ChecklistAction>.Instance.LockAction(checklist.Guid);
		}

		/// <summary>
		/// Rebuilds the checklist from recovered data and uses the recovered location as the
		/// selection.
		/// </summary>
		public ComposeChecklistViewModel(ChecklistDataRecovery.ChecklistRecoveryDataContainer checklistContainer)
			: this(Field.Models.Checklist.Checklist.From(checklistContainer), checklistContainer.GetLocation())
		{
			this.IsCreatedFromPlanned2D3DRegistration = checklistContainer.IsCreatedFromPlanned2D3DRegistration;
		}

		public ComposeChecklistViewModel(APP_PostChecklist checklist, ChecklistTypeIdentifier identifier, PlannedItem plannedItem, BimSelection selection = null)
			: this(Field.Models.Checklist.Checklist.From(checklist, identifier, plannedItem: plannedItem), selection)
		{
		}

		/// <summary>
		/// Reopens an action already in the outbox, with no location selection passed to the base.
		/// </summary>
		public ComposeChecklistViewModel(ChecklistAction action)
			: this(Field.Models.Checklist.Checklist.From(action), null)
		{
			IsCreatedFromPlanned2D3DRegistration = action.IsCreatedFromPlanned2D3DRegistration;
		}

		#endregion Constructors

		#region Properties

		/// <summary>
		/// Every constructor path hands the base a ChecklistManager, so these downcasts rely on the
		/// base still returning that manager's types.
		/// </summary>
		public new ChecklistManager ChecklistManager { get => (ChecklistManager)base.ChecklistManager; }

		public new Field.Models.Checklist.Checklist Checklist => (Field.Models.Checklist.Checklist)base.Checklist;

		public new ChecklistTemplate Template => (ChecklistTemplate)base.Template;

		public APP_ControlPlanItem ControlPlanItem
		{
			get => _ControlPlanItem;
			// Keeps Checklist.TypeIdentifier.ControlPlanItemID in step with the item, and a null
			// item clears it.
			private set
			{
				_ControlPlanItem = value;
				Checklist.TypeIdentifier.ControlPlanItemID = value?.ID;
			}
		}

		public APP_ControlPlan ControlPlan
		{
			get; private set;
		}

		/// <summary>
		/// False when no control plan has been resolved.
		/// </summary>
		public bool IsTestPlan => ControlPlan?.PlanType == ControlPlanTypeEnum.TestPlan;

		public string CurrentHoldPointReturnDescription
		{
			get => Checklist.HoldPointReturnDescription;
		}

		public string CurrentHoldPointReturnBy
		{
			get => Checklist.HoldPointReturnBy;
		}

		public bool IsHoldPointsChecklist => Template?.IsHoldPointsChecklist ?? false;

		/// <summary>
		/// Shown only for a new checklist that is not yet in the outbox, is not planned and has a
		/// template.
		/// </summary>
		public bool ShowToolbarTitleButton => base.IsNew && !InOutbox && !IsPlanned && Template != null;

		public PlannedItem PlannedItem => Checklist?.PlannedItem;

		public bool IsPlanned => ChecklistManager.IsPlanned;

		/// <summary>
		/// Only CountOnZone planned items must carry a location; GetSelectLocation then defaults to
		/// the item's zone, and ValidateForm blocks a null location.
		/// </summary>
		public bool IsPlannedLocationRequired => IsPlanned && PlannedItem != null && PlannedItem.Type == PlannedItemTypeEnum.CountOnZone;

		public APP_ChecklistHoldPoint CurrentHoldPoint => ChecklistManager.CurrentHoldPoint;

		public bool AllowDynamicItemTasks => FieldChecklistUtilities.AllowDynamicItemTasks;

		public override bool CanChangeLocation
		{
			// Hold-point rights can make the location read-only even when the base would allow a
			// change.
			get => base.CanChangeLocation && !IsHoldPointLocationReadOnly;
		}

		public override string PageStatusBarMessage => IsHoldPointsChecklist ? L.T("The checklist is completed.") : base.PageStatusBarMessage;

		/// <summary>
		/// A linked template or a CountOnZone planned item makes a location mandatory on top of the
		/// base rule.
		/// </summary>
		public override bool LocationRequired => base.LocationRequired || (Template?.IsLinked() ?? false) || IsPlannedLocationRequired;

		public override bool ShowStatusLabel => !IsHoldPointsChecklist;

		/// <summary>
		/// Shown for control-plan registrations, and for hold-point checklists that already exist
		/// and are still open.
		/// </summary>
		public override bool ShowInfoText => ControlPlanItem != null || (IsHoldPointsChecklist && !IsNew && !Closed);

		public override string InfoTextPrefix => $"{(IsHoldPointsChecklist ? L.T("Current hold point") : ControlPlan.TypeToString())}: ";

		public override string InfoText => IsHoldPointsChecklist ? ChecklistManager.CurrentHoldPoint?.Name : ControlPlan?.Name;

		public override ImageSource InfoIcon => IsHoldPointsChecklist ? "ArrowRightSmall.png" : CalbedexUtil.OnPlatform("InfoSmallSelected.png", "InfoSmall.png");

		public override Color IconColor => IsHoldPointsChecklist ? CalbedexColors.BlueDark : CalbedexColors.Gray;

		/// <summary>
		/// Checked live against the outbox singleton by the checklist's Guid.
		/// </summary>
		public override bool InOutbox => Outbox<ChecklistAction>.Instance.ContainsAction(Checklist?.Guid);

		public override bool ShowNoLocationLabel => !IsPlanned && base.ShowNoLocationLabel;

		public override bool IsCreatedFromPlanned2D3DRegistration { get; set; }

		/// <summary>
		/// Re-typed as BimSelection; the setter also refreshes ScreenCaptureLocation.
		/// </summary>
		public new BimSelection Location
		{
			get => (BimSelection)base.Location;
			set
			{
				base.Location = value;
				ScreenCaptureLocation = Location?.Clone();
			}
		}

		public FormattedString WorkPackageAndFlowName => WorkPackage?.GetFormattedString();

		/// <summary>
		/// Setting a role stores it on the manager and the checklist, then builds a fresh
		/// identifier holding only the type ID plus the role's work package and discipline.
		/// Assigning WorkPackage replaces the whole TypeIdentifier, so any earlier
		/// ControlPlanItemID is dropped. A null role yields a package with a null name and null
		/// IDs.
		/// </summary>
		public APP_ChecklistHoldPointRole CurrentHoldPointRole
		{
			get => ChecklistManager.CurrentHoldPointRole;
			set
			{
				ChecklistManager.CurrentHoldPointRole = value;
				Checklist.HoldPointCurrentRoleID = value?.RoleID;

				var identifier = new ChecklistTypeIdentifier()
				{
					TypeID = Checklist.TypeIdentifier.TypeID,
					WorkPackageID = value?.WorkPackageID,
					WorkFlowID = value?.DisciplineID
				};

				WorkPackage = new ChecklistWorkPackage(value?.WorkPackageName, null, identifier);
			}
		}

		public ChecklistWorkPackage WorkPackage
		{
			get => _WorkPackage;
			// Replaces Checklist.TypeIdentifier with the package's identifier, or null when the
			// package is null. It reruns SetupControlPlan only when that identifier names a
			// control plan item, then raises the change for WorkPackageAndFlowName.
			set
			{
				_WorkPackage = value;
				Checklist.TypeIdentifier = value?.Identifier;

				if (value != null)
				{
					if (value.Identifier.ControlPlanItemID != null)
					{
						SetupControlPlan();
					}
				}

				OnPropertyChanged("WorkPackageAndFlowName");
			}
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Releases the outbox lock taken at construction.
		/// </summary>
		protected override void DisposeViewModel()
		{
			base.DisposeViewModel();

			Outbox<ChecklistAction>.Instance.UnlockAction(Checklist?.Guid);
		}

		/// <summary>
		/// SetupHoldPoints may set CurrentHoldPointRole, which rewrites TypeIdentifier. The
		/// WorkPackage built next therefore reads the identifier as the hold-point setup left it,
		/// and the base runs only after all of this.
		/// </summary>
		protected override void OnDataReady()
		{
			SetupControlPlan();
			SetupHoldPoints();

			WorkPackage = ChecklistWorkPackage.From(Template, Checklist.TypeIdentifier);

			// For element-group planned items, the planned selection is merged into the current
			// location.
			if (PlannedItem?.Type == PlannedItemTypeEnum.ElementGroup)
			{
				if (SelectionForPlannedItem?.Drawing != null)
				{
					Location = Location.UpdatePlannedLocation(SelectionForPlannedItem);
				}
			}

			base.OnDataReady();
		}

		/// <summary>
		/// Returns a clone of the current location. When there is none and the location may be
		/// changed, it falls back to the planned item's zone for CountOnZone items, or else to the
		/// project settings default. Otherwise it returns null.
		/// </summary>
		public BimSelection GetSelectLocation()
		{
			BimSelection selectionForPlannedItem = Location?.Clone();
			if (selectionForPlannedItem == null && CanChangeLocation)
			{
				if (IsPlannedLocationRequired)
				{
					selectionForPlannedItem = DrawingUtilities.GetZoneSelectionForPlannedItem(PlannedItem.ZoneName);
				}
				else
				{
					selectionForPlannedItem = LocationUtilities.GetLocationFromProjectSettings();
				}
			}
			return selectionForPlannedItem;
		}

		public void SaveChanges()
		{
			// An explicit save of a hold-point checklist updates it in place instead of forwarding
			// or completing it.
			if (IsHoldPointsChecklist)
			{
				HoldPointAction = HoldPointActionEnum.Update;
			}

			Save();
		}

		/// <summary>
		/// Builds the outbox action from the checklist, tasks and planned item and commits it. It
		/// then drops the cached copy of an existing checklist, records the registration settings
		/// and clears the recovery data.
		/// </summary>
		public override void AddToOutbox()
		{
			Analytics.TrackEvent("Registration", "Send", "Checklist", Convert.ToInt32((DateTime.Now - ComposeSessionStartedTime).TotalSeconds));

			Checklist.HoldPointAction = HoldPointAction;

			// For 2D or 3D planned items, the location is always sent.
			if (PlannedItem != null && PlannedItem.Is2DOr3D())
			{
				Checklist.IgnoreLocation = false;
			}

			// The identification field falls back to the template prefix when the checklist has
			// none.
			ChecklistAction checklistAction = new ChecklistAction(Checklist, ProjectCache.Instance.ProjectID, IsHoldPointsChecklist, Tasks, PlannedItem, PlannedItem != null)
			{
				Detail = FieldChecklistUtilities.GetChecklistDetail(ChecklistManager, Checklist, Template.TypeID, CurrentHoldPoint?.Name, WorkPackage?.Name),
				IdentificationField = Checklist.IdentificationField ?? Template.Prefix,
				IsCreatedFromPlanned2D3DRegistration = IsCreatedFromPlanned2D3DRegistration
			};
			Outbox<ChecklistAction>.Instance.CommitAction(checklistAction);

			// Only checklists with a positive ID have an entry removed from the project's
			// checklist cache.
			if (Checklist.ID > 0)
			{
				ProjectCache.Instance.GetChecklistCache(ProjectID).Delete(Checklist.ID);
			}

			// The plan type is stored only when the control plan can create registrations;
			// otherwise it is null.
			ControlPlanTypeEnum? planType = ControlPlan?.CanCreateRegistrations == true ? ControlPlan.PlanType : default(ControlPlanTypeEnum?);
			ProjectCache.Instance.Settings.UpdateChecklistRegistrationSettings(Checklist.TypeIdentifier.Clone(true), planType);
			ChecklistDataRecovery.Clear();
		}

		/// <summary>
		/// Checks run in order, and the first failure shows an alert and returns false. Open
		/// non-hold-point checklists then pass at once, as do hold-point checklists being returned
		/// or updated. Closed ones reach the reopen prompt or the base validation.
		/// </summary>
		public override async Task<bool> ValidateForm()
		{
			if (IsPlannedLocationRequired && Location == null)
			{
				await Navigation.DisplayAlert(L.T("Location is required"), string.Format(L.T("The checklist can only be created in the zone {0}"), PlannedItem.ZoneName), L.T("OK"));
				return false;
			}

			if (Checklist.LocationChanged || IsNew)
			{
				if (!Field.Utilities.LocationUtilities.IsValidLocation((BimSelection)Checklist.Location, "Checklist"))
				{
					return false;
				}
			}

			// A linked template needs a Building or ZoneProperty location, and a null location
			// fails too, because its null type matches neither.
			if ((Template?.IsLinked() ?? false) && Location is var location && location?.LocationType != LocationType.Building && location?.LocationType != LocationType.ZoneProperty)
			{
				await Navigation.DisplayAlert(L.T("Location is required"), L.T("Please select a location on a drawing or in 3D."), L.T("OK"));
				return false;
			}

			if (IsHoldPointsChecklist && IsNew && Checklist.HoldPointCurrentRoleID == null)
			{
				await Navigation.DisplayAlert(L.T("Work package is required"), L.T("Please select a work package"), L.T("OK"));
				return false;
			}

			if (FieldChecklistUtilities.HasWorkPackages(Template) && IsNew && Checklist.TypeIdentifier.WorkPackageID == null)
			{
				await Navigation.DisplayAlert(L.T("Work package is required"), L.T("Please select a work package"), L.T("OK"));
				return false;
			}

			if (FieldChecklistUtilities.IsAttachedToControlPlan(Template) && IsNew && Checklist.TypeIdentifier.ControlPlanItemID == null)
			{
				await Navigation.DisplayAlert(L.T("Inspection point is required"), L.T("Please select an inspection point."), L.T("OK"));
				return false;
			}

			if (!Closed && !IsHoldPointsChecklist)
			{
				return true;
			}

			if (IsHoldPointsChecklist && (HoldPointAction == HoldPointActionEnum.Return || HoldPointAction == HoldPointActionEnum.Update))
			{
				return true;
			}

			// Choosing "Reopen and save" reopens and saves right here, but the method still
			// returns false in both branches.
			if (ShowStatusBar)
			{
				bool reopenAndSave = await Navigation.DisplayAlert(null, L.T("It is not allowed to save changes to a completed checklist. In order to save the changes, reopen and then save."), L.T("Reopen and save"), L.T("Cancel"));
				if (reopenAndSave)
				{
					Closed = false;
					Save();
				}

				return false;
			}

			return await base.ValidateForm();
		}

		/// <summary>
		/// A document-attribute field counts as missing when the manager holds no document
		/// attachments for that item key and dynamic instance, with "(attachment)" as the message.
		/// All other fields use the base check.
		/// </summary>
		protected override bool IsFieldMissingValues(ChecklistTemplateItemBase templateItem, string dynamicInstanceID, out string message)
		{
			bool isMissing;

			if (templateItem.ValueType == TemplateValueType.DocumentAttribute)
			{
				message = L.T("(attachment)");
				isMissing = MissingRequiredField(templateItem, dynamicInstanceID, i => ChecklistManager.GetDocumentAttachmentsForChecklistItem(templateItem.Key, dynamicInstanceID).Count() <= 0);
			}
			else
			{
				isMissing = base.IsFieldMissingValues(templateItem, dynamicInstanceID, out message);
			}

			return isMissing;
		}

		/// <summary>
		/// Does nothing without a control plan item ID; otherwise it looks up the plan and item in
		/// the cached control plan configuration and refreshes the header.
		/// </summary>
		private void SetupControlPlan()
		{
			int? controlItemID = Checklist.TypeIdentifier.ControlPlanItemID;

			if (controlItemID == null)
			{
				return;
			}

			ControlPlanConfigurationCache cache = ProjectCache.Instance.ControlPlanConfiguration;
			(APP_ControlPlan plan, _, _, APP_ControlPlanItem item) = cache.GetControlPlanInformationFromItem(controlItemID.Value);

			ControlPlan = plan;
			ControlPlanItem = item;

			UpdateHeaderTextInfo();
		}

		/// <summary>
		/// Runs only for hold-point checklists. The template must contain a hold point flagged
		/// IsDefault, because First throws otherwise.
		/// </summary>
		private void SetupHoldPoints()
		{
			if (!IsHoldPointsChecklist)
			{
				return;
			}

			List<APP_ChecklistHoldPointRole> holdPointRoles = ProjectCache.Instance.ChecklistConfiguration.HoldPointRoles ?? new List<APP_ChecklistHoldPointRole>();

			APP_ChecklistHoldPoint defaultHolPoint = Template.HoldPoints.First(x => x.IsDefault == true);
			// Read before CurrentHoldPointRole is assigned, so a new checklist whose role is
			// picked automatically below still starts at the default hold point.
			int? holdPointAssignedRoleID = Checklist.HoldPointCurrentRoleID;
			APP_ChecklistHoldPointRole holdPointRole = holdPointRoles.FirstOrDefault(x => x.RoleID == holdPointAssignedRoleID);

			// For a new checklist with no matching role, a supervisor role the user holds for this
			// type is picked. One on the current work package is preferred, else the only
			// candidate when exactly one exists. With two candidates on other packages, no role is
			// chosen.
			if (IsNew && holdPointRole == null)
			{
				List<APP_ChecklistHoldPointRole> superVisorRoles = holdPointRoles.Where(x => x.ChecklistTypeID == Template.TypeID && x.IsSuperVisorRole == true && x.IsUserOnRole).ToList();
				APP_ChecklistHoldPointRole roleInViewWork = superVisorRoles.FirstOrDefault(r => r.WorkPackageID == Checklist.TypeIdentifier.WorkPackageID);
				APP_ChecklistHoldPointRole roleIfOnlyOne = (superVisorRoles.Count == 1 ? superVisorRoles.First() : null);

				holdPointRole = roleInViewWork ?? roleIfOnlyOne;
			}
			CurrentHoldPointRole = holdPointRole;

			// The default hold point applies when no role was assigned; otherwise it is the
			// resolved role's hold point, or null when none matches.
			ChecklistManager.CurrentHoldPoint = holdPointAssignedRoleID == null ? defaultHolPoint :
					Template.HoldPoints.FirstOrDefault(x => x.ID == CurrentHoldPointRole?.HoldPointID);

			// ?? binds tighter than ?:, so Complete applies only when the role exists and is the
			// last hold-point role; a null role gives Forward.
			HoldPointAction = CurrentHoldPointRole?.IsLastHoldPointRole??false?HoldPointActionEnum.Complete:HoldPointActionEnum.Forward;

			IsHoldPointLocationReadOnly = !ChecklistManager.CanEditHoldPoint(defaultHolPoint.ID);

			UpdateHeaderTextInfo();
			UpdateStatusLabel();
		}

		/// <summary>
		/// A recorded return ID marks only that hold point. Without one, any editable hold point
		/// shows the message when the return description is not blank.
		/// </summary>
		public bool HasHoldPointReturnMessage(int holdPointID) =>
			Checklist.HoldPointReturnID != null ? Checklist.HoldPointReturnID == holdPointID : (ChecklistManager.CanEditHoldPoint(holdPointID) && !string.IsNullOrWhiteSpace(CurrentHoldPointReturnDescription));

		public bool UpdateHoldPointAction(List<APP_ChecklistHoldPoint> visibleHoldPoints)
		{
			APP_ChecklistHoldPoint currentHoldPoint = CurrentHoldPoint;
			// The +1 makes this the index of the next hold point; if the current one is not in the
			// list, -1 + 1 selects the first.
			var currentIndex = visibleHoldPoints.FindIndex(x => x.ID == currentHoldPoint.ID) + 1;

			HoldPointActionEnum holdPointAction;

			// With [A, B, C] and B current, the index is 2, so C becomes HoldPointID with Forward.
			// With C current, the index is 3, which clears HoldPointID and gives Complete. The
			// method returns whether the action changed.
			if (currentIndex < visibleHoldPoints.Count)
			{
				Checklist.HoldPointID = visibleHoldPoints[currentIndex].ID;
				holdPointAction = HoldPointActionEnum.Forward;
			}
			else
			{
				Checklist.HoldPointID = null;
				holdPointAction = HoldPointActionEnum.Complete;
			}

			bool holdPointActionChanged = (HoldPointAction != holdPointAction);

			HoldPointAction = holdPointAction;

			return holdPointActionChanged;
		}

		/// <summary>
		/// Collects the visible hold points before the current one, restarting at each approval
		/// hold point. For [A, B(approval), C, D] with D current, the result is [B, C]. If the
		/// current hold point is not found, the whole list is scanned.
		/// </summary>
		public List<APP_ChecklistHoldPoint> GetPreviousHoldPoints()
		{
			List<APP_ChecklistHoldPoint> visibleHoldPoints = ChecklistManager.GetVisibleHoldPoints();
			int currentIndex = visibleHoldPoints.FindIndex(x => x.ID == CurrentHoldPoint.ID);
			var previousHoldPoints = new List<APP_ChecklistHoldPoint>();

			for (int i = 0; i < visibleHoldPoints.Count; i++)
			{
				if (i == currentIndex)
				{
					break;
				}
				var holdPoint = visibleHoldPoints[i];

				if (holdPoint.IsApproval)
				{
					previousHoldPoints.Clear();
				}

				previousHoldPoints.Add(holdPoint);
			}

			return previousHoldPoints;
		}

		/// <summary>
		/// File-store attachments become read-only links with an overlay, and photos or images
		/// become PhotoFile objects. Any other file becomes a read-only document pointing at its
		/// URL.
		/// </summary>
		protected override ChecklistPhoto CreateFromExisting(ChecklistItemBase i)
		{
			var itemField = i.CastAsField();
			var documentFile = base.CreateFromExisting(i).DocumentFile;
			var extension = FileUtilities.GetExtension(documentFile.OriginalPath);
			var fileType = FileUtilities.GetFileTypeFromExtension(extension);

			if (FieldChecklistUtilities.IsFileStoreFileChecklistAttachment(itemField))
			{
				documentFile.IsEditable = false;
				documentFile.Data = FileStoreAttachment.From(itemField.AreaFileRevisionID);
				documentFile.OverlayImage = "FileStoreGray.png";
				documentFile.OriginalPath = FieldUtilities.GetURL(itemField.Value);
			}
			else if (fileType == FileType.Photo || fileType == FileType.Image)
			{
				PhotoFile photoFile;

				// Local bytes that are not marked deleted build the photo directly. Otherwise it
				// is built from URLs, and the unannotated path, when present, serves as the
				// original image.
				if (itemField.Data != null && !itemField.IsDeletedAttachment)
				{
					photoFile = CreatePhotoFile(itemField);
				}
				else
				{
					string url = string.IsNullOrWhiteSpace(itemField.ImagePathWithoutAnnotations) ? FieldUtilities.GetURL(itemField.Value) : FieldUtilities.GetURL(itemField.ImagePathWithoutAnnotations);
					string editedUrl = FieldUtilities.GetURL(itemField.Value);
					string thumbnailPath = UrlUtilities.HTTPSify(itemField.PreviewValue);

					photoFile = new PhotoFile(url, editedUrl, thumbnailPath, itemField.PhotoShapes)
					{
						Caption = !string.IsNullOrWhiteSpace(itemField.CreationDisplayDate) ? itemField.CreationDisplayDate : itemField.FileName
					};
				}

				photoFile.Guid = itemField.Guid;
				photoFile.IsDeletable = true;
				// Items in a dynamic instance stay editable only when the manager allows dynamic
				// item attachments.
				photoFile.IsEditable = string.IsNullOrWhiteSpace(itemField.DynamicInstanceID) || ChecklistManager.AllowDynamicItemAttachments;
				photoFile.Metadata = documentFile.Metadata;
				documentFile = photoFile;
			}
			else
			{
				documentFile.OriginalPath = FieldUtilities.GetURL(itemField.Value);
				documentFile.IsEditable = false;
			}

			return new ChecklistPhoto(documentFile, itemField);
		}

		/// <summary>
		/// Only file-store attachments are built here; images use their own path as the thumbnail,
		/// and other files use the preview value.
		/// </summary>
		protected override ChecklistPhoto CreateFromNew(ChecklistItemBase i)
		{
			var itemField = i.CastAsField();

			if (FieldChecklistUtilities.IsFileStoreFileChecklistAttachment(itemField))
			{
				DocumentFile documentFile = new DocumentFile()
				{
					Guid = itemField.Guid,
					Data = FileStoreAttachment.From(itemField.AreaFileRevisionID, itemField.FileUploadID),
					OverlayImage = "FileStoreGray.png",
					Caption = itemField.FileName,
					OriginalPath = FieldUtilities.GetURL(itemField.Value),
					IsEditable = false,
					IsDeletable = true
				};
				documentFile.ThumbnailPath = documentFile.IsImage ? documentFile.OriginalPath : itemField.PreviewValue;

				return new ChecklistPhoto(documentFile, itemField);
			}

			return base.CreateFromNew(i);
		}

		/// <summary>
		/// Reverses the attachment mapping: file-store files keep their revision ID and caption,
		/// while photos keep their shapes plus either URLs or bytes.
		/// </summary>
		protected override ChecklistItemBase ToChecklistItem(ChecklistPhoto checklistPhoto)
		{
			var i = base.ToChecklistItem(checklistPhoto).CastAsField();
			DocumentFile documentFile = checklistPhoto.DocumentFile;

			if (documentFile.Data is FileStoreAttachment fileStoreAttachment)
			{
				i.AreaFileRevisionID = fileStoreAttachment.AreaFileRevisionID;
				i.FileName = documentFile.Caption;
			}
			else if (documentFile is PhotoFile photoFile)
			{
				i.PhotoShapes = photoFile.PhotoShapes;

				// Remote photos are stored as URLs with authentication removed. Local photos store
				// the annotated bytes and, unless deleted, the original file read from disk.
				if (photoFile.IsRemoteFile)
				{
					i.Value = DataCache.Instance.RemoveAuthFromUrl(photoFile.EditedImagePath);
					i.ImagePathWithoutAnnotations = DataCache.Instance.RemoveAuthFromUrl(photoFile.OriginalPath);
				}
				else
				{
					i.Data = photoFile.FileBytes;
					i.DataWithoutAnnotations = checklistPhoto.IsDeletedChecklistAttachment ? null : File.ReadAllBytes(photoFile.OriginalPath);
				}
			}

			return i;
		}

		protected override PhotoFile CreatePhotoFile(ChecklistItemBase item)
		{
			ChecklistItem itemField = item.CastAsField();
			// Stored annotation-free bytes, when present, become the photo's original; missing
			// shapes become an empty collection.
			PhotoFile photoFile = (itemField.DataWithoutAnnotations != null) ? PhotoUtil.CreatePhotoFile(item.Data, FileType.Photo, itemField.DataWithoutAnnotations) : base.CreatePhotoFile(item);
			photoFile.PhotoShapes = itemField.PhotoShapes ?? new ObservableCollection<BaseShape>();

			return photoFile;
		}

		/// <summary>
		/// Quick actions apply only to plain value items outside dynamic instances that the manager
		/// lets the user edit, excluding check boxes and document attributes.
		/// </summary>
		public override bool CanShowQuickActions(ChecklistTemplateItemBase templateItem, ChecklistItemBase checklistItem) =>
			templateItem.Type == TemplateItemType.Value && string.IsNullOrEmpty(checklistItem.DynamicInstanceID) &&
				templateItem.ValueType != TemplateValueType.CheckBox && ChecklistManager.CanEditItem(templateItem) && templateItem.ValueType != TemplateValueType.DocumentAttribute;

		public override List<ActionSheetItem> GetQuickActions(ChecklistTemplateItemBase templateItem, ChecklistItemBase valueItem)
		{
			var actions = base.GetQuickActions(templateItem, valueItem);

			actions.AddRange(FieldUtilities.GetPhotoFormActions());

			// "Add task" is left out for hold-point checklists and test plans.
			if (!IsHoldPointsChecklist && !IsTestPlan)
			{
				ActionSheetItem actionSheetItem = new ActionSheetItem(L.T("Add task"), "Wrench.png", false, default(Color), QUICK_ACTION_ADD_TASK);
				actions.Add(actionSheetItem);
			}

			return actions;
		}

		/// <summary>
		/// The cast requires a ChecklistTemplateItem. A null location or property list, or no
		/// matching key, gives null, and the first match wins.
		/// </summary>
		public static string GetZonePropertyValue(BimSelection location, ChecklistTemplateItemBase templateItemBase)
		{
			var templateItem = (ChecklistTemplateItem)templateItemBase;

			return location?.ZoneProperties?.FirstOrDefault(p => p.Key == templateItem.ZonePropertyName)?.Value;
		}

		/// <summary>
		/// Works like GetZonePropertyValue, but matches room properties by RoomPropertyName.
		/// </summary>
		public static string GetRoomPropertyValue(BimSelection location, ChecklistTemplateItemBase templateItemBase)
		{
			var templateItem = (ChecklistTemplateItem)templateItemBase;

			return location?.RoomProperties?.FirstOrDefault(p => p.Key == templateItem.RoomPropertyName)?.Value;
		}

		#endregion Methods
	}
}
