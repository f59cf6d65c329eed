using System;
using System.Collections.Generic;
using Common.Controls;
using Common.Views;
using Field.Service;
using Field.ViewModels;

namespace Field.Views
{
	public class SelectDailyLogResponsiblePage : SelectItemPage
	{
		public event EventHandler<APP_Subordinate> ItemSelected;

		/// <summary>
		/// Lists the work packages to choose from; a picked row is passed on as its subordinate.
		/// </summary>
		public SelectDailyLogResponsiblePage(List<APP_Subordinate> subordinates, int currentResponsibleRoleID, int? currentWorkDescriptionID)
			: base(new SelectDailyLogResponsibleViewModel(subordinates, currentResponsibleRoleID, currentWorkDescriptionID))
		{
			base.ItemSelected += OnItemSelected;
		}

		void OnItemSelected(object sender, ListItem listItem)
		{
			// A non-matching item type passes null as the subordinate instead of throwing.
			var subordinate = (listItem as DailyLogResponsibleItem)?.Subordinate;
			ItemSelected?.Invoke(this, subordinate);
		}
	}
}
