/*
 * Lists the members of one group and opens a user popup when a member is tapped. An Add toolbar
 * button appears only when the group allows adding users. It opens a modal AddGroupUserPage; when
 * that page reports an added user, this page closes the modal, rebuilds its list from the returned
 * group and raises its own UserAdded for the list page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Controls;
using Common.Extensions;
using Common.Utilities;
using Common.ViewModels;
using Common.Views;
using Field.Service;
using Field.Views.Popups;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;




namespace Field.Views
{
	class GroupPage : SelectItemPage
	{
		public event EventHandler<APP_Group> UserAdded;

		/// <summary>
		/// Replaced by SetGroupCollection on each add, so member lookup and the toolbar use the
		/// latest group.
		/// </summary>
		APP_Group Group;

		public GroupPage(APP_Group group)
			: base(group.Name, new List<ListItem>(), null, SortType.Alphabetical)
		{
			SetGroupCollection(group);
			ItemSelected += OnItemSelected;
			UpdateButtons();
		}

		void OnItemSelected(object sender, ListItem item)
		{
			if (item is null) {
				return;
			}
			// Finds the member whose SiteUserID equals the item ID; if none matches, the popup
			// gets null.
			var page = new AddressBookUserPage(Group.Users2.FirstOrDefault(x => x.SiteUserID == item.ID));
			page.Closed += AddressBookUserPage_OnClosed;
			Navigation.PushPopupAsync(page);
		}


		void AddressBookUserPage_OnClosed(object sender, EventArgs e)
		{
			((AddressBookUserPage)sender).Closed -= AddressBookUserPage_OnClosed;
			// Clears the selection once the popup closes.
			SelectedItem = null;
		}


		public override List<ExtendedToolbarItem> GetToolbarItems()
		{
			var buttonsList = new List<ExtendedToolbarItem>();
			// A null Group or a false CanAddUsers both hide the Add button.
			if (Group?.CanAddUsers == true) {
				buttonsList.Add(new ExtendedToolbarItem {
					Text = L.T("Add"),
					IconImageSource = "Plus.png",
					Priority = 1,
					Order = ToolbarItemOrder.Primary,
					Command = new ClickCommand(AddUser)
				});
			}
			return buttonsList;
		}



		void SetGroupCollection(APP_Group group)
		{
			Group = group;
			var users = group.Users2?.Select(u => AddressBookPage.ToListItem(u, group.GroupAdminSiteUserIDs));
			ViewModel.SetCollectionFromList(users);
			UpdateStatus();
		}


		void UpdateStatus()
		{
			// A null Users2 counts as zero members and shows the "No members" text.
			ViewModel.NoData = (Group.Users2?.Count ?? 0) == 0;
			ViewModel.NoDataText = L.T("No members");

			IsBusy = false;
			ViewModel.SetStatusChanged();
		}


		async void AddUser()
		{
			var page = new AddGroupUserPage(Group);
			page.UserAdded += AddGroupUser_UserAdded;
			page.Popped += AddGroupUser_Popped;
			await Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(page));
		}

		void AddGroupUser_Popped(object sender, EventArgs e)
		{
			((AddGroupUserPage) sender).UserAdded -= AddGroupUser_UserAdded;
		}

		void AddGroupUser_UserAdded(object sender, APP_Group group)
		{
			// Closes the modal first, then shows the updated members and notifies listeners.
			Navigation.PopModalAsyncFixed(true);
			SetGroupCollection(group);
			UserAdded?.Invoke(this, group);
		}
	}
}
