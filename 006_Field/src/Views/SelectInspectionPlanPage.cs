using System;
using System.Collections.Generic;
using System.Linq;
using Common.Controls;
using Common.Extensions;
using Common.Utilities;
using Common.ViewModels;
using Common.Views;
using Field.Service;
using Field.ViewModels;
using Xamarin.Forms;

namespace Field.Views
{
	/// <summary>
	/// Select Inspection Plan Page
	/// </summary>
	/// <seealso cref="Common.Views.SelectItemPage" />
	public class SelectInspectionPlanPage : SelectItemPage
	{
		#region Members

		/// <summary>
		/// Gets called immediately after the user pressed a type.
		/// </summary>
		public Action<APP_ControlPlanItem> Callback;

		/// <summary>
		/// The view model
		/// </summary>
		private SelectInspectionPlanViewModel ViewModel => base.ViewModel as SelectInspectionPlanViewModel;

		#endregion

		//---------------------------------------------------------------------------------------
		#region Initialization

		/// <summary>
		/// Initializes a new instance of the <see cref="SelectInspectionPlanPage"/> class.
		/// </summary>
		/// <param name="callback">The callback.</param>
		/// <param name="selectedItemID">The selected item identifier.</param>
		/// <param name="workPackageID">The work package identifier.</param>
		/// <param name="disciplineID">The discipline identifier.</param>
		public SelectInspectionPlanPage(Action<APP_ControlPlanItem> callback, int selectedItemID, int? workPackageID, int? disciplineID)
			: base(L.T("Select inspection plan"), new SelectInspectionPlanViewModel(selectedItemID, workPackageID, disciplineID))
		{
			Callback = callback;

			ItemSelected += OnItemSelected;

			SetupUI();
		}

		#endregion

		//---------------------------------------------------------------------------------------
		#region User interface

		/// <summary>
		/// Sets up the user interface.
		/// </summary>
		private void SetupUI()
		{
			// The rest of the page is set up sufficiently by the base class

			if (Device.RuntimePlatform != Device.iOS)
			{
				// On other platforms no close button is added.
				return;
			}

			// The close button pops a modal, so on iOS this page is expected to be shown modally.
			var closeButton = ToolbarExtensions.CreateCloseButton(new ClickCommand(x => Navigation.PopModalAsyncFixed()));

			SetToolbarItems(closeButton);
		}

		#endregion

		//---------------------------------------------------------------------------------------
		#region Events

		/// <summary>
		/// Handles the ItemSelected event of the ListView control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="ListItem"/> instance containing the event data.</param>
		private void OnItemSelected(object sender, ListItem listItem)
		{
			// Only control plan rows open the item picker. Any other row, or a null row, is
			// ignored here, so the base page's own selection handling is all that happens.
			if (!(listItem?.Data is APP_ControlPlan controlPlan))return;

			var controlPlanItem = ViewModel.SelectedItem;

			// The current selection is passed on as a one-element list so the next page can mark
			// it. If nothing is selected, an empty list is passed, which never null.
			var controlPlanItems = (controlPlanItem?.LYield())?.ToList() ?? new List<APP_ControlPlanItem>();

			// This page only picks the plan. The inspection point itself is chosen on the pushed
			// page, in SelectInspectionPoint mode.
			var selectControlPlanItemsPage = new SelectControlPlanItemsPage(controlPlan.ID, controlPlan.Name, controlPlanItems, SelectControlPlanItemsPage.SelectionMode.SelectInspectionPoint);
			// These handlers are removed again in SelectControlPlanItemsPage_Popped, so the pushed
			// page does not keep this page alive after it is gone.
			selectControlPlanItemsPage.ItemSelected += SelectControlPlanItemsPage_ItemSelected;
			selectControlPlanItemsPage.Popped += SelectControlPlanItemsPage_Popped;

			Navigation.PushAsyncFixed(selectControlPlanItemsPage);
		}

		/// <summary>
		/// Called when item selected.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="item">The control plan item.</param>
		private void SelectControlPlanItemsPage_ItemSelected(object sender, APP_ControlPlanItem item)
		{
			// The chosen item goes straight to the caller. Closing this page is left to the
			// caller.
			Callback(item);
		}

		/// <summary>
		/// Handles the Popped event of the control plan items page.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void SelectControlPlanItemsPage_Popped(object sender, EventArgs e)
		{
			// The sender is always a SelectControlPlanItemsPage, because this handler is only
			// attached in OnItemSelected.
			var temp = (SelectControlPlanItemsPage)sender;
			temp.ItemSelected -= SelectControlPlanItemsPage_ItemSelected;
			temp.Popped -= SelectControlPlanItemsPage_Popped;
		}

		/// <summary>
		/// When overridden, allows application developers to customize behavior immediately prior to the <see cref="T:Xamarin.Forms.Page" /> becoming visible.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Clearing the selection when the page shows again lets the same plan be tapped again
			// after returning from the item page.
			SelectedItem = null;
		}

		#endregion
	}
}
