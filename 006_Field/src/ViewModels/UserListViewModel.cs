/*
 * Loads the project's users from the web service and shows them as a grouped, searchable list,
 * administrators first and other users second. The constructor starts a load without awaiting it.
 * The pull-to-refresh command awaits that same load, so the pull indicator stays on until it
 * finishes. Demo users and offline devices get an explanatory status instead of a request.
 */
using Common.Controls;
using Common.DependencyServices;
using Common.ViewModels;
using Field.Service;
using Field.Services;
using Field.Views;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Linq;
using Common.Utilities;
using Common.Models;

namespace Field.ViewModels
{
    public class UserListViewModel : SelectItemViewModel
    {
        /// <summary>
        /// Holds the most recently fetched users and is replaced on each successful load.
        /// </summary>
        public List<APP_AddressBookUser> ProjectUsers;

        public UserListViewModel()
        {
            // Not awaited, so construction finishes before the users arrive.
            LoadRemoteData();

            IsPullToRefreshEnabled = true;
            PullToRefreshCommand = new Command(PullToRefresh);
        }

        async void PullToRefresh()
        {
            IsPullingToRefresh = true;
            await LoadRemoteData();
            IsPullingToRefresh = false;
        }

        public async System.Threading.Tasks.Task LoadRemoteData()
        {
            // The demo check comes before the connectivity check, so demo users see the demo
            // message even when offline.
            if (UserData.IsDemoUser)
            {
                ShowErrorStatus(L.T("Thank you for trying Calbedex"), L.T("This is just a demo project, but you can add as many people as you want by creating your own free project."));
                return;
            }

            if (!DependencyServiceFactory.AppUtils.IsInternetAvailable())
            {
                ShowErrorStatus(L.T("No internet connection"));
                return;
            }

            UpdateStatus(true);
            try
            {
                ProjectUsers = (await global::Field.Services.WS.Field.GetFreeBimProjectUsers2Async()).Value;

                // OrderByDescending on a bool puts true first, so project-responsible admins lead;
                // with admins A (responsible) and B (not), the group lists A then B.
                var adminsGroup = new ViewModelSearchable<ListItem>.ItemGroup(ProjectUsers.Where(x => x.IsAdmin).OrderByDescending(x => x.IsProjectResponsible).Select(u => AddressBookPage.ToListItem(u, null)))
                {
                    Name = L.T("Administrators")
                };
                // Non-admins keep the order the service returned.
                var usersGroup = new ViewModelSearchable<ListItem>.ItemGroup(ProjectUsers.Where(x => !x.IsAdmin).Select(u => AddressBookPage.ToListItem(u, null)))
                {
                    Name = L.T("Users")
                };

                List<ViewModelSearchable<ListItem>.ItemGroup> groups = new List<ViewModelSearchable<ListItem>.ItemGroup>();
                // Empty groups are left out, so a project without admins yields only the Users
                // group.
                if (adminsGroup.Any())
                    groups.Add(adminsGroup);
                if (usersGroup.Any())
                    groups.Add(usersGroup);

                SetCollectionFromList(groups);
            }
            catch
            {
                // Any exception ends here without crash reporting, including Where throwing on a
                // null user list.
                ShowErrorStatus();
            }

            // Reached after success and after the catch, but not after the early returns, which
            // never set the busy state.
            UpdateStatus(false);
        }

    }

}
