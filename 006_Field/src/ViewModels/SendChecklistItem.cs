using System;
using Common.Caching;
using Common.Caching.Synchronization;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Service;
using Field.Utilities;
using Common.Controls;
using Common.Utilities;
using Common.Models;
using static Common.Utilities.DateUtilities;

namespace Field.ViewModels
{
	/// <summary>
	/// Used to show a registration task or control plan item group.
	/// </summary>
	public class SendChecklistItem : IReportGroupItem
	{
		/// <summary>
		/// Either the Instance identification or Outline ID for the task item.
		/// </summary>
		public string IdentificationNumber { get; set; }

		/// <summary>
		/// Whether the item is closed.
		/// </summary>
		public bool Closed { get; set; } = false;

		/// <summary>
		/// The name of the registration type.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// The unique identifier, or the checklist instance.
		/// </summary>
		public int? ChecklistID { get; set; }

		/// <summary>
		/// The identifier of the registration type.
		/// 
		/// This gets a value either if it was an instance, or an outline. ChecklistID will be null if it was an outline.
		/// </summary>
		public int? TypeID { get; set; }

		/// <summary>
		/// The checklist instance guid. This only gets a value if it was an outline type.
		/// </summary>
		public string InstanceGuid { get; set; }

		/// <summary>
		/// The color of this item, either as closed (green), wait for sync (blue), open (orange) or, for an outline, gray.
		/// </summary>
		public uint Color { get; set; }

		public bool HasWriteAccess { get; }

		/// <summary>
		/// Instance takes precedence over Outline; if both are set, only the instance fields are
		/// copied and InstanceGuid stays null.
		/// </summary>
		public SendChecklistItem(APP_SendChecklistTaskChecklist checklist, int typeID, string typeName)
		{
			TypeID = typeID;
			Name = typeName;
			HasWriteAccess = checklist.HasWriteAccess;
			if (checklist.Instance != null)
			{
				var i = checklist.Instance;
				ChecklistID = i.ID;
				Closed = i.Closed;
				IdentificationNumber = i.Identification;
			} else if (checklist.Outline != null)
			{
				var o = checklist.Outline;
				InstanceGuid = o.InstanceGuid;
			}
		}

		/// <summary>
		/// Must be called after construction and again whenever the outbox changes; the constructor
		/// never sets Color, so it stays zero until then. With neither an ID nor a guid, Color is
		/// left unchanged.
		/// </summary>
		public void UpdateColor()
		{
			if (ChecklistID != null)
			{
				// Check if the instance is in the outbox
				bool existsInOutbox = Outbox<ChecklistAction>.Instance.ContainsAction(ChecklistID.Value);
				// A pending outbox action wins over the closed state, so a closed item waiting for
				// sync shows blue, not green.
				Color = existsInOutbox ? CalbedexColors.ColorToUInt(CalbedexColors.BlueDark) : (Closed ? CalbedexColors.ColorToUInt(CalbedexColors.Green) : CalbedexColors.ColorToUInt(CalbedexColors.Orange));
			}else if (!String.IsNullOrEmpty(InstanceGuid))
			{
				// Check if the instance guid is in the outbox
				bool existsInOutbox = Outbox<ChecklistAction>.Instance.ContainsAction(InstanceGuid);
				// An outline is never shown as closed; it is either gray or, when queued, blue.
				Color = existsInOutbox ? CalbedexColors.ColorToUInt(CalbedexColors.BlueDark) : CalbedexColors.ColorToUInt(CalbedexColors.GrayLighter);
			}
		}

	}

}
