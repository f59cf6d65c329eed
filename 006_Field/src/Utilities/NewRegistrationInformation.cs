/*
 * Describes a registration about to be created: its type, name, task type, checklist type
 * identifier and control plan item.
 */
using System;
using Field.Models;
using Field.Service;

namespace Field.Utilities
{
	public class NewRegistrationInformation
	{
		public RegistrationType Type;
		public string Name;
		public int TaskTypeID;
		public ChecklistTypeIdentifier TypeIdentifier;
        public int ControlPlanItemID;
		public bool IsCreatedFromSiteWalk;
		static public NewRegistrationInformation None
		{
			get
			{
				// A new instance is built on each access, so callers never share one; every field
				// but Type keeps its default.
				return new NewRegistrationInformation { Type = RegistrationType.None };
			}
		}
	}
}
