/*
 * Records what was sent for a registration and turns it into a filter through GetFilter.
 */
using System;
using Field.Models;
using Field.Service;

namespace Field.Utilities
{
	public class RegistrationSentResult
	{
		public RegistrationMode Mode { get; set; }
		public string Prefix { get; set; }
		public BimSelection Selection { get; set; }
		public RegistrationType Type { get; set; }
		public int TaskTypeID { get; set; }
		public ChecklistTypeIdentifier TypeIdentifier { get; set; }
		public bool IsDraft { get; set; }
		public ControlPlanTypeEnum? PlanType { get; set; }
		public System.Collections.Generic.List<int> ControlPlanRegistrationItemIDs { get; set; }
		public int? ControlPlanID { get; set; }
		public string Guid { get; set; }
		/// <summary>
		/// Chooses the filter from Type; for checklists the presence of ControlPlanID decides
		/// between a control plan filter and a checklist filter.
		/// </summary>
		public Common.Models.IFilter GetFilter()
		{
			switch (Type)
			{
				case RegistrationType.Task:
					return Field.Utilities.DrawingUtilities.GetDefaultTaskFilter(false);
				case RegistrationType.Checklist:
					if (ControlPlanID.HasValue)
					{
						// PlanType must be set here, since .Value on a null nullable throws
						// InvalidOperationException; ItemIDs stays null when TypeIdentifier or its
						// ControlPlanItemID is missing.
						return new ControlPlanRegistrationFilter(PlanType.Value) { PlanID = ControlPlanID, ItemIDs = TypeIdentifier?.ControlPlanItemID.HasValue == true ? TypeIdentifier?.ControlPlanItemID.Value.LYield() : null };
					}
					return new ChecklistFilter { TypeIdentifier = TypeIdentifier };
				case RegistrationType.ControlPlanRegistration:
					// This branch also needs PlanType set.
					return new ControlPlanRegistrationFilter(PlanType.Value) { PlanID = ControlPlanID, ItemIDs = ControlPlanRegistrationItemIDs };
				case RegistrationType.Capture360:
					return new CaptureFilter(CaptureTypeEnum.Image360);
				case RegistrationType.CapturePhotoAlbum:
					return new CaptureFilter(CaptureTypeEnum.Photo);

			}
			// Any type without a case, such as None, yields null.
			return null;
		}
	}
}
