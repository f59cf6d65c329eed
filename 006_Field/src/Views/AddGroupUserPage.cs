/*
 * Lets the user pick several address book users who are not yet in a group and adds them through
 * the web service. Control flows from OnItemsSelected to AddUsers. If the service reports users
 * that need licenses, ShowLicenseRequiredMessage asks whether to buy them and BuyUserLicenses
 * makes the second call. Listeners get the updated group through UserAdded, which AddUsers,
 * BuyUserLicenses or ShowLicenseRequiredMessage may raise. Each service call shows a loading popup
 * and clears SelectedItem afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Controls;
using Common.Extensions;
using Common.Utilities;
using Common.Views;
using Common.Views.Popups;
using Field.Caching;
using Field.DataProviders;
using Field.Service;
using WS = Field.Services.WS;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace Field.Views
{
    public class AddGroupUserPage : SelectItemPage
    {
        /// <summary>
        /// Raised with the group the service returns after users were added.
        /// </summary>
        public event EventHandler<APP_Group> UserAdded;

        private APP_Group Group;

        /// <summary>
        /// Read from the project cache on every access, so it reflects the cache at that moment.
        /// </summary>
        private List<APP_AddressBookUser> Users => ProjectCache.Instance.ProjectConfiguration.AddressBookUsers;

        public AddGroupUserPage(APP_Group group) : base(L.T("Select user"))
        {
            Group = group;

            // Built once from the group's members at construction, so users already in the group
            // are not offered.
            UpdateListData();

            ItemsSelected += OnItemsSelected;

            IsPresentationStyleModal = true;

            MultiSelectMode = true;

            UpdateButtons();
        }

        private void OnItemsSelected(Object sender, List<ListItem> items)
        {
            if (items == null || !items.Any())
            {
                return;
            }

            // Data holds the APP_AddressBookUser set by ToListItem; the as-cast yields null for
            // any other object.
            var usersToAdd = items.Select(item => item.Data as APP_AddressBookUser).ToList();

            AddUsers(usersToAdd);
        }

        private async void AddUsers(List<APP_AddressBookUser> usersNeedToAdd)
        {
            await Navigation.PushPopupAsyncFixed(new LoadingPopup(L.T("Adding...")));

            // Replaced only when the call succeeds; after an exception the checks below run
            // against this fresh instance.
            var addUserResult = new APP_GroupAddUserResult();
            var addAllUsersSucceeded = false;

            try
            {
                var siteUserIDs = usersNeedToAdd.Select(u => u.SiteUserID).ToList();
                addUserResult = (await WS.Field.AddGroupUsersAsync(siteUserIDs, Group.ID, Group.Type)).Value;
                // True only when the service listed no users needing a license; for example,
                // adding 3 users where 1 needs a license leaves this false.
                addAllUsersSucceeded = !addUserResult.UsersRequiredLicenses.Any();
            }
            catch (Exception ex)
            {
                if (ex.IsInternetConnectivityError())
                {
                    await DisplayAlert(L.T("No connection"), L.T("You must be online to add users."), L.T("OK"));
                }
                else
                {
                    await DisplayAlert(L.T("An error occurred"), ex.Message, L.T("OK"));
                }
            }

            // Checked before addAllUsersSucceeded, so a partial success goes through the license
            // prompt, and that prompt raises UserAdded itself for the users that were added.
            if (addUserResult.UsersRequiredLicenses?.Any() == true)
            {
                // Not awaited: ShowLicenseRequiredMessage is async void, so the loading popup
                // below is popped while the prompt is still on screen.
                ShowLicenseRequiredMessage(usersNeedToAdd, addUserResult);
            }
            else if (addAllUsersSucceeded)
            {
                UserAdded?.Invoke(this, addUserResult.Group);
            }

            await Navigation.PopPopupAsyncFixed();

            // Always unselect item if success or not
            SelectedItem = null;
        }

        /// <summary>
        /// Sends the users again through the license-buying call and raises UserAdded with the
        /// returned group; returns true only if that call did not throw.
        /// </summary>
        private async Task<bool> BuyUserLicenses(List<int> siteUserIDs)
        {
            await Navigation.PushPopupAsyncFixed(new LoadingPopup(L.T("Buying...")));

            bool addLicenseSucceeded = false;

            try
            {
                var resultGroup = await WS.Field.AddGroupUsersWithLicensesAsync(siteUserIDs, Group.ID, Group.Type);

                UserAdded?.Invoke(this, resultGroup.Value);

                addLicenseSucceeded = true;
            }
            catch (Exception ex)
            {
                // The message from the invalid-input exception becomes the alert title, with no
                // body.
                if (ex.IsInvalidUserInputException(out var errorMsg))
                {
                    await DisplayAlert(errorMsg, null, L.T("OK"));
                }
                else if (ex.IsInternetConnectivityError())
                {
                    await DisplayAlert(L.T("No connection"), L.T("You must be online to buy licenses."), L.T("OK"));
                }
                else
                {
                    await DisplayAlert(L.T("An error occurred"), ex.Message, L.T("OK"));
                }
            }

            await Navigation.PopPopupAsyncFixed();

            // Always unselect item if success or not
            SelectedItem = null;

            return addLicenseSucceeded;
        }

        private async void ShowLicenseRequiredMessage(List<APP_AddressBookUser> usersNeedToAdd, APP_GroupAddUserResult addUserResult)
        {
            // Keeps only the selected users whose SiteUserID the service listed as needing a
            // license, each prefixed with a middle dot.
            var nameList = usersNeedToAdd
                .Where(user => addUserResult.UsersRequiredLicenses.Contains(user.SiteUserID))
                .Select(u => " · " + u.Name)
                .ToList();

            var promptMessage = "";
            // A single name gets the singular wording; any other count gets the plural wording
            // with the number, e.g. 3 names gives "buy 3 additional licenses".
            if (nameList.Count == 1)
            {
                promptMessage = L.T("The following user require a license:") + "\n\n" + nameList.FirstOrDefault() + "\n\n" + L.T("Do you want to buy an extra license for the user?");
            }
            else
            {
                promptMessage = L.T("The following users require licenses:") + "\n\n" + CalbedexUtil.Join("\n", nameList) + "\n\n" + string.Format(L.T("Do you want to buy {0} additional licenses for these users."), nameList.Count);
            }

            var answer = await DisplayAlert(L.T("License required"), promptMessage, L.T("Buy license"), L.T("Cancel"));

            bool addLicenseSucceeded = false;
            if (answer)
            {
                addLicenseSucceeded = await BuyUserLicenses(addUserResult.UsersRequiredLicenses);
            }

            // Here is creating notification for succeeded added users without licenses.
            if (addUserResult.UsersRequiredLicenses.Count < usersNeedToAdd.Count && !addLicenseSucceeded)
            {
                // Example: 4 users selected, 1 needs a license, purchase declined or failed: 1 <
                // 4, so listeners still get the group from the first call. After a successful
                // purchase, BuyUserLicenses has already raised UserAdded.
                UserAdded?.Invoke(this, addUserResult.Group);
            }
        }

        private void UpdateListData()
        {
            // A null or empty address book shows an error status and leaves the list unset.
            if (!Users?.Any() ?? true)
            {
                ShowErrorStatus(L.T("No users"));
                return;
            }

            // remove users already in group
            var listData =
                Users.ToList()
                     .Where(u => Group.Users2.All(gu => gu.SiteUserID != u.SiteUserID))
                     .Select(ToListItem)
                     .ToList();

            // The filter compares SiteUserID against Group.Users2, so each item left is a user not
            // yet in the group.
            ViewModel.SetCollectionFromList(listData);
        }

        /// <summary>
        /// Data keeps the user so OnItemsSelected can recover it from the selected items.
        /// </summary>
        public static ListItem ToListItem(APP_AddressBookUser user)
        {
            return new ListItem
            {
                ID = user.SiteUserID,
                Name = user.Name,
                Data = user
            };
        }
    }
}
