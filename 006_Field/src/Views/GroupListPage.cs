/*
 * Fetches the user's groups from the web service when the page is built, sorts them into ordered
 * sections by group type, and shows them as a selectable list. Choosing a group opens a GroupPage
 * for it. The list page listens to that page's UserAdded event so it can replace the stored group
 * data, and it unhooks both handlers when the page is popped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Controls;
using Common.DependencyServices;
using Common.Extensions;
using Common.Utilities;
using static Common.Utilities.CalbedexUtil;
using Common.ViewModels;
using Common.Views;
using Field.Service;
using Field.Services;
using Field.Views.Popups;

namespace Field.Views
{
	class GroupListPage : SelectItemPage
	{
		public GroupListPage()
				: base(L.T("Groups"))
		{
			LoadRemoteData();
			this.ItemSelected += OnItemSelected;
		}

		void OnItemSelected(object sender, ListItem item)
		{
			// Ignores a null item and any item whose Data is not an APP_Group.
			if (!(item?.Data as APP_Group is APP_Group nav)) {
				return;
			}
			var groupPage = new GroupPage(nav);
			groupPage.UserAdded += GroupPage_UserAdded;
			groupPage.Popped += GroupPage_Popped;
			this.Navigation.PushAsyncFixed(groupPage);
		}

		void GroupPage_Popped(object sender, EventArgs e)
		{
			var page = ((GroupPage)sender);
			// Removes both subscriptions so the popped page no longer calls back into this list
			// page.
			page.UserAdded -= GroupPage_UserAdded;
			page.Popped -= GroupPage_Popped;
		}

		void GroupPage_UserAdded(object sender, APP_Group e)
		{
			// Puts the updated group into the list item, so reopening that group shows its new
			// members.
			GetItem(e.ID).Data = e;
			AppRater.MorePageActionPerformed();
		}


		async void LoadRemoteData()
		{
			// When offline, no request is made and only the error status is shown.
			if (!DependencyServiceFactory.AppUtils.IsInternetAvailable()) {
				ShowErrorStatus(L.T("No internet connection"));
				return;
			}
			UpdateStatus(true);
			try {
				var response = await Services.WS.Field.GetGroupsAsync();
				var users = response.Value;
				SetupUI(users);
				UpdateStatus();
			} catch (Exception) {
				ShowErrorStatus();
			}
		}

		public static ListItem ToListItem(APP_Group group)
		{
			return new ListItem {
				ID = group.ID,
				Name = group.Name,
				Navigate = true,
				Data = group,
			};
		}


		void SetupUI(List<APP_Group> groupList)
		{
			// The key is the (Order, Name) tuple, so SafetyManager and Observers groups both map
			// to (1, "Field") and share one section. Sections are then sorted by Order, from 0
			// (General) to 3 (Custom groups).
			var dict = groupList
				.GroupBy(g => GetGroupNameAndOrderByType(g.Type))
				.OrderBy(i => i.Key.Order)
				.Select(x=>x.ToList())
				.ToList()
			;

			var list = new List<ViewModelSearchable<ListItem>.ItemGroup>();
			foreach (var group in dict) {
				var groupName = GetGroupNameAndOrderByType(group.First().Type).Name;
				var itemGroup = new ViewModelSearchable<ListItem>.ItemGroup(group
					.OrderBy(x => x.Type != GroupsTypeEnum.FieldAdministrator).Select(ToListItem)) {
					Name = groupName
				};

				list.Add(itemGroup);
			}

			ViewModel.OrderBy = SortType.Default;
			ViewModel.SetCollectionFromList(list);
		}


		(int Order, string Name) GetGroupNameAndOrderByType(GroupsTypeEnum type)
		{
			// Any type not listed below falls to the Custom groups section.
			switch (type) {
				case GroupsTypeEnum.Administrator:
					return (0, L.T("General"));

				case GroupsTypeEnum.SafetyManager:
				case GroupsTypeEnum.ConstructionManagement:
				case GroupsTypeEnum.Observers:
				case GroupsTypeEnum.FieldAdministrator:
					return (1, "Field");

				case GroupsTypeEnum.ProjectManager:
					return (2, "Box");

				default:
					return (3, L.T("Custom groups"));
			}
		}
	}
}
