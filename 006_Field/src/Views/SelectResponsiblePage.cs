using System;
using System.Collections.Generic;
using Common.Controls;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using Field.Service;
using Field.ViewModels;
using Xamarin.Forms;

namespace Field.Views
{
	/// <summary>
	/// Select Responsible Page
	/// </summary>
	/// <seealso cref="Common.Views.SelectItemPage" />
	public class SelectResponsiblePage : Common.Views.SelectItemPage
	{
		//---------------------------------------------------------------------------------------
		#region Members

		/// <summary>
		/// Gets the view model.
		/// </summary>
		/// <value>
		/// The view model.
		/// </value>
		private SelectResponsibleViewModel ViewModel => base.ViewModel as SelectResponsibleViewModel;

		#endregion

		//---------------------------------------------------------------------------------------
		#region Events

		/// <summary>
		/// Occurs when an item is selected.
		/// </summary>
		public event EventHandler<APP_Subordinate> ItemSelected;

		#endregion

		//---------------------------------------------------------------------------------------
		#region Constructor

		/// <summary>
		/// Lists the subordinates to choose the responsible from; the current responsible is
		/// marked. A picked row is passed on as its subordinate through ItemSelected; a row's more
		/// button offers its details.
		/// </summary>
		public SelectResponsiblePage(List<APP_Subordinate> subordinates, int currentResponsibleRoleID, int? currentWorkDescriptionID)
			: base(new SelectResponsibleViewModel(subordinates, currentResponsibleRoleID, currentWorkDescriptionID))
		{
			base.ItemSelected += OnItemSelected;
			ViewModel.Dropdown_Clicked += OnDropdownClicked;
		}

		#endregion

		//---------------------------------------------------------------------------------------
		#region User interface

		/// <summary>
		/// Handles the ItemSelected event of the ListView control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="ListItem"/> instance containing the event data.</param>
		private void OnItemSelected(object sender, ListItem listItem)
		{
			// A row that is not a ResponsibleItem gives a null subordinate, which is still passed
			// to listeners.
			var subordinate = (listItem as ResponsibleItem)?.Subordinate;

			ItemSelected?.Invoke(this, subordinate);
		}

		/// <summary>
		/// Called when dropdown button is clicked.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="responsibleItem">The <see cref="ResponsibleItem"/></param>
		private async void OnDropdownClicked(object sender, ResponsibleItem responsibleItem)
		{
			// The action sheet has a title and no destructive button. Only "Show details" leads
			// anywhere; cancelling or dismissing does nothing.
			var selectedItem = await DisplayActionSheet(null, L.T("Cancel"), null, L.T("Show details"));

			// The result is compared with the same translated text, so the label and this check
			// must use the same key.
			if (selectedItem == L.T("Show details"))
			{
				var responsibleDetailsPage = new ResponsibleDetailsPage(responsibleItem);
				await Navigation.PushAsyncFixed(responsibleDetailsPage);
			}
		}


		#endregion
	}
}
