/*
 * Offers inspection plans that can take new registrations, picked in the context of an existing
 * control plan item. The constructor resolves that item from its ID through the control plan
 * configuration. It stores the work package and discipline IDs and fills the ungrouped list with
 * one navigable entry per matching plan. When no plan matches, both item lists are cleared and the
 * no-data text is shown.
 */
using Common.ViewModels;
using Field.Caching;
using Field.Service;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Common.Utilities;
using Common.Controls;

namespace Field.ViewModels
{
	class SelectInspectionPlanViewModel : SelectItemViewModel
	{
		public int? WorkPackageID { get; set; }
		public int? DisciplineID { get; set; }

		public int SelectedItemID { get; private set; }
		public APP_ControlPlanItem SelectedItem { get; private set; }


		public SelectInspectionPlanViewModel(int selectedItemID, int? workPackageID, int? disciplineID)
		{
			var controlPlanConfig = ProjectCache.Instance.ControlPlanConfiguration;
			SelectedItemID = selectedItemID;
			WorkPackageID = workPackageID;
			DisciplineID = disciplineID;

			// Get item
			var info = ProjectCache.Instance.ControlPlanConfiguration.GetControlPlanInformationFromItem(SelectedItemID);
			// The lookup returns a tuple, and only its fourth element, the item, is kept.
			SelectedItem = info.Item4;
			// A null ControlPlans collection becomes an empty list, so the Any check below still
			// works.
			var ungroupedItems = controlPlanConfig.ControlPlans
			         ?.Where(c => c.PlanType == ControlPlanTypeEnum.InspectionPlan && c.CanCreateRegistrations)
			         .ToList() ?? new List<APP_ControlPlan>();

			// The ungrouped items are the list of control plans.
			UngroupedItems = new ObservableCollection<ListItem>(ungroupedItems.Select(plan => new ListItem
			{
				Name = plan.Name,
				Data = plan,
				Navigate = true
			}));

			// Set no data.
			string noDataText = L.T("No inspection plans");
			string noDataSubText = "";
			bool hasItems = ungroupedItems.Any();
			NoData = !hasItems;
			// With no plans, both lists are set to null rather than left empty.
			if(NoData)
			{
				UngroupedItems = null;
				GroupedItems = null;
			}

			UpdateNoDataWithDefaultBehaviour(null, noDataText, noDataSubText, false);
		}

		/// <summary>
		/// True when value1 is null, zero or negative, or equals value2. For example, (0, 4) gives
		/// true and (3, 4) gives false.
		/// </summary>
		private bool IsEmptyOrEqual(int? value1, int? value2)
		{
			return (value1 == null || value1 <= 0 || value1 == value2);
		}
	}
}
