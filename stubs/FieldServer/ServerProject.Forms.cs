// Stands in for the app's servers: a project's forms (checklist templates, the folders they are listed in and the
// checklists sent), its inspection and test plans with the registrations sent on their points, and the work package
// each role works in (daily logs are written per work package) and the kinds of entries a daily log holds.
using System.Collections.Generic;
using System.Linq;
using Field.Service;

namespace FieldServer
{
	public partial class ServerProject
	{
		public List<APP_ChecklistTemplate> ChecklistTemplates = new List<APP_ChecklistTemplate>();
		/// <summary>The folder tree the forms are listed in; a leaf names a checklist type (counts are computed).</summary>
		public List<APP_ChecklistFolder> ChecklistFolders = new List<APP_ChecklistFolder>();
		public List<ServerChecklist> Checklists = new List<ServerChecklist>();
		public List<APP_ControlPlan> ControlPlans = new List<APP_ControlPlan>();
		public List<ServerControlPlanRegistration> ControlPlanRegistrations = new List<ServerControlPlanRegistration>();
		/// <summary>The kinds of entries a daily log can hold (weather, notes, ...).</summary>
		public List<APP_DailyLogTypeTemplate> DailyLogTypeTemplates = new List<APP_DailyLogTypeTemplate>();
		/// <summary>Role → the work package it works in.</summary>
		public Dictionary<ServerRole, APP_WorkPackage> RoleWorkPackages = new Dictionary<ServerRole, APP_WorkPackage>();

		public APP_WorkPackage WorkPackageOf(ServerRole role) => role != null && RoleWorkPackages.TryGetValue(role, out var workPackage) ? workPackage : null;

		public IEnumerable<APP_ControlPlanItem> PlanItems(APP_ControlPlan plan) => plan.Types.SelectMany(t => t.Groups).SelectMany(g => g.Items);
	}
}
