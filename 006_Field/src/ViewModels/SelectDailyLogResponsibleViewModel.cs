/*
 * Lists subordinates as work packages to choose the responsible role of a daily log. Each
 * subordinate becomes a DailyLogResponsibleItem named after its role's work package name. An item
 * is pre-checked when it matches the current role and work description. The base
 * SelectItemViewModel uses IncludeItem to filter on search and GetOrderByString to sort by name.
 */
using Common.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Common.Utilities;
using Common.Controls;
using Xamarin.Forms;
using Field.Service;
using Field.Caching;

namespace Field.ViewModels
{
	internal class SelectDailyLogResponsibleViewModel : Common.ViewModels.SelectItemViewModel
	{
		public SelectDailyLogResponsibleViewModel(List<APP_Subordinate> subordinates, int currentResponsibleRoleID, int? currentWorkDescriptionID)
		{
			PageTitle = L.T("Select work package");
			OrderBy = SortType.Name;

			var list = new ObservableCollection<ListItem>();
			// Each subordinate yields one item, including null entries, which get a null name and
			// stay unchecked.
			foreach (var s in subordinates)
			{
				list.Add(new DailyLogResponsibleItem(s, currentResponsibleRoleID, currentWorkDescriptionID));
			}

			UngroupedItems = list;
		}

		protected override bool IncludeItem(string searchString, ListItem item)
		{
			// Only the displayed name is matched against the search words.
			return CalbedexUtil.ContainsWords(searchString, new[]
													{
														item.Name
													});
		}

		protected override string GetOrderByString(ListItem item)
		{
			return item.Name;
		}
	}

	public class DailyLogResponsibleItem : ListItem
	{
		public APP_Subordinate Subordinate { get; set; }

		/// <summary>
		/// Checked needs both a role ID match and a work description match, and two null work
		/// description IDs count as equal. For example, RoleID 5 with current 5 and both work
		/// description IDs null is checked, but a current work description ID of 7 leaves it
		/// unchecked.
		/// </summary>
		public DailyLogResponsibleItem(APP_Subordinate s, int currentResponsibleRoleID, int? currentWorkDescriptionID)
		{
			Subordinate = s;

			Name = s?.Role?.WorkPackageName;

			// Get if the subordinate is currently selected.
			Checked = s?.Role?.RoleID is int i && i == currentResponsibleRoleID && s.WorkDescriptionID == currentWorkDescriptionID;
		}

		/// <summary>
		/// Builds a single small gray span with the work package name. A null subordinate or role
		/// gives a span with null text.
		/// </summary>
		public static FormattedString GetSubordinateFormattedString(APP_Subordinate s)
		{
			return new FormattedString
			{
				Spans = {
					new Span
					{
						Text = s?.Role?.WorkPackageName,
						FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
						ForegroundColor = CalbedexColors.Gray
					}
				}
			};
		}
	}
}
