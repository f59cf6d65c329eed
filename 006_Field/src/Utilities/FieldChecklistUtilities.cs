/*
 * Extension and static helpers for the field app's checklist features. They read templates,
 * control plans, zone layers and cached checklists from the ProjectCache and UserCache singletons,
 * and turn them into icons, permission checks, pages, drawing colors and upload payloads. The
 * permission checks feed the page factories, which pick a PDF compose page, a normal compose page
 * or a printed-PDF viewer from the template. Drawing helpers resolve a filter to a location link
 * type and zone layer, then narrow checklists or control plan registrations to a room or zone and
 * color drawing polygons by how many match. Outdated detection compares the local cache's Modified
 * stamp with the list cache and, for checklists managed by a hold-points task, with that task. The
 * class holds no state of its own; every shared value lives in those caches.
 */
using BimServer.Rendering;
using Common;
using Common.Caching;
using Common.Caching.Synchronization;
using Common.Controls;
using Common.Managers;
using Common.Models;
using Common.Models.Checklist;
using Common.Models.Interfaces;
using Common.Utilities;
using Common.ViewModels.Base;
using Common.Views;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.ModuleFileStore.Utilities;
using Field.Models;
using Field.Models.Checklist;
using Field.Service;
using Field.ViewModels.Popups;
using Field.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Field.Utilities
{
	public static class FieldChecklistUtilities
	{
		#region UI helpers

		/// <summary>
		/// Converts the item's packed uint StatusColor into a Xamarin.Forms Color through
		/// UIntToColor.
		/// </summary>
		public static Color GetUIColor(this ChecklistCompactItem checklist) => checklist.StatusColor.UIntToColor();

		/// <summary>
		/// Produces "completed/count" text. For example, Completed 3 and Count 8 give "3/8".
		/// Folders without a ChecklistTypeID, or with a Count of zero or less, get an empty string.
		/// </summary>
		public static string GetDetails(this APP_ChecklistFolder folder)
		{
			if (folder.ChecklistTypeID.HasValue && folder.Count > 0)
			{
				return folder.Completed.ToString() + "/" + folder.Count.ToString();
			}
			return String.Empty;
		}

		/// <summary>
		/// Folders and any unrecognised folder type share one folder icon. Checklist entries get a
		/// safety icon only when the passed template is non-null and flagged IsSafetyChecklist, so
		/// a null template is allowed and gives the plain checklist icon.
		/// </summary>
		public static string GetIcon(this APP_ChecklistFolder folder, ChecklistTemplate template)
		{
			switch (folder.Type)
			{
				case APP_ChecklistFolderTypeEnum.Folder:
					return "FolderSelected.png";

				case APP_ChecklistFolderTypeEnum.Checklist:
					if (template?.IsSafetyChecklist == true)
					{
						// OnPlatform chooses between two safety icon names depending on the
						// running platform.
						return CalbedexUtil.OnPlatform("SafetyHatSelected.png", "SafetyHat.png");
					}
					return "Checklist.png";

				default:
					return "FolderSelected.png";
			}
		}

		/// <summary>
		/// True only when ControlPlanItemIDs is non-null and has at least one entry; a null list
		/// counts as not a control plan registration.
		/// </summary>
		public static bool IsControlPlanRegistration(this ChecklistCompactItem item) => item.ControlPlanItemIDs?.Any() == true;

		#endregion UI helpers

		#region FieldUtilities

		/// <summary>
		/// Only distinct TypeIDs are checked, so each template lookup runs once per type rather
		/// than once per item; 50 items spread over 2 types cost 2 lookups. A null sequence or an
		/// empty one gives false. Any stops at the first type whose template grants write or
		/// hold-point access.
		/// </summary>
		public static bool AnyChecklistCompactItemsWithWriteAccess(this IEnumerable<ChecklistCompactItem> items)
		{
			if (items == null)
			{
				return false;
			}
			return items.Select(item => item.TypeID).Distinct()
						.Any(typeID => HasWriteAccessToExistingChecklists(ProjectCache.Instance.ChecklistConfiguration.GetTemplate(typeID)));
		}

		/// <summary>
		/// Looks up the template for every item and keeps the items whose template grants write or
		/// hold-point access. Items with an unknown TypeID are dropped, because the null template
		/// fails HasWriteAccessToExistingChecklists.
		/// </summary>
		public static List<ChecklistCompactItem> GetItemsWithWriteAccess(this IEnumerable<ChecklistCompactItem> items)
		{
			return items.Where(item => HasWriteAccessToExistingChecklists(ProjectCache.Instance.ChecklistConfiguration.GetTemplate(item.TypeID))).ToList();
		}

		/// <summary>
		/// Resolves the stored FileUrl into a full URL through FieldUtilities.GetURL.
		/// </summary>
		public static string GetFileUrl(this RemoteDescriptionFile remoteFile) => FieldUtilities.GetURL(remoteFile.FileUrl);

		#endregion FieldUtilities

		#region ChecklistExtensions

		/// <summary>
		/// Hold-points templates count as writable even without HasWriteChecklistAccess. A null
		/// template gives false, because both null-conditional comparisons with true are false.
		/// </summary>
		public static bool HasWriteAccessToExistingChecklists(this ChecklistTemplate template)
		{
			return template?.HasWriteChecklistAccess == true || template?.IsHoldPointsChecklist == true;
		}

		/// <summary>
		/// Creation needs a template, an identifier and write access; hold-points templates then
		/// pass whatever their grouping. Otherwise the identifier must fit how the template is
		/// grouped, and any one of the four cases below is enough.
		/// </summary>
		public static bool CanCreateNewChecklists(this ChecklistTemplate template, ChecklistTypeIdentifier identifier)
		{
			if (template is null || identifier is null || !template.HasWriteChecklistAccess)
			{
				return false;
			}

			if (template.IsHoldPointsChecklist)
			{
				return true;
			}

			// Control plan case: the identifier's ControlPlanItemID is one of the template's plan
			// item IDs.
			bool isControlPlan = template.PlanItemIDs.Any(id => id == identifier.ControlPlanItemID);
			// Workflow case: a work package with the identifier's ID contains a workflow with its
			// WorkFlowID. Missing IDs become 0 through GetValueOrDefault, so an identifier without
			// IDs only matches a package and workflow whose IDs are 0.
			bool isWorkFlow = template.WorkPackages.Any(wp => wp.ID == identifier.WorkPackageID.GetValueOrDefault() && wp.Workflows.Any(wf => wf.ID == identifier.WorkFlowID.GetValueOrDefault()));
			// A template attached to any inactive control plan is accepted whatever the identifier
			// holds.
			bool isInvalidPlanAttachments = template.IsAttachedToInactiveControlPlan();
			// Ungrouped case: neither side carries grouping. For example, an identifier with null
			// WorkPackageID and ControlPlanItemID qualifies only when the template's WorkPackages
			// and PlanItemIDs are both empty.
			bool isUngrouped = !identifier.WorkPackageID.HasValue && !template.WorkPackages.Any() && !identifier.ControlPlanItemID.HasValue && !template.PlanItemIDs.Any();

			return isControlPlan || isWorkFlow || isInvalidPlanAttachments || isUngrouped;
		}
		
		/// <summary>
		/// A null template gives false; otherwise the result is whether the template lists at least
		/// one work package.
		/// </summary>
		public static bool HasWorkPackages(this ChecklistTemplate template)
		{
			if (template is null)
			{
				return false;
			}
			return template.WorkPackages.Any();
		}

		/// <summary>
		/// A null template gives false; otherwise the result is whether the template lists at least
		/// one control plan item ID.
		/// </summary>
		public static bool IsAttachedToControlPlan(this ChecklistTemplate template)
		{
			if (template is null)
			{
				return false;
			}
			return template.PlanItemIDs.Any();
		}

		/// <summary>
		/// Resolves the control plan for each plan item ID and returns true at the first plan whose
		/// IsActive is false. An item ID whose plan cannot be found does not count, because the
		/// null plan makes the comparison false.
		/// </summary>
		public static bool IsAttachedToInactiveControlPlan(this ChecklistTemplate template)
		{
			if (template is null)
			{
				return false;
			}
			return template.PlanItemIDs.Any((id) =>
				{
					var ControlPlan = ProjectCache.Instance.ControlPlanConfiguration.GetControlPlanFromItemID(id);
					return ControlPlan?.IsActive == false;
				});
		}

		/// <summary>
		/// A file-store attachment is an attachment-typed item that also carries an
		/// AreaFileRevisionID; attachments without that ID return false.
		/// </summary>
		public static bool IsFileStoreFileChecklistAttachment(this ChecklistItem item)
		{
			return item.DataTypeEnum == ChecklistItemDataType.Attachment && item.AreaFileRevisionID.HasValue;
		}

		/// <summary>
		/// PDF-based templates are recognised by a non-blank ChecklistPdfTemplateUrl, so a URL of
		/// only whitespace counts as not PDF.
		/// </summary>
		public static bool IsChecklistPDFType(this ChecklistTemplate template)
		{
			return !string.IsNullOrWhiteSpace(template.ChecklistPdfTemplateUrl);
		}

		/// <summary>
		/// Check if checklist can be created from current location and template / checklist type.
		/// </summary>
		public static (bool CanCreate, string ErrorTitle, string ErrorMessage) CanCreateChecklistFromTemplate(ChecklistTemplate template, bool checkIsLocationActive = false)
		{
			// Template available
			if (template == null)
			{
				// The checks run in order and return at the first failure, so a deactivated
				// template that also lacks write access reports only the deactivation. Every
				// failure leaves ErrorTitle null and puts the reason in ErrorMessage.
				return (false, null, L.T("Template not available"));
			}

			// Is checklist type active
			if (!template.IsActive)
			{
				return (false, null, String.Format(L.T("Checklist type '{0}' is deactivated"), template.Name));
			}

			// If we need location being active for checklists - check that
			if (checkIsLocationActive && !template.IsLocationActive)
			{
				// Location activity is checked only when the caller opts in with
				// checkIsLocationActive.
				return (false, null, String.Format(L.T("Location is disabled for checklist type '{0}'"), template.Name));
			}

			// Has create new permission
			if (!template.HasWriteChecklistAccess)
			{
				return (false, null, String.Format(L.T("You do not have permission to create checklist type '{0}'"), template.Name));
			}

			return (true, null, null);
		}

		/// <summary>
		/// Check if checklist can be created from current location and template / checklist type.
		/// </summary>
		/// <returns>Check Result.</returns>
		public static (APP_PostChecklist Checklist1, bool CanCreate, string ErrorTitle, string ErrorMessage)
			CanCreateChecklist(ChecklistTemplate template, bool checkIsLocationActive = false)
		{
			// Reuses the template checks. When creation is refused, their title and message are
			// passed through unchanged with a null checklist.
			var (CanCreate, ErrorTitle, ErrorMessage) = CanCreateChecklistFromTemplate(template, checkIsLocationActive);
			if (!CanCreate)
			{
				return (null, false, ErrorTitle, ErrorMessage);
			}

			// A new payload gets two independent fresh GUIDs, one for the checklist and one for
			// the hold-point revision, plus the template ID and an empty item list.
			return (new APP_PostChecklist
			{
				Guid = Guid.NewGuid().ToString(),
				HoldPointRevisionGuid = Guid.NewGuid().ToString(),
				TemplateID = template.ID,
				Items = new List<PostChecklistItem>()
			} ,true , null, null);
		}

		/// <summary>
		/// Check if checklist can be created from current location and template / checklist type.
		/// </summary>
		/// <param name="typeID">The template / checklist type ID.</param>
		/// <returns>Check Result.</returns>
		public static (APP_PostChecklist Params, bool CanCreate, string ErrorTitle, string ErrorMessage) CanCreateChecklist( int typeID, bool checkIsLocationActive = false)
		{
			// A type ID without a template resolves to null, which the template check reports as
			// "Template not available".
			return CanCreateChecklist(ProjectCache.Instance.ChecklistConfiguration.GetTemplate(typeID), checkIsLocationActive);
		}

		/// <summary>
		/// Check if checklist can be created from current location and template / checklist type.
		/// </summary>
		/// <param name="typeID">The template / checklist type ID.</param>
		/// <returns>Check Result.</returns>
		public static (bool CanCreate, string ErrorTitle, string ErrorMessage) CanCreateChecklistFromTemplate( int typeID, bool checkIsLocationActive = false)
		{
			// Same lookup as the overload above, without building a payload.
			return CanCreateChecklistFromTemplate(ProjectCache.Instance.ChecklistConfiguration.GetTemplate(typeID), checkIsLocationActive);
		}

		#endregion ChecklistExtensions

		#region Popup cells

		/// <summary>
		/// Each flag reads the current project from UserCache on every access, so it follows a
		/// change of project. With no current project all three flags return false.
		/// </summary>
		public static bool AllowDynamicItemAttachments => UserCache.Instance.ProjectItemCache.CurrentProject?.EnableRepetitionFieldAttachmentPhotoAndDocument ?? false;
		public static bool AllowDynamicItemTasks => UserCache.Instance.ProjectItemCache.CurrentProject?.EnableRepetitionFieldAttachmentTask ?? false;
		public static bool AllowDynamicItemComment => UserCache.Instance.ProjectItemCache.CurrentProject?.EnableRepetitionFieldComment ?? false;

		/// <summary>
		/// Each access builds a new DataTemplate whose rows are ListItemCell instances.
		/// </summary>
		public static DataTemplate SelectItemPageDataTemplate => new DataTemplate(() => new Common.Controls.ListItemCell());

		#endregion Popup cells

		#region Pages

		/// <summary>
		/// The outbox is checked first, so a checklist with a pending outbox action opens the
		/// compose page for that action, with its unsent edits.
		/// </summary>
		public static Page GetChecklistPageWithOutboxCheck(int checklistTypeID, int checklistID, string title, bool isCreatedFromPlanned2D3DRegistration)
		{
			// Check if checklist exists in outbox
			if (Outbox<ChecklistAction>.Instance.TryGetActionIfAvailable(checklistID, out ChecklistAction checklistAction))
			{
				return GetComposeChecklistPage(checklistAction);
			}

			// Checklist is not in the outbox
			if (checklistAction == null)
			{
				// The checklist opens through GetChecklistPage only when TryGetActionIfAvailable
				// failed and left the action null. If it failed but still returned an action, the
				// method falls through to null, which callers must handle.
				return GetChecklistPage(checklistTypeID, checklistID, title, isCreatedFromPlanned2D3DRegistration);
			}

			// Action not available.
			return null;
		}

		/// <summary>
		/// Three outcomes follow from the template. PDF templates open the PDF compose page,
		/// read-only when the user lacks write access. Templates without write or hold-point access
		/// show a printed PDF in a viewer. Everything else opens the normal compose page. A missing
		/// template shows an alert and returns null.
		/// </summary>
		public static Page GetChecklistPage(int checklistTypeID, int checklistID, string identificationField, bool isCreatedFromPlanned2D3DRegistration)
		{
			var template = ProjectCache.Instance.ChecklistConfiguration.GetTemplate(checklistTypeID);
			if (template == null)
			{
				// DisplayAlert is not awaited, so null is returned while the alert may still be
				// showing.
				CalbedexUtil.GetCurrentPage().DisplayAlert(L.T("Error"), L.T("Checklist template is not available."), L.T("OK"));
				return null;
			}

			if (template.IsChecklistPDFType())
			{
				bool isReadOnly = !template.HasWriteChecklistAccess;
				return new ComposeChecklistPDFPage(checklistID, identificationField, isReadOnly, isCreatedFromPlanned2D3DRegistration);
			}
			else if (!template.HasWriteAccessToExistingChecklists())
			{
				// The print is deferred: the viewer receives a function, and only when that
				// function is invoked does Task.Run fetch the print service and request a print of
				// this checklist with default export settings. The function returns the Value of
				// the print result.
				Func<Task<string>> printFunction = () => Task.Run(async () =>
				{
					var printManager = await Services.WS.GetPrintService();
					var printResult = await printManager.PrintChecklistAsync(checklistID, new ChecklistExportSettings());
					return printResult.Value;
				});
				return PDFViewerPage.GetPage(printFunction, identificationField, true);
			}
			
			return new ComposeChecklistPage(checklistID, identificationField, true, isCreatedFromPlanned2D3DRegistration);
		}

		/// <summary>
		/// The page receives a Clone(true) copy of the identifier rather than the caller's
		/// instance. The PDF or normal page is chosen from the identifier's template.
		/// </summary>
		public static Page GetComposeChecklistPage(APP_PostChecklist checklist, ChecklistTypeIdentifier identifier, BimSelection selection = null)
		{
			var template = ProjectCache.Instance.ChecklistConfiguration.GetTemplate(identifier.TypeID);
			if (template.IsChecklistPDFType())
			{
				return new ComposeChecklistPDFPage(checklist, identifier.Clone(true), selection);
			}
			return new ComposeChecklistPage(checklist, identifier.Clone(true), selection);
		}

		/// <summary>
		/// Reopens a pending outbox action. When the action's IsCreatedOn6_5OrLater flag is false,
		/// its grouping IDs are first filled in from the template, before the page type is chosen.
		/// </summary>
		public static Page GetComposeChecklistPage(ChecklistAction action)
		{
			var template = ProjectCache.Instance.ChecklistConfiguration.GetTemplate(action.TypeID);
			if (!action.IsCreatedOn6_5OrLater)
			{
				FixMissingIDsBackwardsCompatibility(action, template);
			}

			if (template.IsChecklistPDFType())
			{
				return new ComposeChecklistPDFPage(action);
			}
			return new ComposeChecklistPage(action);
		}

		/// <summary>
		/// Show the compose checklist page for a checklist template.
		/// </summary>
		/// <param name="typeID">The template / checklist type id for which to create a new checklist.</param>
		/// <param name="plannedID">The planned id of checklist. Should be set for checklists created from 2D/3D registrations.</param>
		public static Page GetComposeChecklistPage(int typeID, string plannedID, string title, BimSelection selection = null)
		{
			// A missing template takes the same alert-and-null path as GetChecklistPage. The type
			// ID only selects the page kind; the page itself receives the planned ID, title and
			// selection.
			var template = ProjectCache.Instance.ChecklistConfiguration.GetTemplate(typeID);
			if (template == null)
			{
				CalbedexUtil.GetCurrentPage().DisplayAlert(L.T("Error"), L.T("Checklist template is not available."), L.T("OK"));
				return null;
			}

			if (template.IsChecklistPDFType())
			{
				return new ComposeChecklistPDFPage(plannedID, title, selection);
			}
			return new ComposeChecklistPage(plannedID, title, selection);
		}

		#endregion Pages

		#region Drawing helpers

		/// <summary>
		/// The list to count depends on the registration mode. Form mode uses the manager's
		/// checklists, inspection plan and test plan modes use its control plan registrations, and
		/// any other mode gives 0. The color then follows from how many entries fall in the zone.
		/// </summary>
		public static uint GetLinkedChecklistsColorForZone(RegistrationManager manager, string zoneName)
		{
			if (manager.Mode == RegistrationMode.Form)
			{
				var checklistsInZone = GetChecklistsInZone(manager.Checklists, zoneName);
				return GetLinkedChecklistsColor(checklistsInZone.Count, checklistsInZone.FirstOrDefault()?.StatusColor);
			}
			else if (manager.Mode == RegistrationMode.InspectionPlan || manager.Mode == RegistrationMode.TestPlan)
			{
				var checklistsInZone = GetChecklistsInZone(manager.ControlPlanRegistrations, zoneName);
				return GetLinkedChecklistsColor(checklistsInZone.Count, checklistsInZone.FirstOrDefault()?.StatusColor);
			}

			return 0;
		}

		/// <summary>
		/// Room counterpart of GetLinkedChecklistsColorForZone; entries are matched on the room's
		/// external ID.
		/// </summary>
		public static uint GetLinkedChecklistsColorForRoom(RegistrationManager manager, string roomExternalID)
		{
			if (manager.Mode == RegistrationMode.Form)
			{
				var checklistsInRoom = GetChecklistsInRoom(manager.Checklists, roomExternalID);
				return GetLinkedChecklistsColor(checklistsInRoom.Count, checklistsInRoom.FirstOrDefault()?.StatusColor);
			}
			else if (manager.Mode == RegistrationMode.InspectionPlan || manager.Mode == RegistrationMode.TestPlan)
			{
				var checklistsInRoom = GetChecklistsInRoom(manager.ControlPlanRegistrations, roomExternalID);
				return GetLinkedChecklistsColor(checklistsInRoom.Count, checklistsInRoom.FirstOrDefault()?.StatusColor);
			}

			return 0;
		}

		/// <summary>
		/// Only the first location of each checklist is considered, so a checklist whose room
		/// appears in a later location does not match. String equality is used, so a null
		/// roomExternalID matches first locations whose RoomExternalID is null. A null list gives
		/// an empty list.
		/// </summary>
		public static List<ChecklistCompactItem> GetChecklistsInRoom(List<ChecklistCompactItem> checklists, string roomExternalID)
		{
			var checklistsInRoom = checklists?.Where(c => c.Locations?.Any() == true && c.Locations.First().RoomExternalID == roomExternalID).ToList();
			return checklistsInRoom ?? new List<ChecklistCompactItem>();
		}

		/// <summary>
		/// A checklist matches when its first location's Zones contain zoneName. Checklists without
		/// locations or with null Zones are excluded, and a null list gives an empty list.
		/// </summary>
		public static List<ChecklistCompactItem> GetChecklistsInZone(List<ChecklistCompactItem> checklists, string zoneName)
		{
			var checklistsInZone = checklists?.Where(c => c.Locations?.Any() == true && c.Locations.First().Zones?.Contains(zoneName) == true).ToList();
			return checklistsInZone ?? new List<ChecklistCompactItem>();
		}

		/// <summary>
		/// Registrations have a single Location. A null Location yields a null ID, which matches
		/// only when roomExternalID is also null.
		/// </summary>
		public static List<ControlPlanRegistrationCompactItem> GetChecklistsInRoom(List<ControlPlanRegistrationCompactItem> checklists, string roomExternalID)
		{
			var checklistsInRoom = checklists?.Where(c => c.Location?.RoomExternalID == roomExternalID).ToList();
			return checklistsInRoom ?? new List<ControlPlanRegistrationCompactItem>();
		}

		/// <summary>
		/// Registrations with a null Location or null Zones are excluded; zone names are matched
		/// with Contains.
		/// </summary>
		public static List<ControlPlanRegistrationCompactItem> GetChecklistsInZone(List<ControlPlanRegistrationCompactItem> checklists, string zoneName)
		{
			var checklistsInZone = checklists?.Where(c => c.Location?.Zones?.Contains(zoneName) == true).ToList();
			return checklistsInZone ?? new List<ControlPlanRegistrationCompactItem>();
		}

		/// <summary>
		/// Resolves the filter's template to a link type, then narrows the checklists to the
		/// selected zone on the template's zone layer, or to the selected room. When there is no
		/// link type, the selection lacks the needed zone or room, or no selected zone belongs to
		/// the layer, the list is empty. The link type and template are still returned in that
		/// case.
		/// </summary>
		public static (LocationLinkTypeEnum? LinkType, List<ChecklistCompactItem> LinkedChecklists, ChecklistTemplate Template, APP_Zone SelectedZone) GetLinkedChecklists(List<ChecklistCompactItem> checklists, ChecklistFilter checklistFilter, BimSelection selection)
		{
			var (linkType, checklistTemplate, zoneLayer) = GetLocationLinkType(checklistFilter);
			if (linkType.HasValue)
			{
				switch (linkType.Value)
				{
					case LocationLinkTypeEnum.ZoneLayer:
						if (selection?.Zones != null)
						{
							// ZoneUtilities.GetZone picks, from the selected zones, the zone for
							// the template's zone layer. That layer is null when the template has
							// no ZoneLayerID.
							var zone = ZoneUtilities.GetZone(selection.Zones, zoneLayer);

							if (zone != null)
							{
								var checklistsInRoom = GetChecklistsInZone(checklists, zone.Name);
								return (linkType, checklistsInRoom, checklistTemplate, zone);
							}
						}
						break;

					case LocationLinkTypeEnum.Room:
						if (selection?.Room != null)
						{
							// The selected room's UniqueID is compared against each checklist's
							// RoomExternalID.
							var checklistsInRoom = GetChecklistsInRoom(checklists, selection.Room.UniqueID);
							return (linkType, checklistsInRoom, checklistTemplate, null);
						}
						break;
				}
			}
			return (linkType, new List<ChecklistCompactItem>(), checklistTemplate, null);
		}

		/// <summary>
		/// Control plan counterpart of the method above. The link type comes from the single
		/// control plan item in the registration filter, and the lists hold registrations instead
		/// of checklists.
		/// </summary>
		public static (LocationLinkTypeEnum? LinkType, List<ControlPlanRegistrationCompactItem> LinkedChecklists, ChecklistTemplate Template, APP_Zone SelectedZone) GetLinkedChecklists(List<ControlPlanRegistrationCompactItem> registrations, ControlPlanRegistrationFilter controlPlanRegistrationFilter, BimSelection selection)
		{
			var (linkType, checklistTemplate, zoneLayer) = GetLocationLinkType(controlPlanRegistrationFilter);
			if (linkType.HasValue)
			{
				switch (linkType.Value)
				{
					case LocationLinkTypeEnum.ZoneLayer:
						if (selection?.Zones != null)
						{
							var zone = ZoneUtilities.GetZone(selection.Zones, zoneLayer);
							if (zone != null)
							{
								var checklistsInRoom = GetChecklistsInZone(registrations, zone.Name);
								return (linkType, checklistsInRoom, checklistTemplate, zone);
							}
						}
						break;

					case LocationLinkTypeEnum.Room:
						if (selection?.Room != null)
						{
							var checklistsInRoom = GetChecklistsInRoom(registrations, selection.Room.UniqueID);
							return (linkType, checklistsInRoom, checklistTemplate, null);
						}
						break;
				}
			}
			return (linkType, new List<ControlPlanRegistrationCompactItem>(), checklistTemplate, null);
		}

		/// <summary>
		/// Reads the link type from whichever filter the mode uses, then restyles the polygons.
		/// Rooms are always visible and count-colored when rooms are the link; otherwise they are
		/// visible only when selected, in a fixed shared color. Zones on the linked layer are
		/// always visible and count-colored, and zones on other layers are hidden. When zones are
		/// not the link, zones keep their own color and are visible when selected, or are hidden in
		/// sold-unit projects.
		/// </summary>
		public static void UpdateDrawingPolygonColors(RegistrationManager registrationManager, List<RoomDrawingPolygon> rooms, List<ZoneDrawingPolygon> zones)
		{
			// The link type stays null for modes other than Form, InspectionPlan and TestPlan,
			// which sends both rooms and zones down the unlinked branches.
			LocationLinkTypeEnum? linkType = null;
			APP_ZoneLayer zoneLayer = null;
			switch (registrationManager.Mode)
			{
				case RegistrationMode.Form:
					(linkType, _, zoneLayer) = GetLocationLinkType(registrationManager.ChecklistFilter);
					break;
				case RegistrationMode.InspectionPlan:
				case RegistrationMode.TestPlan:
					(linkType, _, zoneLayer) = GetLocationLinkType(registrationManager.ControlPlanRegistrationFilter);
					break;
				default:
					break;
			}

			if (linkType == LocationLinkTypeEnum.Room)
			{
				rooms?.ForEach(room =>
				{
					room.Visible = DrawingPolygon.Visibility.AlwaysVisible;
					room.Color = GetLinkedChecklistsColorForRoom(registrationManager, room.ExternalID);
				});
			}
			else
			{
				rooms?.ForEach(room =>
				{
					room.Visible = DrawingPolygon.Visibility.VisibleWhenSelected;
					room.Color = CalbedexColors.CalbedexGreen.ColorToUInt();
				});
			}

			if (linkType == LocationLinkTypeEnum.ZoneLayer)
			{
				zones?.ForEach(zone =>
				{
					// Only zones whose LayerID equals the template's zone layer ID are drawn, so
					// zones on other layers are hidden.
					if (zoneLayer?.ID == zone.LayerID)
					{
						zone.Visible = DrawingPolygon.Visibility.AlwaysVisible;
						zone.Color = GetLinkedChecklistsColorForZone(registrationManager, zone.ZoneName);
					}
					else
					{
						zone.Visible = DrawingPolygon.Visibility.Hidden;
					}
				});
			}
			else
			{
				// Read once before the loop. CurrentProject is dereferenced directly here, so a
				// current project must be set whenever zones are restyled without a zone link.
				var isApartmentProject = UserCache.Instance.ProjectItemCache.CurrentProject.IsSoldUnitProject;
				zones?.ForEach(zone =>
				{
					if (!isApartmentProject)
					{
						zone.Visible = DrawingPolygon.Visibility.VisibleWhenSelected;
						zone.Color = zone.Zone.Color;
					}
					else
					{
						zone.Visible = DrawingPolygon.Visibility.Hidden;
					}
				});
			}
		}

		/// <summary>
		/// The color follows from the count. Zero gives a fixed constant, exactly one gives that
		/// checklist's status color (which must then be non-null), more than one gives the Red
		/// constant, and a negative count gives 0. Counts 0, 1 and 3 give the constant, the first
		/// status color and Red.
		/// </summary>
		public static uint GetLinkedChecklistsColor(int checklistCount, uint? firstChecklistStatusColor)
		{
			switch (checklistCount)
			{
				case 0:
					return 0xAAAAAA;
				case 1:
					return firstChecklistStatusColor.Value;
				default:
					if (checklistCount > 1)
					{
						return CalbedexColors.Red.ColorToUInt();
					}
					return 0;
			}
		}

		/// <summary>
		/// Get location link type and paramters for a checklist type / template.
		/// </summary>
		/// <param name="typeID">The template / checklist type ID.</param>
		/// <returns> (Link type, Template, ZoneLayer) </returns>
		public static (LocationLinkTypeEnum? LinkType, ChecklistTemplate Template, APP_ZoneLayer ZoneLayer) GetLocationLinkType(int typeID)
		{
			// An unknown type ID leaves the template null, so the whole tuple comes back as nulls.
			var template = ProjectCache.Instance.ChecklistConfiguration.GetTemplate(typeID);

			// Get zone layer
			if (template?.LocationLinkType == LocationLinkTypeEnum.ZoneLayer && template.ZoneLayerID.HasValue)
			{
				var zoneLayer = ProjectCache.Instance.ProjectConfiguration.GetZoneLayer(template.ZoneLayerID.Value);
				return (template.LocationLinkType, template, zoneLayer);
			}

			return (template?.LocationLinkType, template, null);
		}

		/// <summary>
		/// Get location link type and paramters for a checklist filter.
		/// </summary>
		/// <param name="filter">The checklist filter.</param>
		/// <returns> (Link type, Template, ZoneLayer) </returns>
		public static (LocationLinkTypeEnum? LinkType, ChecklistTemplate Template, APP_ZoneLayer ZoneLayer) GetLocationLinkType(this ChecklistFilter filter)
		{
			// A null filter, or a filter without a type identifier or TypeID, gives (null, null,
			// null).
			var typeID = filter?.TypeIdentifier?.TypeID;
			if (typeID != null)
			{
				return GetLocationLinkType(typeID.Value);
			}
			return (null, null, null);
		}

		/// <summary>
		/// Get location link type and paramters for a control plan registration filter.
		/// </summary>
		/// <param name="filter">The checklist filter.</param>
		/// <returns> (Link type, Template, ZoneLayer) </returns>
		public static (LocationLinkTypeEnum? LinkType, ChecklistTemplate Template, APP_ZoneLayer ZoneLayer) GetLocationLinkType(this ControlPlanRegistrationFilter filter)
		{
			// A link type can be found only when exactly one control plan item is filtered.
			// ItemIDs {12} resolves item 12, while {12, 15}, an empty list or a null list falls
			// back to 0 and returns all nulls. An item ID of 0 is treated as no item.
			int itemID = filter?.ItemIDs?.Count == 1 ? filter.ItemIDs.First() : 0;
			if (itemID != 0)
			{
				var item = ProjectCache.Instance.ControlPlanConfiguration.GetControlPlanItemFromItemID(itemID);
				if (item?.AttachedChecklistTypeIdentifier != null)
				{
					return GetLocationLinkType(item.AttachedChecklistTypeIdentifier.TypeID);
				}
			}
			return (null, null, null);
		}

		#endregion Drawing helpers

		#region Checklist helpers

		/// <summary>
		/// Builds a one-line summary for list rows. The values of the header items are rendered by
		/// the shared ChecklistUtilities; PDF templates use the fields flagged ShowPdfFieldInList
		/// instead. The parts are joined with " ∙ ". An unknown type ID gives an empty string.
		/// </summary>
		public static string GetChecklistDetail(
					ChecklistManagerBase checklistManager,
					Models.Checklist.Checklist checklist,
					int typeID,
					string currentHoldPointName = null,
					string workPackageName = null)
		{
			var template = ProjectCache.Instance.ChecklistConfiguration.GetTemplate(typeID);
			if (template == null)
			{
				return "";
			}

			var headerItems = template.IsChecklistPDFType()
					? template.Items.Where(x => x.CastAsField().ShowPdfFieldInList)
					: template.GetHeaderItems();

			var checklistDetails = Common.Utilities.ChecklistUtilities.GetChecklistDetail(checklistManager, headerItems, checklist);

			if (template.IsHoldPointsChecklist)
			{
				// Inserting at index 0 puts the hold point first and the work package second,
				// ahead of all header values.
				checklistDetails.InsertRange(0, new[]
				{
					Common.Utilities.ChecklistUtilities.GetDetailItem(L.T("Hold point"), currentHoldPointName),
					Common.Utilities.ChecklistUtilities.GetDetailItem(L.T("Work package"), workPackageName)
				});
			}
			return CalbedexUtil.Join(" ∙ ", checklistDetails);
		}

		/// <summary>
		/// Lists every configured work description as a selectable item. Only the entry whose ID,
		/// as a string, equals the item's Value is checked, so a null item checks nothing. A null
		/// configuration returns null rather than an empty list.
		/// </summary>
		public static List<ListItem> GetWorkDescriptionItems(this ChecklistItemBase checklistItem)
		{
			var workDescriptions = ProjectCache.Instance.ChecklistConfiguration.WorkDescriptions;
			if(workDescriptions == null)
			{
				return null;
			}

			return workDescriptions.Select(x =>
									new ListItem
									{
										Name = CalbedexUtil.Join(" ", x.NumberField, x.Name),
										ID = x.ID,
										Checked = x.ID.ToString() == checklistItem?.Value
									}).ToList();
		}

		/// <summary>
		/// Deletes the locally cached checklist only when IsOutdated confirms it, with
		/// nonExistingIsOutdated left false.
		/// </summary>
		public static void DeleteIfOutdated(int projectID, int checklistID)
		{
			if (IsOutdated(projectID, checklistID))
			{
				ProjectCache.Instance.GetChecklistCache(projectID).Delete(checklistID);
			}
		}

		/// <summary>
		/// Compares the local cache's Modified stamp with the checklist list cache's stamp through
		/// RegistrationUtilities.IsOutdated. nonExistingIsOutdated is passed through for the case
		/// where either entry is missing.
		/// </summary>
		public static bool IsOutdated(int projectID, int checklistID, bool nonExistingIsOutdated = false)
		{
			var localEntry = ProjectCache.Instance.GetChecklistCache(projectID).GetEntry(checklistID);
			var localModified = localEntry?.Modified;

			var remoteChecklist = ProjectCache.Instance.GetChecklistListCache(projectID).Get(checklistID);
			var remoteModified = remoteChecklist?.Modified;

			bool isOutdated = RegistrationUtilities.IsOutdated(localModified, remoteModified, nonExistingIsOutdated);

			// When the stamps look current and the local entry is managed by a task, a task
			// flagged as a managed hold-points checklist is compared as well, so a newer task
			// ModifiedDate also marks the checklist outdated.
			if (!isOutdated && localEntry?.ManagedByCommentID != null)
			{
				var managedTask = ProjectCache.Instance.GetTaskListCache(projectID).GetItem(localEntry.ManagedByCommentID.Value);
				if (managedTask?.IsManagedHoldPointsChecklist == true)
				{
					var taskModifiedDate = managedTask.ModifiedDate;
					isOutdated = RegistrationUtilities.IsOutdated(localModified, taskModifiedDate, nonExistingIsOutdated);
				}
			}
			return isOutdated;
		}

		/// <summary>
		/// A checklist is incomplete when at least one of the photos it references through
		/// OfflineUtilities is not present in DataCache.
		/// </summary>
		private static bool IsIncomplete(int projectID, int checklistID)
		{
			var checklist = ProjectCache.Instance.GetChecklistCache(projectID).GetChecklist(checklistID);
			return OfflineUtilities.GetPhotos(checklist).Any(attachment => !DataCache.Instance.Contains(attachment));
		}

		/// <summary>
		/// Planned checklists are skipped. The others qualify when they are outdated, with missing
		/// local entries counting as outdated through the true flag, or when they are incomplete. A
		/// null sequence gives an empty list.
		/// </summary>
		public static List<int> GetOutdatedOrIncomplete(int projectID, IEnumerable<ChecklistCompactItem> checklists)
		{
			return checklists?.Where(c => c.Status != ChecklistStatusEnum.Planned && (IsOutdated(projectID, c.ID, true) || IsIncomplete(projectID, c.ID))).Select(c => c.ID).ToList() ?? new List<int>();
		}

		/// <summary>
		/// Splits offline items into two lists. A planned item is missing when no cached checklist
		/// exists for its PlannedID, and it never lands in the outdated list. A non-planned item is
		/// outdated when it is outdated or incomplete. Null input gives two empty lists.
		/// </summary>
		public static (List<ChecklistOfflineItem> MissingRegistrations, List<ChecklistOfflineItem> OutdatedRegistrations)
			GetOutdatedOrMissing(int projectID, IEnumerable<ChecklistOfflineItem> registrations)
		{
			var missingRegistrations = new List<ChecklistOfflineItem>();
			var outdatedRegistrations = new List<ChecklistOfflineItem>();

			foreach (var registration in registrations ?? new List<ChecklistOfflineItem>())
			{
				if (registration.IsPlanned)
				{
					var checklistEntry = ProjectCache.Instance.GetChecklistCache(projectID).GetChecklist(registration.PlannedID);
					if (checklistEntry == null)
					{
						missingRegistrations.Add(registration);
					}
				}
				else if (IsOutdated(projectID, registration.ID, true) || IsIncomplete(projectID, registration.ID))
				{
					outdatedRegistrations.Add(registration);
				}
			}
			return (missingRegistrations, outdatedRegistrations);
		}

		/// <summary>
		/// The title is set even when the template exists, so callers must test IsAvailable rather
		/// than the title. The message is "Please try again." only while the checklist
		/// configuration cache reports Updating, and null otherwise.
		/// </summary>
		public static (ChecklistTemplate Template, bool IsAvailable, string ErrorTitle, string ErrorMessage) IsChecklistTemplateAvailable(int typeID)
		{
			var template = ProjectCache.Instance.ChecklistConfiguration.GetTemplate(typeID);

			string errorTitle = L.T("Template is not available");
			string errorMessage = ((ICache)ProjectCache.Instance.ChecklistConfiguration).Updating ? L.T("Please try again.") : null;
			return (template, template != null, errorTitle, errorMessage);
		}

		/// <summary>
		/// Steps in order: the template must exist. If the identifier's control plan item is not
		/// among the template's plan items, the template is reloaded remotely, and a failed reload
		/// ends the attempt. Room- or zone-linked templates are then refused with guidance.
		/// Otherwise CanCreateChecklist runs and a compose page is built. The page is null on any
		/// failure, and on success the title and message are null.
		/// </summary>
		public static async Task<(Page ChecklistPage, string ErrorTitle, string ErrorMessage)> GetAttachedChecklistPage(ChecklistTypeIdentifier attachedChecklistIdentifier)
		{
			(ChecklistTemplate template, bool isAvailable, string errorTitle, string errorMessage) = IsChecklistTemplateAvailable(attachedChecklistIdentifier.TypeID);

			Page page = null;

			if (isAvailable)
			{
				// A null ControlPlanItemID is looked up as 0.
				if (!template.PlanItemIDs.Contains(attachedChecklistIdentifier.ControlPlanItemID ?? 0))
				{
					// LoadRemoteTemplatesAsync receives just this template's ID; a false result
					// turns into a retry message and marks the template unavailable.
					if(!await ProjectCache.Instance.ChecklistConfiguration.LoadRemoteTemplatesAsync(template.ID.LYield()))
					{
						errorTitle = L.T("Template is not available");
						errorMessage = L.T("Please try again.");
						isAvailable = false;
					}
				}
			}

			if (isAvailable)
			{
				if (IsAttachedToLinkedChecklist(template, true, out var title, out var message))
				{
					errorTitle = title;
					errorMessage = message;
				}
				else
				{
					(APP_PostChecklist checklist, bool canCreate, string title1, string message2) = FieldChecklistUtilities.CanCreateChecklist(template);
					errorTitle = title1;
					errorMessage = message2;
					if (canCreate)
					{
						page = GetComposeChecklistPage(checklist, attachedChecklistIdentifier);
					}
				}
			}
			return (page, errorTitle, errorMessage);
		}

		/// <summary>
		/// For a template that reports IsLinked, the title names its zone or room association and
		/// the message tells the user to pick the item as a drawing filter; control plan callers
		/// get inspection-point wording. Any link type other than ZoneLayer gets room wording. A
		/// null or unlinked template returns false with empty strings.
		/// </summary>
		public static bool IsAttachedToLinkedChecklist(this ChecklistTemplate template, bool isControlPlan, out string title, out string message)
		{
			title = "";
			message = "";
			if (template != null && template.IsLinked())
			{
				var isZoneLinked = template.LocationLinkType == LocationLinkTypeEnum.ZoneLayer;

				title = isZoneLinked ? string.Format(L.T("'{0}' is associated with zones"), template.Name) : string.Format(L.T("'{0}' is associated with rooms"), template.Name);

				if (isControlPlan)
				{
					message = isZoneLinked ? L.T("Choose the inspections point as a filter on a drawing to see which zones allow for new inspection points.") : L.T("Choose the inspections point as a filter on a drawing to see which rooms allow for new inspection points.");
				}
				else
				{
					message = isZoneLinked ? L.T("Choose the checklist as a filter on a drawing to see which zones allow for new checklists.") : L.T("Choose the checklist as a filter on a drawing to see which rooms allow for new checklists.");
				}

				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns two options, Started then Completed, keyed by the enum names. Counts are
		/// appended in parentheses only when non-zero: startedCount 4 appends " (4)", and
		/// completedCount 0 appends nothing.
		/// </summary>
		public static List<SegmentedControlOption> GetStatusSegmentedControlOptions(int startedCount, int completedCount)
		{
			var startedChecklists = startedCount == 0 ? "" : " (" + startedCount.ToString() + ")";
			var completedChecklists = completedCount == 0 ? "" : " (" + completedCount.ToString() + ")";

			return new List<SegmentedControlOption>
			{
				 new SegmentedControlOption(ChecklistStatusEnum.Started.ToString()) { Text = ToString(ChecklistStatusEnum.Started) +startedChecklists },
				 new SegmentedControlOption(ChecklistStatusEnum.Completed.ToString()) { Text = ToString(ChecklistStatusEnum.Completed) + completedChecklists }
			};
		}

		/// <summary>
		/// Gives the plural display label for the three known statuses; any other value gives null.
		/// </summary>
		public static string ToString(ChecklistStatusEnum status)
		{
			switch (status)
			{
				case ChecklistStatusEnum.Completed: return L.T("Completed (pl)", "Completed");
				case ChecklistStatusEnum.Started: return L.T("Started (pl)", "Started");
				case ChecklistStatusEnum.Planned: return L.T("Planned (pl)", "Planned");
				default: return null;
			}
		}

		/// <summary>
		/// Reverses the enum's ToString for the three statuses. The comparison is exact and
		/// case-sensitive, so "completed" throws ArgumentOutOfRangeException.
		/// </summary>
		public static ChecklistStatusEnum ToChecklistStatus(this string type)
		{
			if (type == ChecklistStatusEnum.Completed.ToString()) return ChecklistStatusEnum.Completed;
			if (type == ChecklistStatusEnum.Started.ToString()) return ChecklistStatusEnum.Started;
			if (type == ChecklistStatusEnum.Planned.ToString()) return ChecklistStatusEnum.Planned;
			throw new ArgumentOutOfRangeException("Failed to convert checklist status " + type + " to ChecklistStatusEnum.");
		}

		#endregion Checklist helpers

		#region Annotations

		/// <summary>
		/// Converts editor shapes into annotation records in their original order, narrowing double
		/// coordinates to float. A null collection gives an empty list. Any other shape subtype
		/// throws InvalidEnumArgumentException, and the whole conversion fails.
		/// </summary>
		public static List<PhotoAnnotation> GetAnnotations(System.Collections.ObjectModel.ObservableCollection<Common.Models.BaseShape> photoShapes)
		{
			var annotations = new List<PhotoAnnotation>();
			if (photoShapes == null)
			{
				return annotations;
			}

			foreach (var shape in photoShapes)
			{
				var photoAnnotation = new PhotoAnnotation();
				switch (shape)
				{
					case Common.Models.ArrowShape arrowShape:
						photoAnnotation.AnnotationType = PhotoAnnotationTypeEnum.Arrow;
						photoAnnotation.Arrow = new ArrowAnnotation
						{
							Start = new AnnotationPoint { X = (float)arrowShape.P1.X, Y = (float)arrowShape.P1.Y },
							End = new AnnotationPoint { X = (float)arrowShape.P2.X, Y = (float)arrowShape.P2.Y }
						};
						break;

					case Common.Models.BoxShape boxShape:
						photoAnnotation.AnnotationType = PhotoAnnotationTypeEnum.Box;
						photoAnnotation.Box = new BoxAnnotation
						{
							TopLeft = new AnnotationPoint { X = (float)boxShape.P1.X, Y = (float)boxShape.P1.Y },
							BottomRight = new AnnotationPoint { X = (float)boxShape.P2.X, Y = (float)boxShape.P2.Y }
						};
						break;

					case Common.Models.TextShape textShape:
						photoAnnotation.AnnotationType = PhotoAnnotationTypeEnum.Text;
						photoAnnotation.Text = new TextAnnotation
						{
							Text = textShape.Text,
							Center = new AnnotationPoint { X = (float)textShape.Center.X, Y = (float)textShape.Center.Y }
						};
						break;

					case Common.Models.FreeFormShape freeFormShape:
						photoAnnotation.AnnotationType = PhotoAnnotationTypeEnum.FreeForm;
						photoAnnotation.FreeForm = new FreeFormAnnotation
						{
							Points = freeFormShape.Points.Select(p => new AnnotationPoint
							{
								X = (float)p.X,
								Y = (float)p.Y
							}).ToList()
						};
						break;

					default:
						throw new InvalidEnumArgumentException("BaseShape case not handled");
				}

				annotations.Add(photoAnnotation);
			}
			return annotations;
		}

		/// <summary>
		/// Reverses GetAnnotations, widening float coordinates back to double. Each annotation must
		/// carry the payload that matches its AnnotationType, such as Arrow for an arrow. A null
		/// list gives an empty list, and an unknown type throws InvalidEnumArgumentException.
		/// </summary>
		public static List<Common.Models.BaseShape> GetPhotoShapes(List<PhotoAnnotation> photoAnnotations)
		{
			var photoShapes = new List<Common.Models.BaseShape>();

			if (photoAnnotations == null)
			{
				return photoShapes;
			}

			foreach (var a in photoAnnotations)
			{
				Common.Models.BaseShape shape;
				switch (a.AnnotationType)
				{
					case PhotoAnnotationTypeEnum.Arrow:
						shape = new Common.Models.ArrowShape
						{
							P1 = new Point { X = a.Arrow.Start.X, Y = a.Arrow.Start.Y },
							P2 = new Point { X = a.Arrow.End.X, Y = a.Arrow.End.Y }
						};
						break;

					case PhotoAnnotationTypeEnum.Box:
						shape = new Common.Models.BoxShape
						{
							P1 = new Point { X = a.Box.TopLeft.X, Y = a.Box.TopLeft.Y },
							P2 = new Point { X = a.Box.BottomRight.X, Y = a.Box.BottomRight.Y }
						};
						break;

					case PhotoAnnotationTypeEnum.Text:
						shape = new Common.Models.TextShape
						{
							Text = a.Text.Text,
							Center = new Point { X = a.Text.Center.X, Y = a.Text.Center.Y }
						};
						break;

					case PhotoAnnotationTypeEnum.FreeForm:
						shape = new Common.Models.FreeFormShape
						{
							Points = a.FreeForm.Points.Select(p => new Point
							{
								X = p.X,
								Y = p.Y
							}).ToList()
						};
						break;

					default:
						throw new InvalidEnumArgumentException("PhotoAnnotationTypeEnum case not handled");
				}
				photoShapes.Add(shape);
			}
			return photoShapes;
		}

		#endregion Annotations

		#region Post checklist


		/// <summary>
		/// Describes an existing photo or attachment for upload without its file content. The value
		/// is the original path with authentication stripped. Images that are not file-store
		/// attachments get an empty filename, and everything else uses the caption. A missing Guid
		/// is replaced with a new one, and metadata keys gain an "exif." prefix, so "Model" becomes
		/// "exif.Model".
		/// </summary>
		public static PostChecklistItem ToPostWithoutData(this ChecklistPhoto checklistPhoto)
		{
			var documentFile = checklistPhoto.DocumentFile;
			var fileStoreAttachment = documentFile.Data as FileStoreAttachment;

			var itemToPost = new PostChecklistItem
			{
				ID = checklistPhoto.ID,
				Key = checklistPhoto.Key,
				Value = DataCache.Instance.RemoveAuthFromUrl(documentFile.OriginalPath),
				Filename = (documentFile.IsImage && fileStoreAttachment == null) ? string.Empty : documentFile.Caption,
				Filetype = documentFile.FileExtension,
				Guid = String.IsNullOrEmpty(documentFile.Guid) ? System.Guid.NewGuid().ToString() : documentFile.Guid,
				Metadata = documentFile.Metadata?.Select(x => new KeyValueShared { Key = "exif." + x.Key, Value = x.Value }).ToList(),
				DataTypeEnum = ChecklistItemDataTypeEnum.Attachment,
				DynamicInstanceID = checklistPhoto.DynamicInstanceID,
				AreaFileRevisionID = fileStoreAttachment?.AreaFileRevisionID,
				FileUploadID = fileStoreAttachment?.UploadID,
				IsDeletedAttachment = checklistPhoto.IsDeletedChecklistAttachment
			};

			// Photos also carry their annotations. For remote photos the value points at the
			// edited image path instead of the original path.
			if (documentFile is PhotoFile photoFile)
			{
				itemToPost.PhotoAnnotations = GetAnnotations(photoFile.PhotoShapes);
				if (photoFile.IsRemoteFile)
				{
					itemToPost.Value = DataCache.Instance.RemoveAuthFromUrl(photoFile.EditedImagePath);
				}
			}
			return itemToPost;
		}

		/// <summary>
		/// Creates a new unsaved checklist with ID 0, a new Guid, and cleared location, closed
		/// state and hold-point fields, then copies eligible field values from the source. An item
		/// is kept only when its key exists in the template, and for hold-points templates only
		/// when it belongs to the default hold point. Photo, attachment and case-link fields are
		/// skipped.
		/// </summary>
		public static Models.Checklist.Checklist DuplicateChecklistData(ChecklistTemplate template, ChecklistBase checklist, ChecklistTypeIdentifier typeIdentifier)
		{
			var itemsToDuplicate = new Models.Checklist.Checklist
			{
				ID = 0,
				IdentificationField = null,
				Guid = System.Guid.NewGuid().ToString(),
				ManagedByCommentID = null,
				TypeID = template.TypeID,
				TemplateID = template.ID,
				CommitLogID = 0,
				IgnoreClosed = false,
				Closed = false,
				IgnoreLocation = false,
				DeleteLocation = false,
				Location = null,
				HoldPointCurrentRoleID = null,
				HoldPointAction = HoldPointActionEnum.Forward,
				HoldPointReturnDescription = null,
				HoldPointReturnBy = null,
				HoldPointRevisionGuid = null,
				Items = new List<ChecklistItemBase>(),
				Tasks = new List<ChecklistTask>(),
				TypeIdentifier = DuplicateChecklistTypeIdentifier(template, typeIdentifier)
			};

			// A hold-points template must have a hold point flagged IsDefault; otherwise First
			// throws.
			var defaultHoldingPoint = template.IsHoldPointsChecklist ? template.HoldPoints.First(x => x.IsDefault) : null;

			// Template items are flattened recursively and keyed by Key, so duplicate keys make
			// ToDictionary throw. Source items whose key is not in the template are dropped.
			var templateItems = template.GetItemsRecursively().Select(x => x.CastAsField()).ToDictionary(x => x.Key);
			foreach (var item in checklist.Items.Select(x => x.CastAsField()))
			{
				if (templateItems.TryGetValue(item.Key, out var templateItem))
				{
					if (defaultHoldingPoint != null && templateItem.HoldPointID != defaultHoldingPoint.ID)
					{
						continue;
					}

					bool isCaseIDLinkNoField = templateItem.ValueType == TemplateValueType.CaseIDLinkNo || templateItem.ValueType == TemplateValueType.CaseIDLinkDate || templateItem.ValueType == TemplateValueType.Photo;
					bool isCommentPhotoFile = item.DataTypeEnum == ChecklistItemDataType.Photo || item.DataTypeEnum == ChecklistItemDataType.Attachment;

					if (isCommentPhotoFile || isCaseIDLinkNoField)
					{
						continue;
					}

					// Each kept item gets a new Guid before it is added to the duplicate.
					item.Guid = System.Guid.NewGuid().ToString();
					itemsToDuplicate.Items.Add(item);
				}
			}

			return itemsToDuplicate;
		}

		/// <summary>
		/// Control plan identifiers are kept as cloned. Otherwise the workflow, or the work package
		/// when there is no WorkFlowID, must still exist in the template, or both IDs are cleared.
		/// A WorkFlowID found in no package clears both WorkPackageID and WorkFlowID.
		/// </summary>
		private static ChecklistTypeIdentifier DuplicateChecklistTypeIdentifier(ChecklistTemplate template, ChecklistTypeIdentifier typeIdentifier)
		{
			var identifier = typeIdentifier.Clone(true);
			bool found = false;

			if (typeIdentifier.ControlPlanItemID != null)
			{
				return identifier;
			}

			if (typeIdentifier.WorkFlowID != null)
			{
				found = template.WorkPackages.Any(wp => wp.Workflows.Any(wf => wf.ID == typeIdentifier.WorkFlowID));
			}
			else if (typeIdentifier.WorkPackageID != null)
			{
				found = template.WorkPackages.Any(wp => wp.ID == typeIdentifier.WorkPackageID);
			}

			if (!found)
			{
				identifier.WorkPackageID = null;
				identifier.WorkFlowID = null;
			}

			return identifier;
		}

		/// <summary>
		/// Fills the action's grouping IDs from the template, resetting WorkPackageID first. A
		/// template with exactly one plan item sets ControlPlanItemID and stops. Otherwise, exactly
		/// one work package with exactly one workflow sets the package ID and the workflow ID, the
		/// latter passed through ZeroToNull. Any other template leaves WorkPackageID null and
		/// WorkFlowID untouched.
		/// </summary>
		private static void FixMissingIDsBackwardsCompatibility(ChecklistAction action, ChecklistTemplate template)
		{
			action.WorkPackageID = null;
			if (template.PlanItemIDs.Count == 1)
			{
				action.ControlPlanItemID = template.PlanItemIDs.Single();
				return;
			}
			if (template.WorkPackages.Count == 1 && template.WorkPackages.Single().Workflows.Count == 1)
			{
				action.WorkPackageID = template.WorkPackages.Single().ID;
				action.WorkFlowID = template.WorkPackages.Single().Workflows.Single().ID.ZeroToNull();
			}
		}

		#endregion Post checklist
	}
}
