/*
 * Shows a control plan's items with a search bar in one of two modes. In SelectFilter mode several
 * items can be ticked, and a toolbar button switches between "Select all" and "Deselect all" to
 * match the current selection; callers read the result through SelectedControlPlanItemIDs. In
 * SelectInspectionPoint mode a single tap is forwarded at once through ItemSelected, and attached
 * checklists are hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Controls;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using Common.ViewModels;
using Field.Controls;
using Field.Service;
using Field.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Field.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SelectControlPlanItemsPage
	{
		/// <summary>
		/// Returns an empty list rather than null when the view model has no selection.
		/// </summary>
		public List<int> SelectedControlPlanItemIDs => ViewModel.SelectedItems?.Select(item => item.ID).ToList() ?? new List<int>();
		public SelectControlPlanItemsViewModel ViewModel { get; set; }

		public event EventHandler<APP_ControlPlanItem> ItemSelected;

		SelectionMode mode;
		public enum SelectionMode { SelectInspectionPoint, SelectFilter }

		public SelectControlPlanItemsPage(int controlPlanID, string planName, List<APP_ControlPlanItem> selectedItems, SelectionMode mode)
		{
			ViewModel = new SelectControlPlanItemsViewModel(controlPlanID, planName, selectedItems);
			this.SetViewModel(ViewModel);
			InitializeComponent();
			SearchBarView.Placeholder = L.T("Search");
			SearchBarView.TextChanged += SearchTextChanged;
			SearchBarView.SearchButtonPressed += SearchButtonPressed;

			this.mode = mode;
			// Only SelectFilter turns on multi-select; any other mode gets single select.
			if (mode == SelectionMode.SelectFilter)
			{
				ControlPlan.ItemsSelected += ControlPlan_ItemsSelected;
				ControlPlan.Mode = ControlPlanListView.SelectionMode.MultiSelect;
			}
			else 
			{
				ControlPlan.ItemSelected += ControlPlan_ItemSelected;
				ControlPlan.Mode = ControlPlanListView.SelectionMode.SingleSelect;
				ControlPlan.ShowAttachedChecklist = false;
			}

			// In single-select mode SetupToolbar adds no buttons.
			SetupToolbar();
		}

		/// <summary>
		/// Rebuilds the toolbar after each selection change so the button label follows whether
		/// every item is now selected.
		/// </summary>
		void ControlPlan_ItemsSelected(object sender, List<APP_ControlPlanItem> items)
		{
			SetupToolbar();
		}

		void ControlPlan_ItemSelected(object sender, APP_ControlPlanItem item)
		{
			ItemSelected?.Invoke(this, item);
		}

		void SetupToolbar()
		{
			if (ControlPlan.Mode == ControlPlanListView.SelectionMode.MultiSelect)
			{
				// Once all items are ticked the button offers to clear them; otherwise it offers
				// to tick the rest.
				if (ControlPlan.AllItemsAreSelected)
				{
					SetToolbarItems(new[] 
					{ 
						new ExtendedToolbarItem
						{
							Order = ToolbarItemOrder.Primary,
							Text = L.T("Deselect all"),
							Command = new ClickCommand(DeselectAll)
						}
					});
				}
				else
				{
					SetToolbarItems(new[]
					{
						new ExtendedToolbarItem
						{
							Order = ToolbarItemOrder.Primary,
							Text = L.T("Select all"),
							Command = new ClickCommand(SelectAll)
						}
					});
				}
			}
		}

		void SelectAll()
		{
			ControlPlan.SelectAll();
			SetupToolbar();
		}

		void DeselectAll()
		{
			ControlPlan.DeselectAll();
			SetupToolbar();
		}

		/// <summary>
		/// Search runs again on every text change, with the whole new text.
		/// </summary>
		async void SearchTextChanged(object sender, TextChangedEventArgs args)
		{
			await ControlPlan.PerformSearch(args.NewTextValue);
		}

		/// <summary>
		/// Removes focus from the search bar when search is pressed.
		/// </summary>
		void SearchButtonPressed(object sender, EventArgs e)
		{
			(sender as SearchBar)?.Unfocus();
		}

		/// <summary>
		/// Both handlers are removed whichever mode subscribed one, and then the list view is
		/// disposed.
		/// </summary>
		protected override void DisposePage()
		{
			ControlPlan.ItemsSelected -= ControlPlan_ItemsSelected;
			ControlPlan.ItemSelected -= ControlPlan_ItemSelected;
			ControlPlan.Dispose();
		}
	}
}
