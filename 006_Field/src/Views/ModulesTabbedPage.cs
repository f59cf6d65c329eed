/*
 * Hosts the main tab bar for a selected project: it decides which tabs the project permits, builds
 * one navigation page per tab, and keeps a parallel list of FieldTab values so a tab index maps
 * back to its tab. Init and Reset set the project, rebuild the children and pick a tab, while
 * Reload rebuilds the children for the same project. While the page is shown it listens to the
 * project item cache and reacts to changes of the current project with reload prompts, a logout or
 * a reset. Static helpers reach the live instance through Application.Current.MainPage to set
 * badges, reset the page or find the current tab. The app-link section opens modal pages or
 * popups, and the authentication section uses a lock-guarded flag so only one authentication
 * prompt shows at a time.
 */
using Common.Controls;
using Common.DependencyServices;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using Common.ViewModels;
using Common.Views.Popups;
using Field.Caching;
using Field.ModuleFileStore.Caching;
using Field.ModuleFileStore.Utilities;
using Field.ModuleFileStore.Views;
using Field.ModuleFreeBIM.Views;
using Field.Models;
using Field.Service;
using Field.Utilities;
using Field.ViewModels;
using Field.Views;
using Field.Views.Popups;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using static Common.Globals;
using DependencyServiceFactory = Common.DependencyServices.DependencyServiceFactory;
using FileOfflineManager = Field.ModuleFileStore.Caching.FileOfflineManager;

namespace Field.Views
{
    /// <summary>
    /// The view of modules.
    /// </summary>
    public class ModulesTabbedPage : ExtendedTabbedPage
    {
        #region VARIABLES

        /// <summary>
        /// The enum for the desired tab.
        /// </summary>
        public enum FieldTab { Tasks, Forms, Activities, Locations, FileStore, Modules, Dashboard, FreeBimUsers, FreeBimPromotion, SoldUnitFiles }

        /// <summary>
        /// The current project.
        /// </summary>
        private ProjectItem CurrentProject;

        /// <summary>
        /// The current FieldTab.
        /// </summary>
        private FieldTab CurrentFieldTab => CurrentTabs[CurrentTab];

        /// <summary>
        /// The current AppLink
        /// </summary>
        private AppLink CurrentAppLink;

        /// <summary>
        /// Whether a project change alert is currently shown.
        /// </summary>
        private bool AlertIsAlreadyPresented;

        /// <summary>
        /// The last time the user declined to reload the project.
        /// </summary>
        private DateTime? LastAskedTime;

        /// <summary>
        /// The default folder type for file store.
        /// </summary>
        private APP_FileStoreFolderTypeEnum FileStoreDefaultFolderType
        {
            // Picks the first enabled folder type in the fixed order Files, PublishedFiles,
            // SharedFiles, VersionSet, DistributionList. With no current project every flag is
            // false.
            get
            {
                var defaultFolderType = new List<(APP_FileStoreFolderTypeEnum folderType, bool enabled)>
                {
                    (APP_FileStoreFolderTypeEnum.Files, CurrentProject?.FilesEnabled ?? false),
                    (APP_FileStoreFolderTypeEnum.PublishedFiles, CurrentProject?.PublishedFilesEnabled ?? false),
                    (APP_FileStoreFolderTypeEnum.SharedFiles, CurrentProject?.SharedFilesEnabled ?? false),
                    (APP_FileStoreFolderTypeEnum.VersionSet, CurrentProject?.VersionSetsEnabled ?? false),
                    (APP_FileStoreFolderTypeEnum.DistributionList, CurrentProject?.DistributionListsEnabled ?? false),
                }.FirstOrDefault(f => f.enabled);
                // FirstOrDefault returns the default tuple, whose enabled is false, when nothing
                // is enabled. A match always has enabled true, so it never equals default. No
                // enabled type therefore falls back to Files. Example: with only
                // PublishedFilesEnabled and SharedFilesEnabled true, the result is PublishedFiles.
                return defaultFolderType != default ? defaultFolderType.folderType : APP_FileStoreFolderTypeEnum.Files;
            }
        }

        /// <summary>
        /// The tasks page.
        /// </summary>
        private Page TasksPage
        {
            // Each read of this and the other tab page properties builds a new page, wrapped in a
            // fresh ExtendedNavigationPage with the tab's title and icon.
            get
            {
                var navPage = new ExtendedNavigationPage(new TaskFoldersPage())
                {
                    Title = ModulesUtilities.TabName(FieldTab.Tasks, useDefaultTitle: false),
                    Icon = (FileImageSource)ModulesUtilities.TabIcon(FieldTab.Tasks),
                };

                return navPage;
            }
        }

        /// <summary>
        /// The activities page.
        /// </summary>
        private Page ActivitiesPage
        {
            get
            {
                var navPage = new ExtendedNavigationPage(new ActivityListPage())
                {
                    Title = ModulesUtilities.TabName(FieldTab.Activities, useDefaultTitle: false),
                    Icon = (FileImageSource)ModulesUtilities.TabIcon(FieldTab.Activities),
                };

                return navPage;
            }
        }

        /// <summary>
        /// The checklists page.
        /// </summary>
        private Page ChecklistsPage
        {
            get
            {
                var navPage = new ExtendedNavigationPage(new ChecklistFoldersPage())
                {
                    Title = ModulesUtilities.TabName(FieldTab.Forms, useDefaultTitle: false),
                    Icon = (FileImageSource)ModulesUtilities.TabIcon(FieldTab.Forms),
                };

                return navPage;
            }
        }

        /// <summary>
        /// The file store page.
        /// </summary>
        private Page FileStorePage
        {
            get
            {
                // The root folder page opens on FileStoreDefaultFolderType, evaluated against
                // CurrentProject at the moment the tab is built.
                var navPage = new ExtendedNavigationPage(new FolderPage(FileStoreDefaultFolderType))
                {
                    Title = ModulesUtilities.TabName(FieldTab.FileStore, useDefaultTitle: false),
                    Icon = (FileImageSource)ModulesUtilities.TabIcon(FieldTab.FileStore),
                };

                return navPage;
            }
        }

        /// <summary>
        /// The files page for sold unit projects.
        /// </summary>
        private Page SoldUnitFilesPage
        {
            get
            {
                var navPage = new ExtendedNavigationPage(new SoldUnitFilesPage())
                {
                    Title = ModulesUtilities.TabName(FieldTab.SoldUnitFiles, useDefaultTitle: false),
                    Icon = (FileImageSource)ModulesUtilities.TabIcon(FieldTab.SoldUnitFiles),
                };

                return navPage;
            }
        }

        /// <summary>
        /// The modules page.
        /// </summary>
        private Page ModulesPage
        {
            get
            {
                // MorePage receives the current project, so SetProject must have run before this
                // tab is built.
                var navPage = new ExtendedNavigationPage(new MorePage(CurrentProject))
                {
                    Title = ModulesUtilities.TabName(FieldTab.Modules, useDefaultTitle: false),
                    Icon = (FileImageSource)ModulesUtilities.TabIcon(FieldTab.Modules),
                };

                return navPage;
            }
        }

        /// <summary>
        /// The dashboard page.
        /// </summary>
        private Page DashboardPage
        {
            get
            {
                var navPage = new ExtendedNavigationPage(new DashboardPage())
                {
                    Title = ModulesUtilities.TabName(FieldTab.Dashboard, useDefaultTitle: false),
                    Icon = (FileImageSource)ModulesUtilities.TabIcon(FieldTab.Dashboard),
                };

                return navPage;
            }
        }

        /// <summary>
        /// The drawing page.
        /// </summary>
        private Page DrawingPage
        {
            get
            {
                DrawingPage drawingPage;
                // CurrentProject is read without a null check, so this getter requires SetProject
                // to have run.
                if (CurrentProject.HasModuleFreeBim)
                {
                    // The Bim data of the project cache is updated, and the selection taken from
                    // the cached settings, only for FreeBim projects.
                    ProjectCache.Instance.Bim.Update(true, true);
                    drawingPage = new DrawingPage(BimSelection.From(ProjectCache.Instance.Settings), Mode.FreeBim);
                }
                else
                {
                    // Non-FreeBim projects get a drawing page in ViewRegistrations mode with no
                    // BIM selection.
                    drawingPage = new DrawingPage(mode: Mode.ViewRegistrations);
                }

                var navPage = new ExtendedNavigationPage(drawingPage)
                {
                    Title = ModulesUtilities.TabName(FieldTab.Locations, useDefaultTitle: false),
                    Icon = (FileImageSource)ModulesUtilities.TabIcon(FieldTab.Locations),
                };

                return navPage;
            }
        }

        /// <summary>
        /// The freebim users page.
        /// </summary>
        private Page FreeBimUsersPage
        {
            get
            {
                var navPage = new ExtendedNavigationPage(new UserListPage())
                {
                    Title = ModulesUtilities.TabName(FieldTab.FreeBimUsers, useDefaultTitle: false),
                    Icon = (FileImageSource)ModulesUtilities.TabIcon(FieldTab.FreeBimUsers),
                };

                return navPage;
            }
        }

        /// <summary>
        /// The freebim promotion page.
        /// </summary>
        private Page FreeBimPromotionPage
        {
            get
            {
                // Unlike the other tabs, this page is used directly rather than wrapped in an
                // ExtendedNavigationPage.
                var navPage = new UpgradePage
                {
                    Title = ModulesUtilities.TabName(FieldTab.FreeBimPromotion, useDefaultTitle: false),
                    Icon = (FileImageSource)ModulesUtilities.TabIcon(FieldTab.FreeBimPromotion),
                } as Page;

                return navPage;
            }
        }

        /// <summary>
        /// The current list of tabs.
        /// </summary>
        private List<FieldTab> CurrentTabs = new List<FieldTab>();
        #endregion VARIABLES

        #region INIT
        /// <summary>
        /// currentTab selects the starting tab, falling back to the first permitted one.
        /// currentAppLink is held until OnAppearing processes it.
        /// </summary>
        public ModulesTabbedPage(FieldTab? currentTab, ProjectItem project, AppLink currentAppLink)
        {
            DefaultTabIndex = 0;

            CurrentAppLink = currentAppLink;

            // Init needs a non-null project, because SetProject and the tab rules dereference it.
            Init(currentTab, project);

            // Clean up Box document file temp dir
            Common.Models.DocumentFileUtilities.CleanUpDocumentFileTempDirectory();
        }

        /// <summary>
        /// Disposes the tab pages first, then drops the project cache subscription.
        /// </summary>
        public void Dispose()
        {
            // Dispose all the children
            DisposeChildren();

            DetachEventhandlers();
        }


        protected override void OnCurrentPageChanged()
        {
            // After the base handling, every tab switch retries unsent outboxes and pending
            // offline downloads.
            base.OnCurrentPageChanged();

            // Try to fire outboxes that have not been fired yet
            RegistrationUtilities.FireAllOutboxes();

            // Try to fire offline downloads
            FileOfflineManager.Instance.Fire();
        }

        /// <summary>
        /// When the current tab holds a drawing page that can release GPU buffers, the switch is
        /// refused for now and the buffers are disposed asynchronously. The requested tab is then
        /// selected by index on the main thread. ContinueWith runs whether disposal completed or
        /// faulted, so the switch still follows a failed disposal.
        /// </summary>
        public override bool ShouldSelectTab(int newTabIndex)
        {
            if (ModulesUtilities.FindDrawingPage(CurrentPage)?.CanDisposeGPUBuffers == true)
            {
                ModulesUtilities.FindDrawingPage(CurrentPage)?.DisposeGPUBuffers().ContinueWith(t =>
                {
                    Device.BeginInvokeOnMainThread(() => SetCurrentPage(newTabIndex));
                });

                // Returning false keeps the current tab until the continuation calls
                // SetCurrentPage.
                return false;
            }

            return true;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // The subscription is attached here and removed in OnDisappearing, so cache changes
            // are handled only while the page is shown.
            AttachEventhandlers();

            // The link is passed as an argument before the field is cleared, so the delayed
            // handler still receives it. A later appearance passes null, which HandleApplink
            // ignores.
            HandleApplinkDelayed(CurrentAppLink);

            CurrentAppLink = null;

            AppUtils.CheckOSVersionCompability();
        }

        protected override void OnDisappearing()
        {
            // Detaching before base.OnDisappearing stops project cache prompts once the page
            // leaves the screen.
            DetachEventhandlers();

            base.OnDisappearing();
        }

        private void AttachEventhandlers()
        {
            UserCache.Instance.ProjectItemCache.CacheChanged += ProjectItemCacheChanged;
        }

        private void DetachEventhandlers()
        {
            UserCache.Instance.ProjectItemCache.CacheChanged -= ProjectItemCacheChanged;
        }

        private void ProjectItemCacheChanged(object sender, EventArgs e)
        {
            // Cache change events are forwarded to the main thread, because ProjectCacheChanged
            // shows alerts and rebuilds tabs.
            Device.BeginInvokeOnMainThread(ProjectCacheChanged);
        }

        /// <summary>
        /// Initializes instance variables and pages.
        /// </summary>
        private void Init(FieldTab? currentFieldTab, ProjectItem project)
        {
            // Reset to allow to check for recovered registrations
            DataRecovery.HasCheckedRecovery = false;

            // Dispose Children
            DisposeChildren();

            // SetProject must come before SetTabs, because the tab permissions and page getters
            // read CurrentProject.
            SetProject(project);

            // SetTabs replaces CurrentTabs, and the tab index lookup in SetCurrentTab depends on
            // that new list.
            SetTabs();

            // Set current tab
            SetCurrentTab(currentFieldTab);

            // Badge and cache updates run on background tasks, so Init returns without waiting for
            // them.
            SetTabBadges();

            UpdateCaches();

            // Set up push notification handling
            FieldPushNotifications.Start();
        }

        /// <summary>
        /// Resets the tabs.
        /// </summary>
        internal void Reset(bool setToHomeTab = false)
        {
            // Reset proceeds only when the project stored in UserData is found in the project item
            // cache. Otherwise the project and tabs are left unchanged.
            var hasProject = TryGetProjectFromCache(out var project);

            if (hasProject)
            {
                // The cache subscription is dropped while Init rebuilds the project and tabs, then
                // restored.
                DetachEventhandlers();

                // The tab is captured before Init because CurrentFieldTab reads CurrentTabs, which
                // Init replaces.
                var currentTab = CurrentFieldTab;

                if (setToHomeTab)
                {
                    // Dashboard is not built for FreeBim projects, so those use Locations as the
                    // home tab.
                    currentTab = project.HasModuleFreeBim ? FieldTab.Locations : FieldTab.Dashboard;
                }

                Init(currentTab, project);

                AttachEventhandlers();
            }
        }

        /// <summary>
        /// Recreates all the view models of the children.
        /// </summary>
        internal void Reload()
        {
            // Dispose Children
            DisposeChildren();

            // Update current tab
            var tab = CurrentFieldTab;

            // Recreate children
            SetTabs();

            // Set current tab
            SetCurrentTab(tab);
        }
        #endregion INIT

        #region PUBLIC METHODS
        /// <summary>
        /// Each ID defaults to the one stored in UserData. On success, the found project's ID and
        /// the sold unit ID are written back to UserData. Example: TryGetProjectFromCache(out p,
        /// 12) keeps UserData.SoldUnitID and, if project 12 is cached for it, makes 12 the stored
        /// project.
        /// </summary>
        public static bool TryGetProjectFromCache(out ProjectItem project, int? projectID = null, int? soldUnitID = null)
        {
            var currentProjectID = projectID ?? UserData.ProjectID;
            var currentSoldUnitID = soldUnitID ?? UserData.SoldUnitID;

            if (UserCache.Instance.ProjectItemCache.TryGetProjectItem(currentProjectID, currentSoldUnitID, out project))
            {
                UserData.SetProject(project.ID, currentSoldUnitID);
                return true;
            }

            return false;
        }

        private void SetBadge(FieldTab fieldTab, int? badgeCount)
        {
            // A tab that is not in CurrentTabs is silently ignored, and a null count is passed on
            // as null badge text.
            if (TryGetTabIndex(fieldTab, out int tabIndex))
            {
                SetBadge(tabIndex, badgeCount?.ToString());
            }
        }

        public void SetCurrentTab(FieldTab? fieldTab)
        {
            // A null or unpermitted tab selects index 0, the first permitted tab in SetTabs order.
            if (!TryGetTabIndex(fieldTab, out int tabIndex))
            {
                tabIndex = 0;
            }

            SetCurrentPage(tabIndex);
        }

        /// <summary>
        /// Set the tabs in the tab bar.
        /// </summary>
        private void SetTabs()
        {
            // This array fixes the tab bar order. Tasks, Forms and Activities are not in it, so
            // their page getters are not reached from here.
            var allFieldTabs = new FieldTab[] { FieldTab.Dashboard, FieldTab.Locations, FieldTab.FreeBimPromotion, FieldTab.FreeBimUsers, FieldTab.FileStore, FieldTab.SoldUnitFiles, FieldTab.Modules };
            var pages = new List<Page>();
            var permittedFieldTabs = new List<FieldTab>();

            foreach (var fieldTab in allFieldTabs)
            {
                // Each page and its tab value are added in the same step, so CurrentTabs stays
                // index-aligned with the children and bar index i maps to CurrentTabs[i]. Example:
                // a FreeBim project on iOS without FileStore or a sold unit yields Locations,
                // FreeBimUsers, Modules, so index 2 is Modules.
                var pageIfPermissible = GetPageIfPermissible(fieldTab);
                if (pageIfPermissible != null)
                {
                    pages.Add(pageIfPermissible);
                    permittedFieldTabs.Add(fieldTab);
                }
            }

            CurrentTabs = permittedFieldTabs;
            SetChildren(pages);
        }

        /// <summary>
        /// Get the page for a field tab if permissable.
        /// </summary>
        private Page GetPageIfPermissible(FieldTab fieldTab)
        {
            // Returns null for a tab the project does not permit. Only the getter of a permitted
            // tab is evaluated, so pages for hidden tabs are never constructed.
            Page page = null;

            switch (fieldTab)
            {
                case FieldTab.Tasks:
                    if (CurrentProject.Modules.Contains(CalbedexFieldModuleEnum.Field))
                    {
                        page = TasksPage; 
                    }
                    break;
                case FieldTab.Activities:
                    if (!CurrentProject.HasModuleFreeBim)
                    {
                        page = ActivitiesPage; 
                    }
                    break;
                case FieldTab.Forms:
                    if (CurrentProject.FormsEnabled)
                    {
                        page = ChecklistsPage; 
                    }
                    break;
                case FieldTab.Locations:
                    // Locations and Modules have no permission check and appear for every project.
                    page = DrawingPage;
                    break;
                case FieldTab.FreeBimUsers:
                    if (CurrentProject.HasModuleFreeBim)
                    {
                        page = FreeBimUsersPage;
                    }
                    break;
                case FieldTab.FreeBimPromotion:
                    // The promotion tab needs both Android and a FreeBim or punchlist project.
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        if (CurrentProject.HasModuleFreeBim || CurrentProject.IsFieldPunchlist)
                        {
                            page = FreeBimPromotionPage;
                        }
                    }
                    break;
                case FieldTab.FileStore:
                    if (CurrentProject.Modules.Contains(CalbedexFieldModuleEnum.FileStore))
                    {
                        page = FileStorePage; 
                    }
                    break;
                case FieldTab.SoldUnitFiles:
                    if (CurrentProject.IsSoldUnitProject)
                    {
                        page = SoldUnitFilesPage;
                    }
                    break;
                case FieldTab.Modules:
                    page = ModulesPage;
                    break;
                case FieldTab.Dashboard:
                    if (!CurrentProject.HasModuleFreeBim)
                    {
                        page = DashboardPage;
                    }
                    break;
                default:
                    // Every declared FieldTab has a case, so this is reached only for a value cast
                    // from an undefined number.
                    throw new ArgumentOutOfRangeException(nameof(fieldTab), fieldTab, null);
            }

            return page;
        }

        /// <summary>
        /// Set the badges on the various tabs.
        /// </summary>
        private static void SetTabBadges()
        {
            // The badge count is computed on a thread-pool task, off the caller's thread.
            Task.Run(() =>
            {
	            UpdateModuleTabBadge();
			});
        }

        /// <summary>
        /// The badge shows the outboxes plus one when a phone number is required, and zero is
        /// turned into null. Example: with no argument, a total of 2 outboxes and ShowPhoneRequired
        /// true, the badge shows 3. With 0 outboxes and no phone requirement, it is cleared.
        /// </summary>
        public static void UpdateModuleTabBadge(int? outboxCount = null)
        {
            // An explicit outboxCount wins. Otherwise the total count is used, and a null total
            // counts as 0.
            var outboxes = outboxCount ?? RegistrationUtilities.GetTotalOutboxCount() ?? 0;
            var showPhoneRequired = FieldUtilities.ShowPhoneRequired ? 1 : 0;
            var outboxesCount = outboxes + showPhoneRequired;

            SetModuleBadge(FieldTab.Modules, outboxesCount > 0 ? outboxesCount : (int?)null);

            // The outbox notification is cleared at zero outboxes, even while the phone-required
            // badge still shows 1.
            if (outboxes == 0)
            {
                FieldPushNotifications.ClearScheduledOrDeliveredOutboxNotification();
            }
        }

        /// <summary>
        /// Update project cache and tasks cache.
        /// </summary>
        private void UpdateCaches()
        {
            // CurrentProject is read when the task runs, not when it is queued. The project
            // current at that moment decides whether offline files are fired.
            Task.Run(() =>
            {
                // Try to fire outboxes that have not been fired yet
                RegistrationUtilities.FireAllOutboxes();

                // Update project cache
                ProjectCache.Instance.UpdateCaches();

                // Update file offline manager
                if (CurrentProject.Modules.Contains(CalbedexFieldModuleEnum.FileStore))
                {
                    FileOfflineManager.Instance.Fire();
                }
            });
        }

        /// <summary>
        /// Set the current project
        /// </summary>
        private void SetProject(ProjectItem project)
        {
            // CurrentProject is assigned first because every later call here reads it.
            CurrentProject = project;
            // The project cache is pointed at this project, the stored sold unit and the stored
            // endpoint before any tab page is built.
            ProjectCache.SetProject(UserData.Email, CurrentProject.ID, UserData.SoldUnitID, CurrentProject.SiteRightsID, UserData.EndPoint, CurrentProject.ServiceBaseUrl);

            CrashReportingUtilities.UpdateInfo(CurrentProject.Name);

            // Demo users always get the device language. Other users get the preferred language
            // for the project's LanguageID.
            if (UserData.IsDemoUser)
            {
                FieldLanguageUtilities.LoadLanguageForDevice();
            }
            else
            {
                FieldLanguageUtilities.LoadLanguage(FieldLanguageUtilities.GetPreferredLanguage(CurrentProject.LanguageID));
            }
        }
        #endregion PUBLIC METHODS

        #region EVENTHANDLERS

        #region ProjectItemCache.CacheChanged
        /// <summary>
        /// Reacts only to changes of the project already shown, and the first matching case wins.
        /// The order is a blocked project, then a FreeBim package switch, then a single reload
        /// prompt whose text reflects the first change found; that last prompt is skipped if the
        /// user chose Later within five minutes. The tracking setting is refreshed independently of
        /// any alert.
        /// </summary>
        private async void ProjectCacheChanged()
        {
            var oldProject = CurrentProject;
            var newProject = UserCache.Instance.ProjectItemCache.CurrentProject;

            // A missing current project makes the ID comparison fail and return, so oldProject is
            // non-null below. The flag stops a second alert while one is still awaited.
            if (AlertIsAlreadyPresented || newProject == null || newProject.ID != oldProject?.ID)
                return;

            // The flag is cleared at the end of the method, after every awaited alert has closed.
            AlertIsAlreadyPresented = true;
            // Example of the quiet period after Later: declined at 10:00, a change at 10:03 is 3
            // minutes and gives no prompt, while one at 10:06 does. It does not suppress the
            // blocked or FreeBim alerts.
            var askedTooRecently = LastAskedTime != null && (DateTime.Now - (DateTime)LastAskedTime).TotalMinutes < 5;
            var boxRightsChanged = newProject.Modules.Contains(CalbedexFieldModuleEnum.FileStore) != oldProject.Modules.Contains(CalbedexFieldModuleEnum.FileStore);
            // Demo users never trigger a language prompt, since their language comes from the
            // device.
            var projectLanguageChanged = !UserData.IsDemoUser && !String.Equals(Language.LanguageID, FieldLanguageUtilities.GetPreferredLanguage(newProject.LanguageID), StringComparison.OrdinalIgnoreCase);
            var freeBimPackageChanged = oldProject.HasModuleFreeBim != newProject.HasModuleFreeBim;
            var boxUploadAccessChanged = oldProject.CanUploadBoxFiles != newProject.CanUploadBoxFiles;
            var boxStageChanged = oldProject.BimDrawingAreaID != newProject.BimDrawingAreaID || oldProject.BimTag != newProject.BimTag;
            var trackUserChanged = oldProject.DalsavexDownSampleRatePercent != newProject.DalsavexDownSampleRatePercent;
            var deviceGraphicsSupportChanged = HasDeviceGraphicsSupportChanged(oldProject, newProject);

            if (trackUserChanged)
            {
                // This will update TrackUser based on the new DalsavexDownSampleRatePercent received
                FieldAnalytics.SetTrackUser(true);
            }

            // Super admins get an OK button and keep the project. Everyone else is logged out
            // after dismissing the alert.
            if (newProject.Blocked)
            {
                var currentPage = CurrentPage;

                var message = L.T("Please contact your administrator for more information.");
                if (UserData.IsSuperAdmin)
                {
                    message += "\n\n" + L.T("You can open the project because you are super admin.");
                }

                var button = UserData.IsSuperAdmin ? L.T("OK") : L.T("Log out");
                await currentPage.DisplayAlert(L.T("Project has been closed"), message, button);

                if (!UserData.IsSuperAdmin)
                {
                    LogOut();
                }
            }
            else if (freeBimPackageChanged)
            {
                var currentPage = CurrentPage;
                // This alert has a single button, so the project is always reset once it closes.
                await currentPage.DisplayAlert(L.T("This project has been upgraded to a Calbedex Field project"), L.T("Refresh will reload the project."), L.T("Refresh"));
                Reset();
            }
            else if (!askedTooRecently)
            {
                // Only one message is shown, chosen in this order: Box rights, language, Box stage
                // or upload access, then graphics support. With none of these changed, nothing is
                // asked.
                string message = null;
                if (boxRightsChanged)
                {
                    message = L.T("Your rights to Box files have changed");
                }
                else if (projectLanguageChanged)
                {
                    message = L.T("The language of this project has changed");
                }
                else if (boxStageChanged || boxUploadAccessChanged)
                {
                    message = L.T("The Box configuration has changed");
                }
                else if (deviceGraphicsSupportChanged)
                {
                    message = L.T("Project configuration has changed");
                }

                if (message != null)
                {
                    var didAcceptReload = await CurrentPage.DisplayAlert(message, L.T("Refresh will reload the project. Any unsaved changes are lost."), L.T("Refresh"), L.T("Later"));
                    if (didAcceptReload)
                    {
                        // Box state is reset for the old project ID, before the reload, only when
                        // the stage itself changed.
                        if (boxStageChanged)
                        {
                            FileStoreUtilities.ResetBox(oldProject.ID);
                        }

                        Reset();
                    }
                    else
                    {
                        // Declining starts the five-minute quiet period for the non-critical
                        // prompts.
                        LastAskedTime = DateTime.Now;
                    }
                }
            }

            AlertIsAlreadyPresented = false;
        }
        #endregion ProjectItemCache.CacheChanged

        #region Menu
        /// <summary>
        /// Static badge access works only when MainPage is a ModulesTabbedPage; otherwise the call
        /// does nothing.
        /// </summary>
        public static void SetModuleBadge(FieldTab fieldTab, int? badgeCount)
        {
            (Application.Current.MainPage as ModulesTabbedPage)?.SetBadge(fieldTab, badgeCount);
        }

        /// <summary>
        /// Static handlers are attached to the popup. Both handlers detach both, so whichever fires
        /// first leaves no subscription behind.
        /// </summary>
        public static void ShowProjectListPage(Page senderPage)
        {
            var projectListPage = new ProjectListPopupPage(UserData.ProjectID, UserData.SoldUnitID);
            projectListPage.ProjectSelected += OnProjectSelected;
            projectListPage.PageClosed += OnProjectPageClosed;
            senderPage.Navigation.PushPopupAsyncFixed(projectListPage, true);
        }

        public static void LogOut()
        {
            ((App)Application.Current).LogOut();
        }
        #endregion Menu

        #region Reload ModulesTabbedPage
        /// <summary>
        /// Like the other static helpers, this does nothing when MainPage is not a
        /// ModulesTabbedPage.
        /// </summary>
        public static void ResetModulesTabbedPage(bool setToHomeTab = false)
        {
            (Application.Current.MainPage as ModulesTabbedPage)?.Reset(setToHomeTab);
        }

        public static void ReloadModulesTabbedPage()
        {
            (Application.Current.MainPage as ModulesTabbedPage)?.Reload();
        }

        /// <summary>
        /// Gets the current tabbed page in the main window
        /// </summary>
        public static bool TryGetCurrentTabbedPageAs<T>(out T page) where T : ExtendedContentPage
        {
            // Succeeds only when the current tab is an ExtendedNavigationPage whose current page
            // is a T.
            page = (((Application.Current.MainPage as ModulesTabbedPage)?.CurrentPage as ExtendedNavigationPage)?.CurrentPage) as T;

            return page != null;
        }
        #endregion Reload ModulesTabbedPage

        #region Project selected
        private static void OnProjectSelected(object sender, (int selectedProjectID, int selectedSoldUnitID) projectIDs)
        {
            var page = (ProjectListPopupPage)sender;
            page.ProjectSelected -= OnProjectSelected;
            page.PageClosed -= OnProjectPageClosed;

            // UserData must hold the new IDs before the reset, because Reset reads them through
            // TryGetProjectFromCache. Passing true opens the new project on its home tab.
            UserData.SetProject(projectIDs.selectedProjectID, projectIDs.selectedSoldUnitID);

            // ProjectListPopupPage is also used on the login page where there is no ModulesTabbedPage
            page.Navigation.PopAllPopupAsyncFixed();
            ResetModulesTabbedPage(true);
        }
        #endregion Project selected

        #region Project page closed (cancel)
        private static void OnProjectPageClosed(object sender, EventArgs e)
        {
            var page = (ProjectListPopupPage)sender;
            page.ProjectSelected -= OnProjectSelected;
            page.PageClosed -= OnProjectPageClosed;
        }
        #endregion Project page closed (cancel)
        #endregion EVENTHANDLERS

        #region RANDOM METHODS

        /// <summary>
        /// Returns -1 and false for null or for a tab not in the current permitted list.
        /// </summary>
        private bool TryGetTabIndex(FieldTab? fieldTab, out int tabIndex)
        {
            if (fieldTab == null || CurrentTabs.Contains(fieldTab.Value) == false)
            {
                tabIndex = -1;
                return false;
            }
            else
            {
                tabIndex = CurrentTabs.IndexOf(fieldTab.Value);
                return true;
            }
        }

        /// <summary>
        /// Returns true if HasDC2Support or HasVulkanSupport is changed for the device.
        /// </summary>
        private bool HasDeviceGraphicsSupportChanged(ProjectItem oldProject, ProjectItem newProject)
        {
	        // The Lazy is created once and shared by both checks, and it is read only when the
	        // earlier conditions of a check are true.
	        var getCurrentTabDrawingPages = new Lazy<IEnumerable<DrawingPage>>(() => this.Children.Select(p => ModulesUtilities.FindDrawingPage(p)));

			// Counts as changed only when IsDC2UserEnabled is null, the two unsupported-hardware
			// lists give different answers for this device, and some tab's drawing page currently
			// uses DC2.
			var dc2Changed =
		        DC2Utilities.IsDC2UserEnabled == null &&
		        DC2Utilities.IsSupportedDevice(newProject.UnsupportedDC2HardwareList) != DC2Utilities.IsSupportedDevice(oldProject.UnsupportedDC2HardwareList) &&
		        getCurrentTabDrawingPages.Value.Any(drawingPage => drawingPage?.IsUsingDC2 == true);

	        // Follows the same rule for Vulkan, except that the project lists supported hardware
	        // rather than unsupported hardware.
	        var vulkanChanged =
				VulkanUtilities.IsVulkanUserEnabled == null &&
                VulkanUtilities.IsSupportedDevice(newProject.SupportedVulkanHardwareList) != VulkanUtilities.IsSupportedDevice(oldProject.SupportedVulkanHardwareList) &&
	            getCurrentTabDrawingPages.Value.Any(drawingPage => drawingPage?.IsUsingVulkan == true);

	        return dc2Changed || vulkanChanged;
        }
		#endregion RANDOM METHODS

		#region APP LINK HANDLING
		/// <summary>
		/// Android waits 500 ms and other platforms 250 ms before the link is handled on the main
		/// thread.
		/// </summary>
		public async void HandleApplinkDelayed(AppLink appLink)
		{
            // Delay to avoid race codition
            await Task.Delay(Device.RuntimePlatform == Device.Android ? 500 : 250);

            Device.BeginInvokeOnMainThread(() => HandleApplink(appLink));
		}

        private async void HandleApplink(AppLink appLink)
        {
            // Null links and links whose project cannot be opened are ignored, without analytics.
            if (appLink == null || !App.CanOpenCurrentProjectForAppLink(appLink))
            {
                return;
            }

            Page page = null;

            // Most cases only build a page, which is shown modally after the switch. The
            // announcement case pushes its popup directly, and the cases that alert, skip or do
            // nothing leave page null, so no modal opens. OpenTask and OpenActivity cast ItemID
            // and most other cases read ItemID.Value, so those link types require an item ID.
            switch (appLink.Type)
            {
                case AppLinkTypeEnum.OpenTask:
                    var reportPage = new ReportPage(new ReportViewModel((int)appLink.ItemID) { IsModal = true });
                    // Handlers attached here are removed in the matching Popped handler.
                    reportPage.OKClicked += ReportPage_OKClicked;
                    reportPage.Popped += ReportPage_OnPopped;
                    page = reportPage;
                    break;

                case AppLinkTypeEnum.OpenChecklist:
                    // The third argument is true when no internet connection is available.
                    var checklistPage = new ComposeChecklistPage(appLink.ItemID.Value, null, !DependencyServiceFactory.AppUtils.IsInternetAvailable(), false);
                    page = checklistPage;
                    break;

                case AppLinkTypeEnum.OpenAsset:
                    page = new FileInfoPage(appLink.ItemID.Value, usesDeprecatedUploadID: true);
                    break;

                case AppLinkTypeEnum.OpenAsset2:
                    page = new FileInfoPage(appLink.ItemID.Value, usesDeprecatedUploadID: false);
                    break;

                case AppLinkTypeEnum.OpenDrawing:
                    page = new DrawingPage(new TaskFilter(), appLink.ItemID.Value, true, false, null, true);
                    break;

                case AppLinkTypeEnum.OpenFile:
                    // OpenFile is refused with an alert when the project lacks FileStore or has
                    // approval flows enabled.
                    if (!CurrentProject.Modules.Contains(CalbedexFieldModuleEnum.FileStore))
                    {
                        await DisplayAlert(L.T("The selected project does not have Calbedex Box"), 
                                           null,
                                           L.T("OK"));
                        break;
                    }

                    if (CurrentProject.ApprovalFlowEnabled)
                    {
                        await DisplayAlert(L.T("Could not upload file"),
                                           L.T("The project has approval flows enabled which is currently not supported by the app."),
                                           L.T("OK"));
                        break;
                    }

                    // The file URL is URL-decoded before the upload page receives it.
                    var fileUrl = System.Web.HttpUtility.UrlDecode(appLink.FileUrl);
                    page = new UploadFilePage(fileUrl);
                    break;

                case AppLinkTypeEnum.OpenPreferences:
                    var editUserProfilePage = new EditUserProfilePage();
                    editUserProfilePage.Saved += EditUserProfilePage_OnSaved;
                    editUserProfilePage.Popped += EditUserProfilePage_OnPopped;
                    page = editUserProfilePage;
                    break;

                case AppLinkTypeEnum.OpenOutbox:
                    page = new OutboxPage(isOutboxModal: true);
                    break;

                case AppLinkTypeEnum.OpenAnnouncement:
                    var announcementPage = new AnnouncementDetailsPage(appLink.ItemID.Value);
                    await this.Navigation.PushPopupAsyncFixed(announcementPage, true);
                    break;

                case AppLinkTypeEnum.OpenActivity:
                    var activityPage = new ActivityPage((int)appLink.ItemID, null, true);
                    activityPage.OKClicked += ActivityPage_OKClicked;
                    activityPage.Popped += ActivityPage_OnPopped;
                    page = activityPage;
                    break;

                case AppLinkTypeEnum.OpenLandingPage:
                    var landingPage = GenericQRParser.GetQRLandingPage(appLink.QRObject);
                    page = landingPage;
                    break;

                case AppLinkTypeEnum.OpenControlplan:
                    var controlPlanPage = new ComposeControlPlanRegistrationPage(appLink.ItemID.Value);
                    page = controlPlanPage;
                    break;

                case AppLinkTypeEnum.OpenFolder:
                    // An undefined folder area ID is skipped, so no page opens.
                    if (!Enum.IsDefined(typeof(APP_FileStoreFolderTypeEnum), appLink.FileAreaID))
                    {
                        break;
                    }

                    page = new FolderPage((APP_FileStoreFolderTypeEnum)appLink.FileAreaID, null, null, appLink.ItemID.Value);
                    break;

                case AppLinkTypeEnum.OpenProductItem:
                    break;

                default:
                    // Any link type without a case throws, with the type's name in the message.
                    throw new NotImplementedException($"{nameof(HandleApplink)}() needs to implement {Enum.GetName(typeof(AppLinkTypeEnum), appLink.Type)}.");
            }

            if (page != null)
            {
                // Ensure no popups are showing over Modal page
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsyncFixed(true);

                // The page is wrapped in a navigation page and pushed modally with animation.
                await this.Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(page), true, true);
            }

            // Analytics are recorded for every link that passed the first check, including links
            // that opened nothing.
            FieldAnalytics.TrackAppLink(appLink);
        }

        private void ReportPage_OnPopped(object sender, EventArgs e)
        {
            var reportPage = (ReportPage)sender;
            reportPage.OKClicked -= ReportPage_OKClicked;
            reportPage.Popped -= ReportPage_OnPopped;
        }

        /// <summary>
        /// OK only closes the modal; unsubscription waits for Popped.
        /// </summary>
        private void ReportPage_OKClicked(object sender, EventArgs e)
        {
            ((ReportPage)sender).Navigation.PopModalAsyncFixed(true);
        }

        private void EditUserProfilePage_OnPopped(object sender, EventArgs e)
        {
            var editUserProfilePage = (EditUserProfilePage)sender;
            editUserProfilePage.Saved -= EditUserProfilePage_OnSaved;
            editUserProfilePage.Popped -= EditUserProfilePage_OnPopped;
        }

        /// <summary>
        /// The modal is closed first, then the saved profile data is passed to MoreViewModel.
        /// </summary>
        private void EditUserProfilePage_OnSaved(object sender, UserProfileData userProfileData)
        {
            ((EditUserProfilePage)sender).Navigation.PopModalAsyncFixed(true);
            MoreViewModel.UpdateUserProfileData(userProfileData);
        }

        private void ActivityPage_OnPopped(object sender, EventArgs e)
        {
            var activityPage = (ActivityPage)sender;
            activityPage.OKClicked -= ActivityPage_OKClicked;
            activityPage.Popped -= ActivityPage_OnPopped;
        }

        private void ActivityPage_OKClicked(object sender, EventArgs e)
        {
            ((ActivityPage)sender).Navigation.PopModalAsyncFixed(true);
        }
        #endregion APP LINK HANDLING

        #region AUTHENTICATION HANDLING
        /// <summary>
        /// Checks the modal stack of MainPage for any navigation page whose root page is an
        /// IComposePage.
        /// </summary>
        private static bool IsComposePagePresent
        {
            get
            {
                // Iterating over pages is a fast operation so we are not launching a background thread
                // Multiple instances of compose page can be present at the same time, so we have to iterate over all
                return Application.Current.MainPage.Navigation.ModalStack.Any(x => (x as NavigationPage)?.RootPage is IComposePage);
            }
        }

        /// <summary>
        /// Guards ShowingAuthenticationAlert, so the test and the set in the handlers happen
        /// together and only one caller shows an authentication prompt.
        /// AuthenticationAlertDismissed clears the flag.
        /// </summary>
        private static readonly object AuthenticationAlertLock = new object();
        private static bool ShowingAuthenticationAlert;

        public static void AuthenticationErrorHandler()
        {
            lock (AuthenticationAlertLock)
            {
                // No alert is shown while another is showing, when logged out, while a compose
                // page is open, or before data recovery has been checked; Init resets that check
                // flag.
                if (ShowingAuthenticationAlert || !UserData.IsLoggedIn || IsComposePagePresent || !DataRecovery.HasCheckedRecovery)
                    return;

                ShowingAuthenticationAlert = true;
            }

            // The alert runs on the main thread, outside the lock. Its only button logs out, and
            // ForceLogOut clears the flag.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await Application.Current.MainPage.DisplayAlert(L.T("Authentication failed"), L.T("Have you changed your password recently? Your registrations cannot be sent unless you log out and log in again."), L.T("Log out"));
                ForceLogOut();
            });
        }

        public static void AuthenticationMFARequiredHandler()
        {
            bool isProjectPagePresent;
            lock (AuthenticationAlertLock)
            {
                isProjectPagePresent = ProjectListPopupPage.Current != null;
                // Unlike the error handler, an open project list popup lets the MFA prompt show
                // even before data recovery has been checked.
                if (ShowingAuthenticationAlert || !UserData.IsLoggedIn || (!DataRecovery.HasCheckedRecovery && !isProjectPagePresent))
                    return;

                ShowingAuthenticationAlert = true;
            }

            MainThread.BeginInvokeOnMainThread(() =>
            {
                // The popup receives true only when no project list popup was open.
                var page = new MultiFactorAuthenticationPopup(!isProjectPagePresent);
                page.Cancelled += MFAPopup_Cancelled;
                page.Verified += MFAPopup_Verified;
                PopupNavigation.Instance.PushAsyncFixed(page);
            });
        }

        private static void MFAPopup_Verified(object sender, EventArgs e)
        {
            var page = (MultiFactorAuthenticationPopup)sender;
            page.Cancelled -= MFAPopup_Cancelled;
            page.Verified -= MFAPopup_Verified;

            AuthenticationAlertDismissed();

            // After verification, an open project list reloads its selected project; otherwise the
            // current page's view model is refreshed. Project caches are updated in both cases.
            if (ProjectListPopupPage.Current is ProjectListPopupPage projectListPopupPage)
            {
                projectListPopupPage.ReloadSelectedProject();
            }
            else
            {
                (CalbedexUtil.GetCurrentPage()?.BindingContext as ViewModelBase)?.Refresh();
            }

            ProjectCache.Instance?.UpdateCaches(false);
        }

        private static void MFAPopup_Cancelled(object sender, bool forceLogOut)
        {
            var page = (MultiFactorAuthenticationPopup)sender;
            page.Cancelled -= MFAPopup_Cancelled;
            page.Verified -= MFAPopup_Verified;

            AuthenticationAlertDismissed();

            // A forced cancel logs out. A plain cancel resets the project list's selection if that
            // popup is open.
            if (forceLogOut)
            {
                ForceLogOut();
            }
            else
            {
                ProjectListPopupPage.Current?.ResetSelectedProject();
            }
        }

        /// <summary>
        /// Popups are popped without animation and without awaiting the result. The user is then
        /// logged out and the authentication flag cleared, so a later session can prompt again.
        /// </summary>
        private static void ForceLogOut()
        {
            // Ensure no popups are showing before logging out
            if (PopupNavigation.Instance.PopupStack.Any())
            {
                PopupNavigation.Instance.PopAllAsync(false);
            }

            LogOut();
            AuthenticationAlertDismissed();
        }

        private static void AuthenticationAlertDismissed()
        {
            lock (AuthenticationAlertLock)
            {
                ShowingAuthenticationAlert = false;
            }
        }
        #endregion
    }
}
