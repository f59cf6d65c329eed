/*
 * Shows the project's address book grouped under the first letter of each user's name and opens a
 * user popup when an entry is tapped. If the cached list is empty while the project configuration
 * is updating, the page shows a loading state and fills the list when CacheChanged fires.
 * DisposePage removes that subscription. Selection is cleared when the popup closes.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Controls;
using Common.DependencyServices;
using Common.Utilities;
using Common.ViewModels;
using Common.Views;
using Field.Caching;
using Field.Service;
using Field.Views.Popups;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using ItemGroup = Common.ViewModels.ViewModelSearchable<Common.Controls.ListItem>.ItemGroup;

namespace Field.Views
{
    public class AddressBookPage : SelectItemPage
    {
        private List<APP_AddressBookUser> Users => ProjectCache.Instance.ProjectConfiguration.AddressBookUsers;

        /// <summary>
        /// Null or blank names go into a group keyed by a single space; otherwise leading
        /// whitespace is dropped first, e.g. "  anna" gives "A".
        /// </summary>
        private string GetFirstLetter(string s) => string.IsNullOrWhiteSpace(s) ? " " : s.TrimStart().Substring(0, 1).ToUpper();

        public AddressBookPage() : base(L.T("Contacts"), new List<ItemGroup>())
        {
            ItemSelected += OnItemSelected;

            // Waits for the cache only when there are no users and an update is in progress; an
            // empty list with no update shows the error status at once.
            if ((!Users?.Any() ?? true) && ProjectCache.Instance.ProjectConfiguration.Updating)
            {
                UpdateStatus(true);

                ProjectCache.Instance.ProjectConfiguration.CacheChanged += ProjectConfiguration_CacheChanged;
            }
            else
            {
                UpdateListData();
            }
        }

        private void ProjectConfiguration_CacheChanged(object sender, System.EventArgs e)
        {
            UpdateStatus(false);
            UpdateListData();
        }

        private void OnItemSelected(object sender, ListItem item)
        {
            if (item == null)
            {
                return;
            }
            // Item IDs are SiteUserIDs, so this finds the tapped user, or null if the cache no
            // longer holds one with that ID.
            var page = new AddressBookUserPage(Users.FirstOrDefault(u => u.SiteUserID == item.ID));
            // The handler removes itself when the popup closes, so each popup is unsubscribed
            // once.
            page.Closed += AddressBookUserPage_OnClosed;
            Navigation.PushPopupAsync(page);
        }
        
        private void AddressBookUserPage_OnClosed(object sender, System.EventArgs e)
        {
            (sender as AddressBookUserPage).Closed -= AddressBookUserPage_OnClosed;

            // Always unselect item if success or not
            SelectedItem = null;
        }

        private void UpdateListData()
        {
            if (!Users?.Any() ?? true)
            {
                // With no users, the message depends on connectivity: online reads "No users",
                // offline reads "No internet connection".
                ShowErrorStatus(DependencyServiceFactory.AppUtils.IsInternetAvailable() ? L.T("No users") : L.T("No internet connection"));
                return;
            }

            // Each group is named by its first letter and the groups are sorted by that name;
            // users inside a group are sorted by name.
            var data = Users.GroupBy(user => GetFirstLetter(user.Name), (letter, users) => new ItemGroup(users.OrderBy(x => x.Name).Select(u => ToListItem(u)))
            {
                Name = letter
            }).OrderBy(x => x.Name).ToList();

            ViewModel.SetCollectionFromList(data);
        }

        /// <summary>
        /// Without groupAdminIDs no user is marked Administrator, and inactive users get an
        /// "invited" suffix. Examples: company "X" and admin gives "X · Administrator"; empty
        /// company and admin gives "Administrator".
        /// </summary>
        public static ListItem ToListItem(APP_AddressBookUser user, List<int> groupAdminIDs = null)
        {
            var isAdmin = groupAdminIDs != null && groupAdminIDs.Contains(user.SiteUserID);
            return new ListItem
            {
                ID = user.SiteUserID,
                Name = user.Active ? user.Name : $"{user.Name} ({L.T("invited")})",
                VerticalDetail = user.Company + (isAdmin && user.Company.Length > 0 ? " · " : "") + (isAdmin ? L.T("Administrator") : ""),
            };
        }

        protected override void DisposePage()
        {
            base.DisposePage();

            ProjectCache.Instance.ProjectConfiguration.CacheChanged -= ProjectConfiguration_CacheChanged;
        }
    }
}
