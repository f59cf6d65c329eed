using System;
using Common.Controls;
using Common.Views;
using Field.Service;
using Field.ViewModels;

namespace Field.Views
{
	public class SelectDailyLogResponsiblePage : SelectItemPage
	{
		public event EventHandler<APP_Subordinate> ItemSelected;
		void OnItemSelected(object sender, ListItem listItem)
		{
			// A non-matching item type passes null as the subordinate instead of throwing.
			var subordinate = (listItem as DailyLogResponsibleItem)?.Subordinate;
			ItemSelected?.Invoke(this, subordinate);
		}
	}
}
