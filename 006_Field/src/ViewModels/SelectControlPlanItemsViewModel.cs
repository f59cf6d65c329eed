/*
 * Holds one control plan and the caller's current selection for a page that picks items from that
 * plan. The plan is looked up by ID in the project's control plan configuration, and the title
 * comes from planName rather than from the plan itself.
 */
using System.Collections.Generic;
using Common.Caching;
using Common.Controls;
using Common.Utilities;
using Common.ViewModels;
using Field.Caching;
using Field.Service;
using Xamarin.Forms;

namespace Field.ViewModels
{
	public class SelectControlPlanItemsViewModel : ViewModelBase
	{
		private APP_ControlPlan _ControlPlan;
		private List<APP_ControlPlanItem> _SelectedItems;

		public APP_ControlPlan ControlPlan
		{
			get { return _ControlPlan; }
			set
			{
				_ControlPlan = value;
				OnPropertyChanged(nameof(ControlPlan));
			}
		}

		public List<APP_ControlPlanItem> SelectedItems
		{
			get { return _SelectedItems; }
			set
			{
				_SelectedItems = value;
				OnPropertyChanged(nameof(SelectedItems));
			}
		}

		public SelectControlPlanItemsViewModel(int controlPlanID, string planName, List<APP_ControlPlanItem> selectedItems)
		{
			var controlPlan = ProjectCache.Instance.ControlPlanConfiguration.GetControlPlan(controlPlanID);

			PageTitle = planName;
			ControlPlan = controlPlan;
			// The caller's list is stored as given, with no copy made.
			SelectedItems = selectedItems;
		}
	}
}
