/*
 * Turns the items that can sit on a drawing (tasks, drafts, checklists, control plan
 * registrations, captures, zones, GIS data, rooms, drawing links and their unsent outbox actions)
 * into DrawingCalloutItem subclasses. Each subclass copies the source's ID, text, detail, icon and
 * tint into the shared base fields. Constructors that take outbox actions use the unsent icon and
 * may append a localized "new" suffix. The result classes group signs with the items they came
 * from. DRofusUtilities reads the current project's D-Rofus settings from UserCache to pick a room
 * or article number out of BIM data and format it into a report URL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;

using Common.Caching;
using Common.Controls;
using Common.Models;
using Common.ViewModels;
using Common.Service;
using Common.Service.Requests;
using Common.Utilities;

using Field.Caching;
using Field.Models;
using Field.Service;
using Field.ViewModels;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace Field.Utilities {

    /// <summary>
    /// Callout for a server task; keeps the source item in Task so handlers can reach the full
    /// compact task.
    /// </summary>
    public class TaskDrawingCalloutItem : DrawingCalloutItem {
        public TaskCompactItem Task;

        public TaskDrawingCalloutItem(TaskCompactItem task, Func<DrawingCalloutItem, ICommand> moreCommand) {
            // With a sold unit set, the title becomes the main text and the description history
            // the detail; otherwise the identification field leads and the title moves to the
            // detail.
            bool isSoldUnit = UserData.SoldUnitID > 0;

            Task = task;
            ID = task.TaskID;
            Text = isSoldUnit ? task.TaskTitle : task.IdentificationField;
            Detail = isSoldUnit ? task.DescriptionHistory : task.TaskTitle;
            Icon = "RegistrationDot.png";
            // OR-ing with 0xff000000 forces the alpha byte to full, so a stored status color such
            // as 0x00FF8800 is drawn as the opaque 0xFFFF8800.
            TintColor = Color.FromUint(task.StatusColor | 0xff000000);
            TypeID = task.TypeID;

            // The factory is called last among the text and color fields and receives this item,
            // so it sees ID, Text and TypeID already filled in.
            MoreCommand = moreCommand(this);

            PreviewThumbnailUrl = task.ThumbnailUrl;
		}
    }

	public class DraftDrawingCalloutItem : DrawingCalloutItem {
		public APP_Draft Draft;
		public DraftDrawingCalloutItem(APP_Draft draft) {
			Draft = draft;

			ID = draft.DraftID;
			// A draft with a null or empty title is shown as the localized "Untitled draft".
			Text = string.IsNullOrEmpty(Draft.Title) ? L.T("Untitled draft") : Draft.Title;
			Detail = draft.Detail;
			Icon = "RegistrationDot.png";
			TintColor = Color.FromUint(CalbedexColors.ColorToUInt(CalbedexColors.GrayLighter) | 0xff000000);
			TypeID = draft.TypeID;
		}
	}

	public class TaskOutboxDrawingCalloutItem : DrawingCalloutItem {
		public TaskOutboxDrawingCalloutItem(Caching.Synchronization.TaskAction action) {
			ID = action.ObjectID;
			// Only an ObjectID of 0 gets the localized " (new)" suffix; TintColor is not set for
			// outbox tasks.
			Text = action.IdentificationField + (action.ObjectID == 0 ? $" ({L.T("new")})" : "");
			Detail = action.Title;
			Icon = "RegistrationUnsent.png";
			Guid = action.ObjectGuid;
			TypeID = action.TypeID;
		}
	}

	public class DrawingLinkDrawingCalloutItem : DrawingCalloutItem {
		public APP_DrawingLink DrawingLink;

		public DrawingLinkDrawingCalloutItem(APP_DrawingLink link) {
			// When the link has its own name, that name leads and the drawing name becomes the
			// detail; otherwise the drawing name is the text and there is no detail.
			var hasNameAndDrawingName = !string.IsNullOrEmpty(link.Name);

			ID = link.DrawingID;
			Text = hasNameAndDrawingName ? link.Name : link.DrawingName;
			Detail = hasNameAndDrawingName ? link.DrawingName : null;
			Thumbnail = link.Thumbnail;
			Guid = link.LinkExternalID;
			DrawingLink = link;
		}
	}

	public class ChecklistDrawingCalloutItem : DrawingCalloutItem {
		public bool IsPlanned;
		public ChecklistTypeIdentifier TypeIdentifier;
		public string PlannedID;
		public bool IsCreatedFromPlanned2D3DRegistration;

		public ChecklistDrawingCalloutItem(ChecklistCompactItem checklist) {
			ID = checklist.ID;
			Text = checklist.Title;
			Detail = checklist.Detail;
			Icon = "RegistrationDot.png";
			TypeID = checklist.TypeID;
			TintColor = Color.FromUint(checklist.StatusColor | 0xff000000);
			// IsPlanned is true only for the Planned status; the outbox constructor below leaves
			// it false.
			IsPlanned = checklist.Status == ChecklistStatusEnum.Planned;
			TypeIdentifier = checklist.GetIdentifier();
			PlannedID = checklist.PlannedID;
            IsCreatedFromPlanned2D3DRegistration = checklist.IsCreatedFromPlanned2D3DChecklist;
        }

		public ChecklistDrawingCalloutItem(Caching.Synchronization.ChecklistAction action) {
			ID = action.ObjectID;
			// Unlike the task outbox callout, this always appends " (new)", whatever ObjectID
			// holds.
			Text = action.IdentificationField + " (" + L.T("new") + ")";
			Detail = action.Detail;
			Icon = "RegistrationUnsent.png";
			TypeID = action.TypeID;
			Guid = action.ObjectGuid;
			TypeIdentifier = action.GetIdentifier();
			PlannedID = action.PlannedID;
		}
	}

	public class ControlPlanRegistrationDrawingCalloutItem : DrawingCalloutItem {
		public bool IsPlanned;
		public List<int> ControlPlanItemIDs;
		public LocationCompactItem Location;
		public string PlannedID;
		public bool IsCreatedFromPlanned2D3DRegistration;

		public int ControlPlanID { get; set; }
		public ControlPlanRegistrationTypeEnum RegistrationType {get; set;}

		public ControlPlanRegistrationDrawingCalloutItem(ControlPlanRegistrationCompactItem registration) {
			ID = registration.ID;
			Text = registration.Title;
			Detail = registration.Detail;
			Icon = "RegistrationDot.png";
			TintColor = Color.FromUint(registration.StatusColor | 0xff000000);
			ControlPlanID = registration.ControlPlanID;
			IsPlanned = registration.Status == CombinedCheckStatusEnum.Planned;
			ControlPlanItemIDs = registration.ControlPlanItemIDs;
			Location = registration.Location;
			// Checklist may be null; then PlannedID is null and
			// IsCreatedFromPlanned2D3DRegistration falls back to false.
			PlannedID = registration.Checklist?.PlannedID;
			IsCreatedFromPlanned2D3DRegistration = registration.Checklist?.IsCreatedFromPlanned2D3DChecklist ?? false;
            PreviewThumbnailUrl = registration.ThumbnailUrl;
			RegistrationType = registration.Type;
            TypeID = registration.TypeID;
		}

		public ControlPlanRegistrationDrawingCalloutItem(Caching.Synchronization.ControlPlanRegistrationAction action) {
			ID = action.ObjectID;
			Text = action.Name;
			Detail = action.Detail;
			Icon = "RegistrationUnsent.png";
			Guid = action.ObjectGuid;
			ControlPlanID = action.ControlPlanID;
			ControlPlanItemIDs = action.GetItemsIDs();
			PlannedID = action.PlannedID;

			// The suffix is added after Name is copied, so only actions with ObjectID 0 read as
			// new.
			if (action.ObjectID == 0)
				Text += " (" + L.T("new") + ")";
		}
    }

	public class ZoneDrawingCalloutItem : DrawingCalloutItem {
		public APP_Zone Zone { get; }

        public APP_DrawingBottomSheetItemDetails ItemDetails;
		/// <summary>
		/// No ID is assigned here, so zone callouts keep the base default; the layer name serves as
		/// the detail.
		/// </summary>
		public ZoneDrawingCalloutItem(APP_Zone zone, APP_ZoneLayer layer) {
			Zone = zone;
			Text = zone.Name;
			Detail = layer.Name;
			Icon = "Square.png";
			TintColor = Color.FromUint(zone.Color | 0xff000000);
		}
	}

	public class GisDrawingCalloutItem : DrawingCalloutItem {
		public GisGroupData GisGroupData { get; }

		public GisDrawingCalloutItem(GisGroupData groupData) {
			GisGroupData = groupData;
			Text = L.T("GIS data");
			Icon = "Layers.png";
			// The alpha-forced value is cast to uint because Color.FromUint needs an unsigned ARGB
			// value.
			TintColor = Color.FromUint((uint) (GisGroupData.Color | 0xff000000));
		}
	}

    public class RoomDrawingCalloutItem : DrawingCalloutItem {
        public BimSelection Selection;

        public RoomDrawingCalloutItem(BimSelection selection) {
            Selection = selection;
            // A null selection or a selection without a room gives a null Text instead of an
            // exception.
            Text = selection?.Room == null ? null : RoomUtilities.GetDisplayName(selection.Room);
            Icon = "Square.png";
            TintColor = CalbedexColors.CalbedexGreen;
        }
    }	

	public class CaptureSiteWalkDrawingCalloutItem : DrawingCalloutItem {
		public APP_CaptureCompactItem CompactItem { get; set;}
		public CaptureTypeEnum CaptureType { get; set;}

		public CaptureSiteWalkDrawingCalloutItem(APP_CaptureCompactItem captureCompactItem) {
			CompactItem = captureCompactItem;
			CaptureType = CaptureTypeEnum.SiteWalk;

			ID = captureCompactItem.ID;
			// Text shows the local date and Detail the local short time ("t" format), while
			// ModifiedDateTime keeps Modified unconverted.
			Text = DateUtilities.FormatDate(captureCompactItem.Modified.ToLocalTime());
			Detail = captureCompactItem.Modified.ToLocalTime().ToStringUserCulture("t");
			PreviewThumbnailUrl = captureCompactItem.ThumbnailUrl;
            SiteWalkPathParentID = captureCompactItem.SiteWalkPathParentID;
            ModifiedDateTime = captureCompactItem.Modified;
        }
	}	
	
	
	public class CaptureDrawingCalloutItem : DrawingCalloutItem {
		public APP_CaptureCompactItem CompactItem { get; set;}
		public CaptureTypeEnum CaptureType { get; set;}
		

		/// <summary>
		/// Leaves every field at its default, for callers that fill the item themselves.
		/// </summary>
		public CaptureDrawingCalloutItem() {}
		public CaptureDrawingCalloutItem(APP_CaptureCompactItem captureCompactItem, Func<DrawingCalloutItem, ICommand> moreCommand) {
			CompactItem = captureCompactItem;
			CaptureType = captureCompactItem.Type;
			
			ID = captureCompactItem.ID;
			Text = captureCompactItem.Name;
			Icon = "RegistrationDot.png";
			TintColor = Color.FromUint(CalbedexColors.ColorToUInt(CalbedexColors.Green) | 0xff000000);

            // SetupMoreButton reads CaptureType, so it must run after CaptureType is assigned
            // above.
            SetupMoreButton(moreCommand(this));
        }

		public CaptureDrawingCalloutItem(Caching.Synchronization.CaptureAction action, Func<DrawingCalloutItem, ICommand> moreCommand) {
			ID = action.ObjectID;
			// Text and type come from the queued action's data; CompactItem stays null for outbox
			// captures.
			Text = action.ObjectID != 0 ? action.Data.Name : $"{action.Data.Name} ({L.T("new")})";
			CaptureType = action.Type;
			Icon = "RegistrationUnsent.png";
			Guid = action.ObjectGuid;

			SetupMoreButton(moreCommand(this));
		}

		/// <summary>
		/// The add button is attached only for non-photo captures and only when the user has write
		/// access to 360 images; otherwise MoreCommand stays unset even though the factory was
		/// already called.
		/// </summary>
		private void SetupMoreButton(ICommand moreCommand) {
            if (CaptureType == CaptureTypeEnum.Photo ||
				CaptureUtilities.GetAccessLevel(CaptureTypeEnum.Image360) != APP_CaptureAccessLevelEnum.WriteAccess)
                return;

            MoreCommand = moreCommand;
            MoreIconTintColor = CalbedexColors.CalbedexGreen;
            MoreIcon = "Add.png";
        }
	}

	/// <summary>
	/// Holds the signs placed for tasks together with the server tasks, outbox tasks and drafts
	/// behind them.
	/// </summary>
	public class TaskSignResult
	{
		public List<RegistrationSign> Signs;
		public List<TaskCompactItem> Tasks;
		public List<Caching.Synchronization.TaskAction> OutboxTasks;
		public List<APP_Draft> Drafts;
    }

	public class ChecklistSignResult
	{
		public List<RegistrationSign> Signs;
		public List<ChecklistCompactItem> Checklists;
		public List<Caching.Synchronization.ChecklistAction> OutboxChecklists;
	}

	public class ControlPlanRegistrationSignResult
	{
		public List<RegistrationSign> Signs;
		public List<ControlPlanRegistrationCompactItem> Registrations;
		public List<RegistrationAction> OutboxRegistrations;
	}

	public class CaptureSignResult
	{
		public List<RegistrationSign> Signs;
		public List<APP_CaptureCompactItem> CaptureItems;
		public List<Caching.Synchronization.CaptureAction> OutboxCaptureItems;
	}

	public class CaptureSiteWalkLineResult
	{
        public DateTime Date;
		public Color LineColor;
        public List<RalsaRo.Geometry2D.Double2> Positions;
    }

	class DRofusUtilities {

		/// <summary>
		/// returns true if D-Rofus settings setup and active on current project
		/// </summary>
		public static bool IsDRofusActive {
			// A null project, a DRofusActive that is not exactly true, or missing settings all
			// give false.
			get {
				var project = UserCache.Instance.ProjectItemCache.CurrentProject;

				if (project?.DRofusActive != true)
					return false;

				return project?.DRofusSettings != null;
			}
		}

		/// <summary>
		/// get the room number to be displayed using D-rofus (can be field or number based)
		/// </summary>
		/// <param name="room"></param>
		/// <returns></returns>
		public static string GetDRofusRoomNumber(BIMProxy.ViewRoom room) {
			// Returns null when D-Rofus is off, the room is null or no room field is configured.
			if (room == null || !IsDRofusActive)
				return null;

			var roomField = UserCache.Instance.ProjectItemCache.CurrentProject?.DRofusSettings?.RoomField;

			if (roomField == null)
				return null;

			// The literal field name "Number" selects the room's own number; any other value is
			// looked up as a parameter name, taking the first match.
			if (roomField == "Number")
				return room.RoomNumber;

			return room.Parameters?.FirstOrDefault(p => p.Name == roomField)?.Value;
		}

		public static string GetDRofusArticleNumber(List<BIMProxy.ViewElementParameter> parameters) {
			var project = UserCache.Instance.ProjectItemCache.CurrentProject;

			if (project == null || !project.DRofusActive || project.DRofusSettings == null || parameters == null)
				return null;

			var field = project.DRofusSettings.ArticleField;

			if (field == null)
				return null;

			// The configured name may hold "&amp;"; it is turned into "&" so it can match a
			// parameter name written with a plain ampersand.
			field = field.Replace("&amp;", "&");

			return parameters.FirstOrDefault(p => p.Name == field)?.Value;
		}

		public static string GetDRofusRoomURL(string number) {
			// Expects a current project with D-Rofus settings; the room overload only gets here
			// after GetDRofusRoomNumber has checked IsDRofusActive.
			return string.Format(UserCache.Instance.ProjectItemCache.CurrentProject.DRofusSettings.RoomReportURL, Encode(number));
		}

		public static string GetDRofusRoomURL(BIMProxy.ViewRoom room) {
			var number = GetDRofusRoomNumber(room);

			if (number == null)
				return null;

			return GetDRofusRoomURL(number);
		}

		public static string GetDRofusArticleURL(string articleNumber) {
			// A null or empty article number yields string.Empty, whereas the room overload
			// returns null.
			if (string.IsNullOrEmpty(articleNumber))
				return string.Empty;

			return string.Format(UserCache.Instance.ProjectItemCache.CurrentProject.DRofusSettings.ArticleReportURL, Encode(articleNumber));
		}

		private static string Encode(string s) {
			try {
				// Percent-encodes with the windows-1252 code page; if that throws, the error is
				// reported and the unencoded input is returned.
				s = System.Web.HttpUtility.UrlEncode(s, Encoding.GetEncoding("windows-1252"));
			}
			catch(Exception e) {
				CrashReporting.ReportError(e);
			}

			return s;
		}

	}
}
