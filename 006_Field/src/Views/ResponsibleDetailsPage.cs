/*
 * Lists the people under the subordinate role of a responsible item and opens a user popup when a
 * row is picked. The data comes from the server and is shown as searchable groups. The constructor
 * starts the async load by role ID and hooks ItemSelected. The load fills the view model with the
 * server's groups followed by one final group of individual users. Each popup's Closed handler
 * unsubscribes itself and then clears the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Controls;
using Common.DependencyServices;
using Common.Extensions;
using Common.ViewModels;
using Common.Views;
using Field.Views.Popups;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Common.Utilities;
using Field.Service;
using Field.Services;
using Field.ViewModels;
using L = Common.Utilities.L;

namespace Field.Views
{
    class ResponsibleDetailsPage:SelectItemPage
    {
        public ResponsibleDetailsPage(ResponsibleItem item):base(L.T("Details"))
        {
            // LoadRemoteData is async void, so the constructor returns before the list is filled
            // while the page shows its busy status.
            LoadRemoteData(item.Subordinate.Role.RoleID);
            ItemSelected += OnItemSelected;
        }

        private void OnItemSelected(object sender, ListItem item)
        {
            // A null item, or a row whose Data is not a user, is ignored.
            var details = item?.Data as APP_ResponsibleDetailsUser;
            if (details == null)
                return;
            AddressBookUserPage popup = new AddressBookUserPage(details);
            popup.Closed += AddressBookUserPage_OnClosed;
            Navigation.PushPopupAsync(popup);
        }

        /// <summary>
        /// The handler is attached to each popup separately, so it is removed from the closing
        /// popup before the list selection is reset.
        /// </summary>
        private void AddressBookUserPage_OnClosed(object sender, EventArgs e)
        {
            ((AddressBookUserPage)sender).Closed -= AddressBookUserPage_OnClosed;
            SelectedItem = null;
        }

        private async void LoadRemoteData(int roleID)
        {
            // Without a connection nothing is requested and only the error status is shown.
            if (!DependencyServiceFactory.AppUtils.IsInternetAvailable())
            {
                ShowErrorStatus(L.T("No internet connection"));
                return;
            }
            UpdateStatus(true);
            try
            {
                APP_ResponsibleDetails responsibleDetails=(await global::Field.Services.WS.Field.GetResponsibleDetailsAsync(roleID)).Value;
                var groups = responsibleDetails.Groups?.Select(ToItemGroup).ToList() 
                             ?? new List<ViewModelSearchable<ListItem>.ItemGroup>();
                ViewModelSearchable<ListItem>.ItemGroup usersGroup = new ViewModelSearchable<ListItem>
                    .ItemGroup(responsibleDetails.Users.Select(ToListItem))
                {
                    Name = L.T("Persons")
                };
                // The page shows "No persons" and leaves the list unset only when the users group
                // and every server group are empty; one non-empty group is enough to continue.
                if (!usersGroup.Any() && !groups.Exists((group)=>group.Any()))
                {
                    ShowErrorStatus(L.T("No persons"));
                    return;
                }
                // The persons group is appended last, so it follows the server's groups.
                groups.Add(usersGroup);
                ViewModel.SetCollectionFromList(groups);
                UpdateStatus(false);
            }
            catch (Exception e)
            {
                // Any failure, whether from the call or from mapping the result, ends in the
                // generic error status.
                ShowErrorStatus();
            }
        }


        public static ViewModelSearchable<ListItem>.ItemGroup ToItemGroup(APP_ResponsibleDetailsGroup group)
        {
            return new ViewModelSearchable<ListItem>.ItemGroup(group.Users.Select(ToListItem)) {Name = group.Name};
        }

        public static ListItem ToListItem(APP_ResponsibleDetailsUser user)
        {
            // Responsible users get a detail label and an accessory image; other users get
            // neither, and no accessory is shown.
            return new ListItem {
                Name = user.Name, 
                Data = user,
                Detail = user.IsResponsible ? L.T("Responsible") : null,
                AccessoryImage = user.IsResponsible ? "DrawingDropDown.png" : null,
                ShowAccessory = user.IsResponsible
            };
        }


    }
}
