/*
 * Builds the field app's checklist model from several sources and turns it back into a post
 * payload. Server views, planned checklists, queued outbox actions and recovery containers each
 * enter through a From overload. The action and recovery paths reuse the post-based overload and
 * then lay tasks, the location-changed flag and photo previews over it. ToPost reverses the
 * mapping, and a hold-point return ID makes a round trip through HoldPointReturnID. Task merging
 * reads the task outbox, and the safety flag reads the project and user caches, so both results
 * depend on that shared state.
 */
using static BimServer.Shared.Lucene.ViewElementUI;
using Common.Caching.Synchronization;
using Common.Utilities;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Service;
using Field.Utilities;
using static Field.Utilities.ChecklistDataRecovery;
using Field.Utilities.ExtensionMethods;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Field.Models.Checklist
{
	public class Checklist : Common.Models.Checklist.ChecklistBase
	{
		/// <summary>
		/// Backing field for TypeIdentifier, so that its setter can keep the base TypeID in step.
		/// </summary>
		private ChecklistTypeIdentifier _TypeIdentifier;
		public int? ManagedByCommentID { get; set; }
		public int CommitLogID { get; set; }
		public int? HoldPointCurrentRoleID { get; set; }
		public HoldPointActionEnum HoldPointAction { get; set; }
		public string HoldPointReturnDescription { get; set; }
		public string HoldPointReturnBy { get; set; }
		public string HoldPointRevisionGuid { get; set; }
		public int? HoldPointID { get; set; }
		public PlannedItem PlannedItem { get; set; }
		public int? HoldPointReturnID { get; set; }

		public ChecklistTypeIdentifier TypeIdentifier
		{
			get
			{
				return _TypeIdentifier;
			}

			// Assigning an identifier also copies its TypeID into the base TypeID so the two stay
			// equal; a null identifier clears TypeID.
			set
			{
				_TypeIdentifier = value;
				TypeID = value?.TypeID;
			}
		}

		/// <summary>
		/// Maps a post payload back to a model, as used when replaying a queued action or recovered
		/// data. Tasks and the planned item come from the caller, and missing items or tasks become
		/// empty lists. HoldPointReturnBy is always left null. When the action is Return, the hold
		/// point ID is also kept as HoldPointReturnID, which ToPost sends back in its place.
		/// </summary>
		public static Checklist From(APP_PostChecklist c, ChecklistTypeIdentifier identifier, List<Common.Models.Checklist.ChecklistTask> tasks = null, PlannedItem plannedItem = null)
		{
			return new Checklist
			{
				ID = c.ID,
				IdentificationField = null,
				Guid = c.Guid,
				TypeIdentifier = identifier,
				TemplateID = c.TemplateID,
				IgnoreClosed = c.IgnoreClosed,
				Closed = c.Closed,
				IgnoreLocation = c.IgnoreLocation,
				DeleteLocation = c.DeleteLocation,
				Location = BimSelection.From(c.Location),
				Items = c.Items?.Select(ChecklistItem.From).ToList() ?? new List<Common.Models.Checklist.ChecklistItemBase>(),
				Tasks = tasks ?? new List<Common.Models.Checklist.ChecklistTask>(),
				ManagedByCommentID = c.ManagedByCommentID,
				CommitLogID = c.CommitLogID,
				HoldPointCurrentRoleID = c.HoldPointCurrentRoleID,
				HoldPointAction = c.HoldPointAction,
				HoldPointReturnDescription = c.HoldPointReturnDescription,
				HoldPointReturnBy = null,
				HoldPointRevisionGuid = c.HoldPointRevisionGuid,
				HoldPointID = c.HoldPointID,
				HoldPointReturnID = (c.HoldPointAction == HoldPointActionEnum.Return) ? c.HoldPointID : null,
				PlannedItem = plannedItem
			};
		}

		/// <summary>
		/// Maps a server view, and null gives null. Flags that only matter when posting are reset,
		/// HoldPointAction starts as Forward, and every call makes a fresh HoldPointRevisionGuid.
		/// The work package is ContractID when it is non-zero, else the hold point's work package:
		/// ContractID 0 with HoldPointWorkPackageID 12 passes 12 to ZeroToNull.
		/// </summary>
		public static Checklist From(APP_ViewChecklist c)
		{
			if (c == null)
			{
				return null;
			}
			var checklist = new Checklist
			{
				ID = c.ID,
				IdentificationField = c.IdentificationField,
				Guid = c.Guid,
				TypeID = c.TypeID,
				TemplateID = c.TemplateID,
				IgnoreClosed = false,
				Closed = c.Closed,
				IgnoreLocation = false,
				DeleteLocation = false,
				Location = BimSelection.From(c.Location),
				Items = c.ValueItems?.Select(ChecklistItem.From).ToList() ?? new List<Common.Models.Checklist.ChecklistItemBase>(),
				Tasks = GetChecklistTasks(c.Tasks),
				ManagedByCommentID = c.ManagedByCommentID,
				CommitLogID = c.CommitLogID,
				HoldPointAction = HoldPointActionEnum.Forward,
				HoldPointCurrentRoleID = c.ViewHoldPointData?.HoldPointCurrentRoleID,
				HoldPointReturnDescription = c.ViewHoldPointData?.HoldPointReturnDescription,
				HoldPointReturnBy = c.ViewHoldPointData?.HoldPointReturnBy,
				HoldPointRevisionGuid = System.Guid.NewGuid().ToString(),
				TypeIdentifier = new ChecklistTypeIdentifier
				{
					TypeID = c.TypeID,
					WorkPackageID = NumberUtilities.ZeroToNull(c.ContractID != 0 ? c.ContractID : c.ViewHoldPointData?.HoldPointWorkPackageID),
					WorkFlowID = NumberUtilities.ZeroToNull(c.DisciplineID),
					ControlPlanItemID = NumberUtilities.ZeroToNull(c.ControlPlanItemID)
				}
			};

			return checklist;
		}

		/// <summary>
		/// Reuses the view mapping, then replaces the view's Guid with a new one. BIM, zone and
		/// room properties are added to the location only when the planned item is 2D or 3D.
		/// </summary>
		public static Checklist From(APP_PlannedChecklist plannedChecklist)
		{
			if (plannedChecklist == null)
			{
				return null;
			}

			var checklist = Checklist.From(plannedChecklist.Checklist2);
			checklist.PlannedItem = plannedChecklist.PlannedItem;
			checklist.Guid = System.Guid.NewGuid().ToString();

			if (checklist.PlannedItem.Is2DOr3D())
			{
				checklist.Location = GetLocationRelatedProperties(plannedChecklist, (BimSelection)checklist.Location);
			}

			return checklist;
		}

		/// <summary>
		/// Tasks from the action's auxiliary data replace those from the post mapping before
		/// UpdateChecklistTasks runs, because the merge edits the current list. Cached photo
		/// previews are then put back on the matching items.
		/// </summary>
		public static Checklist From(ChecklistAction action)
		{
			var checklist = From(action.Data, action.GetIdentifier());
			checklist.LocationChanged = action.LocationChanged;
			checklist.Tasks = action.AuxiliaryData?.ChecklistTasks ?? new List<Common.Models.Checklist.ChecklistTask>();
			checklist.PlannedItem = action.AuxiliaryData?.PlannedItem;
			checklist.UpdateChecklistTasks();
			checklist.UpdatePhotos(action.AuxiliaryData?.ChecklistPhotos);

			return checklist;
		}

		/// <summary>
		/// Tasks come from the container as stored and, unlike on the action path, are not merged
		/// with the task outbox.
		/// </summary>
		public static Checklist From(ChecklistRecoveryDataContainer container)
		{
			var checklist = From(container.Checklist, container.TypeIdentifier, container.Tasks, container.PlannedItem);
			checklist.LocationChanged = container.LocationChanged;
			checklist.UpdatePhotos(container.ChecklistRecoveryPhotos);

			return checklist;
		}

		/// <summary>
		/// Location must be a BimSelection or the cast throws, and TypeIdentifier must be set
		/// because the work package, workflow and control plan item IDs are read from it. For a
		/// Return action, HoldPointID carries HoldPointReturnID instead.
		/// </summary>
		public APP_PostChecklist ToPost()
		{
			return new APP_PostChecklist
			{
				ID = ID,
				Guid = Guid,
				ManagedByCommentID = ManagedByCommentID,
				TemplateID = TemplateID,
				CommitLogID = CommitLogID,
				IgnoreClosed = IgnoreClosed,
				Closed = Closed,
				IgnoreLocation = IgnoreLocation,
				DeleteLocation = DeleteLocation,
				Location = ((BimSelection)Location).ToPostLocation(),
				Items = Items.Select(x => x.CastAsField().ToPostChecklistItem()).ToList(),
				HoldPointCurrentRoleID = HoldPointCurrentRoleID,
				HoldPointAction = HoldPointAction,
				HoldPointReturnDescription = HoldPointReturnDescription,
				HoldPointRevisionGuid = HoldPointRevisionGuid,
				HoldPointID = (HoldPointAction == HoldPointActionEnum.Return) ? HoldPointReturnID : HoldPointID,
				ContractID = TypeIdentifier.WorkPackageID,
				DisciplineID = TypeIdentifier.WorkFlowID,
				ControlPlanItemID = TypeIdentifier.ControlPlanItemID,
				IsSafetyChecklistClosedAndPublishedChecked = GetIsSafetyChecklistClosed()
			};
		}

		/// <summary>
		/// True only when the checklist is closed, its template is found in the project cache, the
		/// template is a safety checklist, and the current project shows safety reports on the
		/// dashboard; any failed check gives false.
		/// </summary>
		private bool GetIsSafetyChecklistClosed()
		{
			if (!Closed) // only send value, when checklist is closed
			{
				return false;
			}

			// check if it is a safety checklist
			var template = ProjectCache.Instance.ChecklistConfiguration.GetTemplateByTemplateID(TemplateID);
			if (template == null)
			{
				return false;
			}

			return template.IsSafetyChecklist && UserCache.Instance.ProjectItemCache.CurrentProject.IsSafetyReportOnDashboardEnabled; // don't send if field projects is not using dashboard
		}

		/// <summary>
		/// A null view task list gives an empty list, so Tasks is never null after the view
		/// mapping.
		/// </summary>
		private static List<Common.Models.Checklist.ChecklistTask> GetChecklistTasks(List<ViewChecklistTask> viewChecklistTasks)
		{
			var checklistTasks = viewChecklistTasks?.Select(ConvertChecklistTask).ToList();

			if (checklistTasks == null)
			{
				checklistTasks = new List<Common.Models.Checklist.ChecklistTask>();
			}

			return checklistTasks;
		}

		/// <summary>
		/// Removes every existing task whose non-blank TaskGuid matches the ObjectGuid of an outbox
		/// action queued for this checklist's Guid, then appends every such action as a task.
		/// Example: tasks A (Guid g1) and B (no Guid) with queued actions g1 and g2 give B, then g1
		/// and g2 from the outbox. Tasks with a blank TaskGuid are never removed.
		/// </summary>
		public void UpdateChecklistTasks()
		{
			var outboxTasks = Outbox<TaskAction>.Instance.GetActions(x => x.ChecklistGuid == Guid);

			Tasks.RemoveAll(ct => outboxTasks.Any(ta => !string.IsNullOrWhiteSpace(ct.TaskGuid) && ct.TaskGuid == ta.ObjectGuid));
			Tasks.AddRange(outboxTasks.Select(ConvertChecklistTask));
		}

		/// <summary>
		/// TaskGuid is not set here, so tasks converted from the view are never removed by
		/// UpdateChecklistTasks.
		/// </summary>
		public static Common.Models.Checklist.ChecklistTask ConvertChecklistTask(ViewChecklistTask vct)
		{
			return new Common.Models.Checklist.ChecklistTask
			{
				TaskID = vct.TaskID,
				Key = vct.Key,
				IdentificationField = vct.IdentificationField,
				FillColor = vct.FillColor,
				Title = vct.Title,
				ChecklistID = vct.ChecklistID,
				StatusID = vct.StatusID,
				HasAttachments = vct.HasAttachments,
				DynamicInstanceID = vct.DynamicInstanceID
			};
		}

		/// <summary>
		/// The action's ObjectGuid becomes TaskGuid, which lets a later merge match and replace
		/// this task; StatusID and HasAttachments keep their defaults.
		/// </summary>
		public static Common.Models.Checklist.ChecklistTask ConvertChecklistTask(TaskAction taskAction)
		{
			return new Common.Models.Checklist.ChecklistTask
			{
				TaskID = taskAction.ObjectID,
				TaskGuid = taskAction.ObjectGuid,
				Title = taskAction.Title,
				IdentificationField = taskAction.IdentificationField,
				Key = taskAction.ChecklistItemKey,
				FillColor = 16777215
			};
		}

		/// <summary>
		/// Puts cached preview values and unannotated image paths back onto items whose Guid
		/// matches a queued photo. Null or empty input does nothing, and unmatched items are left
		/// unchanged. Photo Guids must be unique, because ToDictionary throws on a duplicate key.
		/// </summary>
		private void UpdatePhotos(List<ChecklistOutboxPhoto> checklistPhotos)
		{
			if ((checklistPhotos?.Any() != true))
			{
				return;
			}

			var photos = checklistPhotos.ToDictionary(x => x.Guid);
			foreach (var item in Items)
			{
				ChecklistOutboxPhoto photo;
				if (photos.TryGetValue(item.Guid, out photo))
				{
					item.PreviewValue = photo.PreviewValue;
					item.CastAsField().ImagePathWithoutAnnotations = photo.ImagePathWithoutAnnotations;
				}
			}
		}

		/// <summary>
		/// Same overlay as for outbox photos, fed from recovery photos.
		/// </summary>
		private void UpdatePhotos(List<ChecklistRecoveryPhoto> checklistRecoveryPhotos)
		{
			if ((checklistRecoveryPhotos?.Any() != true))
			{
				return;
			}

			var photos = checklistRecoveryPhotos.ToDictionary(x => x.Guid);
			foreach (var item in Items)
			{
				ChecklistRecoveryPhoto photo;
				if (photos.TryGetValue(item.Guid, out photo))
				{
					item.PreviewValue = photo.PreviewValue;
					item.CastAsField().ImagePathWithoutAnnotations = photo.ImagePathWithoutAnnotations;
				}
			}
		}

		/// <summary>
		/// Changes and returns the given location object. A missing property list on the planned
		/// checklist sets the matching location list to null rather than to an empty list.
		/// </summary>
		private static BimSelection GetLocationRelatedProperties(APP_PlannedChecklist plannedChecklist, BimSelection location)
		{
			location.ElementProperties = plannedChecklist.BIMElementProperties?.Select(x => new BimServer.Shared.Lucene.ViewElementUI.KeyValue()
			{
				Key = x.Key,
				Value = x.Value
			}).ToList();

			location.ZoneProperties = plannedChecklist.ZoneProperties?.Select(x => new BimServer.Shared.Lucene.ViewElementUI.KeyValue()
			{
				Key = x.Key,
				Value = x.Value
			}).ToList();

			location.RoomProperties = plannedChecklist.RoomProperties?.Select(x => new BimServer.Shared.Lucene.ViewElementUI.KeyValue()
			{
				Key = x.Key,
				Value = x.Value
			}).ToList();

			return location;
		}
	}
}
