/*
 * Lists the user's projects from the cached product item list and opens the one tapped, raising
 * ProjectSelected with its project and sold-unit IDs. On selection, items without HasFreeBim are
 * refused in FreeBIM mode with an app-download prompt. Otherwise OpenProject parses the IDs, shows
 * a loading popup and gets the ProjectItem from UserCache. A cached item is refreshed when online
 * and used as it is when offline, while an uncached one is loaded online or refused offline. UI
 * work is sent to the main thread because loading is awaited. The add button sends demo users to
 * sign-up and shows an informational message to everyone else.
 */
using Common.DependencyServices;
using Common.Extensions;
using Common.Models;
using Common.Services;
using Common.Utilities;
using Common.Views.Popups;
using Field.Caching;
using Field.ModuleFreeBIM.Views;
using Field.Models;
using Field.Service;
using Field.Services;
using static Field.Services.WS;
using Field.Utilities;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Field.Views.Popups
{
    public class ProjectListPopupPage : ProductItemListPopupPage
    {
        static public ProjectListPopupPage Current
        {
            // Finds the first ProjectListPopupPage on the popup stack, or null when none is open.
            get => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.FirstOrDefault(x => x is ProjectListPopupPage) as ProjectListPopupPage;
        }

        /// <summary>
        /// SoldUnitID is 0 when the selected item carries no parseable sold-unit ID.
        /// </summary>
        public event EventHandler<(int ProjectID, int SoldUnitID)> ProjectSelected;

        /// <summary>
        /// Remembered so ReloadSelectedProject can open the same item again; it stays null until a
        /// project has been opened.
        /// </summary>
        ProductItem PreviouslySelectedItem;

        /// <summary>
        /// The optional IDs are passed to the base page as strings, or as null when not given.
        /// </summary>
        public ProjectListPopupPage(int? projectID = null, int? soldUnitID = null, bool autoSelectProject = false, bool loadFromCache = true)
            : base(UserCache.Instance.GetProductItemListCache(), projectID.HasValue ? projectID.ToString() : null, autoSelectProject, loadFromCache, ProductSettings.IsFreeBIM, soldUnitID?.ToString())
        {
            ViewModel.AddClicked += ViewModel_AddClicked;
            ProductItemSelected += ProductItemListPopupPage_ProductItemSelected;
        }

        async void ViewModel_AddClicked(object sender, EventArgs eventArgs)
        {
            if (UserData.IsDemoUser)
            {
                bool sure = await DisplayAlert(L.T("New Calbedex BIM Viewer project"), L.T("Sign up now to get a Calbedex BIM Viewer project – it's free!"), L.T("Sign up"), L.T("Cancel"));
                if (sure)
                {
                    // This popup is closed first so the sign-up page is pushed modally on the page
                    // underneath it.
                    await Navigation.PopPopupAsyncFixed(false);
                    var currentPage = CalbedexUtil.GetCurrentPage();
                    var signupPage = new SignupPage();

                    signupPage.Cancelled += (s1, args) =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            currentPage.Navigation.PopModalAsyncFixed(true);
                        });
                    };

                    // After sign-up the email is saved and the session is logged out, so the next
                    // login uses the new account.
                    signupPage.Completed += (o, userEmail) =>
                    {
                        UserData.Email = userEmail;
                        UserData.SaveSettings();
                        ModulesTabbedPage.LogOut();
                    };

                    await currentPage.Navigation.PushModalAsyncFixed(signupPage, true, false);
                }
            }
            else
            {
                // Non-demo users are told that projects are added elsewhere; nothing is created
                // here.
                Analytics.TrackEvent("FreeBIM", "Add project clicked", nameof(ProjectListPopupPage));
                await DisplayAlert(L.T("Create a new project"), L.T("freebim_add_project_message", "You can add a new Brightline BIM Viewer project at brightline.example using your PC."), "OK");
            }
        }

        void ProductItemListPopupPage_ProductItemSelected(object sender, ProductItem item)
        {
            // In FreeBIM mode, only items with HasFreeBim can be opened; all other cases go to
            // OpenProject.
            if (ProductSettings.IsFreeBIM && !item.HasFreeBim)
            {
                ShowFieldAppDownloadAlert();
            }
            else
            {
                OpenProject(item);
            }
        }

        async void OpenProject(ProductItem item)
        {
            // Stored before loading starts, so a reload retries the same item even if this attempt
            // fails.
            PreviouslySelectedItem = item;
            var projectID = GetProjectID(item);
            var soldUnitID = GetSoldUnitID(item);
            // A sold unit ID above zero selects the apartment loading text; otherwise the project
            // text is shown.
            ShowLoadingPopup(soldUnitID > 0 ? L.T("Loading apartment...") : L.T("Loading project..."));

            // Wait a bit so that the loading popup has time to animate
            await Task.Delay(250);

            try
            {
                var cache = UserCache.Instance.ProjectItemCache;
                // When the item is cached and the device is online, it is reloaded; if that reload
                // fails with anything but an MFA error, the cached copy is still opened.
                if (cache.TryGetProjectItem(projectID, soldUnitID, out ProjectItem projectItem))
                {
                    try
                    {
                        if (AppUtils.IsInternetAvailable)
                        {
                            projectItem = await cache.LoadProjectItemAsync(projectID, soldUnitID);
                        }
                    }
                    catch (Exception e)
                    {
                        // On an MFA error the loading popup is hidden and no project is opened.
                        if (FieldService.IsAuthenticationMFARequiredError(e))
                        {
                            MainThread.BeginInvokeOnMainThread(() => {
                                HideLoadingPopup();
                            });
                            return;
                        }
                    }
                    OnProjectSelected(projectItem, soldUnitID);
                }
                else if (!AppUtils.IsInternetAvailable)
                {
                    HideLoadingPopup();
                    await DisplayAlert(L.T("No connection"), L.T("This project has not been prepared for offline."), L.T("OK"));
                    ResetSelectedItem();
                }
                else
                {
                    // Uncached and online: the item is loaded, and any failure falls through to
                    // the outer catch.
                    projectItem = await cache.LoadProjectItemAsync(projectID, soldUnitID);
                    OnProjectSelected(projectItem, soldUnitID);
                }
            }
            catch (Exception e)
            {
                // For MFA errors only the loading popup is hidden; other errors also show a retry
                // alert and clear the selection.
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    HideLoadingPopup();
                    if (!FieldService.IsAuthenticationMFARequiredError(e))
                    {
                        await DisplayAlert(L.T("An error occurred"), L.T("Please try again."), L.T("OK"));
                        ResetSelectedItem();
                    }
                });
            }
        }

        void OnProjectSelected(ProjectItem projectItem, int soldUnitID)
        {
            // Raised on the main thread because OpenProject may still be running after an await.
            Device.BeginInvokeOnMainThread(() => ProjectSelected?.Invoke(this, (projectItem.ID, soldUnitID)));
        }

        void ShowFieldAppDownloadAlert()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The selection is cleared first so the refused item does not stay highlighted
                // whatever the user answers.
                ResetSelectedItem();

                if (await DisplayAlert(L.T("Calbedex Build project"), L.T("Thank you for using Calbedex BIM Viewer. The selected project is a Calbedex Build project and can only be opened with the Calbedex app."), L.T("Get app"), L.T("Cancel")))
                {
                    Device.OpenUri(new Uri(FieldUtilities.GetAppStoreURL(Product.Field)));
                }
            });
        }

        static int GetProjectID(ProductItem item)
        {
            return int.Parse(item.ItemId);
        }

        static int GetSoldUnitID(ProductItem item)
        {
            // For example, "12" gives 12, while null, empty or "abc" gives 0, which OpenProject
            // treats as no sold unit.
            return (int.TryParse(item.SoldUnitId, out var soldUnitID)) ? soldUnitID : 0;
        }

        void ShowLoadingPopup(string loadText)
        {
            MainThread.BeginInvokeOnMainThread(() => LoadingPopup.Show(loadText));
        }

        void HideLoadingPopup()
        {
            MainThread.BeginInvokeOnMainThread(() => LoadingPopup.Hide());
        }

        public void ReloadSelectedProject()
        {
            // Opens PreviouslySelectedItem again using the same cache and connectivity rules as
            // the first selection.
            OpenProject(PreviouslySelectedItem);
        }

        public void ResetSelectedProject()
        {
            ResetSelectedItem();
        }
    }
}
