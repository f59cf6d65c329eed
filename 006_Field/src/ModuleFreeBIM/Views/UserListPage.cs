/*
 * Lists a project's users through the selection page base and opens a popup with a user's details
 * when one is picked. A selected item's ID is mapped back to a project user, and closing that
 * popup by its background clears the selection. Non-demo users get a toolbar button that, when
 * online, asks for an email address. It then sends an invitation under a loading popup, reloads
 * the view model and records an analytics event on success.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Controls;
using Common.DependencyServices;
using Common.Extensions;
using Common.Utilities;
using Common.Views;
using Common.Views.Popups;
using Rg.Plugins.Popup.Extensions;
using Field.Services;
using Common.Models;
using Field.ModuleFreeBIM.Views.Popups;
using Field.Views.Popups;
using Field.ViewModels;
using Xamarin.Forms;

namespace Field.ModuleFreeBIM.Views
{
    public class UserListPage : SelectItemPage
    {
        /// <summary>
        /// This casts the view model created in the constructor, so it is a UserListViewModel here.
        /// </summary>
        UserListViewModel ViewModel => base.ViewModel as UserListViewModel;

        public UserListPage() : base(new UserListViewModel(), null)
        {
            BindingContext = ViewModel;
            ItemSelected += OnItemSelected;
        }

        void OnItemSelected(object sender, ListItem item)
        {
            // A null item, such as a cleared selection, opens nothing.
            if (item == null) return;
        
            // FirstOrDefault yields null when no project user has the item's ID, and that null is
            // passed to the page as is.
            var page = new AddressBookUserPage(ViewModel.ProjectUsers.FirstOrDefault(x => x.SiteUserID == item.ID));
            page.BackgroundClicked += AddressBookUserPage_BackgroundClicked;
            Navigation.PushPopupAsync(page);
        }

        /// <summary>
        /// Unsubscribes from the sender before clearing the selection, so each pushed popup's
        /// handler runs at most once.
        /// </summary>
        void AddressBookUserPage_BackgroundClicked(object sender, EventArgs e)
        {
            (sender as AddressBookUserPage).BackgroundClicked -= AddressBookUserPage_BackgroundClicked;
            SelectedItem = null;
        }

        public override System.Collections.Generic.List<ExtendedToolbarItem> GetToolbarItems()
        {
            var items = new System.Collections.Generic.List<ExtendedToolbarItem>();
            // Demo users get an empty list and so no invite button.
            if (!UserData.IsDemoUser)
            {
                items.Add(new ExtendedToolbarItem
                {
                    Text = L.T("New"),
                    IconImageSource = "Plus.png",
                    Priority = 1,
                    Order = ToolbarItemOrder.Primary,
                    Command = new ClickCommand(ShowTextEntryPopup)
                });
            }
            return items;
        }

        void ShowTextEntryPopup()
        {
            // Connectivity is checked before the prompt opens, so offline users get an alert
            // instead of typing an address that cannot be sent.
            if (!DependencyServiceFactory.AppUtils.IsInternetAvailable())
            {
                DisplayAlert(L.T("No connection"), L.T("Make sure you have an internet connection and try again."), L.T("OK"));
                return;
            }

            // This is the maximum length passed to the prompt for the email address.
            var characterLimit = 254;
            var textAlert = new TextAlert(L.T("Invite user"), null, characterLimit, async userInput => 
            {
                // A null input skips the invitation and the analytics event.
                if (userInput != null)
                {
                    var success = await AddNewUser(userInput.Text);
                    if (success) Analytics.TrackEvent("FreeBIM", "Added user", nameof(UserListPage));
                }
            }, null)
            {
                Placeholder = L.T("Enter email address..."),
                PrimaryButton = L.T("Invite")
            };
            
            textAlert.Display();
        }

        async Task<bool> AddNewUser(string email)
        {
            // Invalid addresses return before the loading popup is pushed, so this path has
            // nothing to pop.
            if (!CalbedexUtil.IsValidEmailAddress(email))
            {
                await DisplayAlert(L.T("Please enter a valid email address."), null, L.T("OK"));
                return false;
            }

            await Navigation.PushPopupAsyncFixed(new LoadingPopup(L.T("Sending invitation...")));

            // The flag lets the loading popup be popped on both paths before returning. A throw
            // from the reload also counts as failure, even after the invite call has returned.
            var failed = false;
            try
            {
                await global::Field.Services.WS.Field.InviteFreeBimUserAsync(email);
                await ViewModel.LoadRemoteData();
            }
            catch (Exception e)
            {
                await DisplayAlert(L.T("Invitation failed"), e.Message, L.T("OK"));
                failed = true;
            }

            await Navigation.PopPopupAsyncFixed();

            return !failed;
        }
    }
}
