/*
 * Builds the project menu page: grouped navigation rows whose visibility comes from flags on the
 * view model, and handlers that push the pages, popups and alerts each row leads to. The
 * constructor creates the view model, fills the expiry banner and subscribes to the Changed2 event
 * of five outbox singletons so the outbox count stays current. DisposePage removes the same five
 * handlers, so the two lists must be changed together. Child pages opened from here are tracked
 * through their Popped events, which detach the handlers added when they were opened. QR scanning,
 * sending diagnostic data and the long-press user menu are the longer flows; each ends in
 * navigation, an alert or a reload of the tabbed module page.
 */
using Common;
using Common.Caching;
using Common.Caching.Synchronization;
using Common.Controls;
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Common.DependencyServices;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using Common.ViewModels;
using Common.Views;
using Common.Views.Popups;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Controls.Form;
using Field.ModuleFileStore.Views;
using Field.Models;
using Field.Service;
using Field.Utilities;
using Field.ViewModels;
using Field.Views.Popups;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using TaskOutbox = Common.Caching.Synchronization.Outbox<Field.Caching.Synchronization.TaskAction>;
using ChecklistOutbox = Common.Caching.Synchronization.Outbox<Field.Caching.Synchronization.ChecklistAction>;
using ControlPlanRegistrationOutbox = Common.Caching.Synchronization.Outbox<Field.Caching.Synchronization.ControlPlanRegistrationAction>;
using CaptureOutbox = Common.Caching.Synchronization.Outbox<Field.Caching.Synchronization.CaptureAction>;
using CaptureVideoWalkOutbox = Common.Caching.Synchronization.Outbox<Field.Caching.Synchronization.CaptureSiteWalkAction>;

namespace Field.Views
{
    internal class MorePage : TablePage
    {
        /// <summary>
        /// Created once in the constructor and also used as BindingContext, so the bound outbox and
        /// user profile rows read from this same instance.
        /// </summary>
        private readonly MoreViewModel ViewModel;

        /// <summary>
        /// currentProject must not be null, because SetTopStatusBarMessage reads its EndDate
        /// directly.
        /// </summary>
        public MorePage(ProjectItem currentProject)
        {
            this.ViewModel = new MoreViewModel(currentProject);
            // Set before the rows are built so that rows created with bindingContext:
            // this.ViewModel and the page share one view model.
            this.BindingContext = this.ViewModel;

            this.EnablePullToRefresh = true;

            this.TopStatusBarEnabled = true;
            // Leaves the banner empty when the project has no end date; see SetTopStatusBarMessage
            // for the cases.
            this.SetTopStatusBarMessage(currentProject);

            // Each outbox type is a separate singleton with its own event argument type, so one
            // handler per type is needed. These subscriptions keep this page referenced from the
            // singletons until DisposePage removes them.
            TaskOutbox.Instance.Changed2 += this.TaskOutbox_Changed;
            ChecklistOutbox.Instance.Changed2 += this.ChecklistOutbox_Changed;
            ControlPlanRegistrationOutbox.Instance.Changed2 += this.ControlPlanRegistrationOutbox_Changed;
            CaptureOutbox.Instance.Changed2 += this.CaptureOutbox_Changed;
            CaptureVideoWalkOutbox.Instance.Changed2 += this.CaptureVideoWalkOutbox_Changed;
        }

        /// <summary>
        /// Refreshes what may have changed while another page was on top: the profile row data, the
        /// outbox count and the announcement badge.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            this.ViewModel.UpdateUserProfileEntryData();
            this.ViewModel.UpdateOutbox();
            this.UpdateAnnouncementBadgeNumber();
        }

        protected override void DisposePage()
        {
            base.DisposePage();

            // Must mirror the five subscriptions made in the constructor; a handler left attached
            // would keep this page alive and keep calling UpdateOutbox after disposal.
            TaskOutbox.Instance.Changed2 -= this.TaskOutbox_Changed;
            ChecklistOutbox.Instance.Changed2 -= this.ChecklistOutbox_Changed;
            ControlPlanRegistrationOutbox.Instance.Changed2 -= this.ControlPlanRegistrationOutbox_Changed;
            CaptureOutbox.Instance.Changed2 -= this.CaptureOutbox_Changed;
            CaptureVideoWalkOutbox.Instance.Changed2 -= this.CaptureVideoWalkOutbox_Changed;
        }

        /// <summary>
        /// Returns five sections in display order: current project, outbox, module folders, tools,
        /// and the user and log-out block. The Visible flags are copied as plain values when the
        /// list is built, so a later change in the view model flags only shows once the list is
        /// built again.
        /// </summary>
        protected override List<FormSection> GetListItems()
        {
            List<FormSection> sections =
            [
                new()
                {
                    Children =
                    [
                        new NavigateFormEntry
                        {
                            // Projects flagged as sold units only are labelled as an apartment.
                            // The value comes from the user cache rather than the project passed
                            // to the constructor, and is null when no current project is set.
                            Label = this.ViewModel.IsSoldUnitsOnlyProject ? L.T("Apartment") : L.T("Project"),
                            Value = UserCache.Instance.ProjectItemCache.CurrentProject?.Name,
                            Clicked = () => ModulesTabbedPage.ShowProjectListPage(this),
                            CellAccessory = AccessoryType.Chevron
                        }
                    ]
                },
                new()
                {
                    Children =
                    [
                        new NavigateFormEntry(bindingContext: this.ViewModel, nameof(this.ViewModel.OutboxNumber), nameof(this.ViewModel.ShowOutbox))
                        {
                            // Unlike the other rows, this one is bound to the OutboxNumber and
                            // ShowOutbox properties of the view model, so it follows UpdateOutbox
                            // without the list being rebuilt.
                            Label = L.T("Outbox"),
                            Image = "Outbox.png",
                            Clicked = this.ShowOutbox,
                            CellAccessory = AccessoryType.Chevron
                        }
                    ]
                },
                new()
                {
                    Children =
                    [
                        new NavigateFormEntry { Label = ModulesTabbedPage.FieldTab.Tasks.TabName(false), Clicked = this.ShowTasksPage, Visible = this.ViewModel.ShowTasks },
                        new NavigateFormEntry { Label = ModulesTabbedPage.FieldTab.Forms.TabName(false), Clicked = this.ShowFormsPage, Visible = this.ViewModel.ShowForms },
                        new NavigateFormEntry { Label = L.T("Inspection plans"), Clicked = this.ShowInspectionPlanPage, Visible = this.ViewModel.ShowInspectionPlans },
                        new NavigateFormEntry { Label = L.T("Test plans"), Clicked = this.ShowTestPlansPage, Visible = this.ViewModel.ShowTestPlans },
                    ]
                },
                new()
                {
                    Children =
                    [
                        new NavigateFormEntry
                        {
                            // Contacts is hidden for free BIM and sold-units-only projects.
                            // Groups, QR scan and Help below each use a different set of flags, so
                            // check each Visible expression on its own when changing one.
                            Label = L.T("Contacts"),
                            Image = "ModuleAddressBook.png",
                            Clicked = this.ShowAddressBookPage,
                            Visible = !this.ViewModel.IsFreeBimProject && !this.ViewModel.IsSoldUnitsOnlyProject
                        },

                        new NavigateFormEntry
                        {
                            Label = L.T("Groups"),
                            Image = "ModuleGroups.png",
                            Clicked = this.ShowGroupsPage,
                            Visible = !this.ViewModel.IsFreeBimProject && !this.ViewModel.IsSoldUnitsOnlyProject && !this.ViewModel.IsFieldPunchlist
                        },

                        new NavigateFormEntry
                        {
                            Label = L.T("Prepare for offline"),
                            Image = "ModuleCloudDownload.png",
                            CellAccessory = AccessoryType.None,
                            Clicked = this.PrepareForOffline,
                            Visible = !this.ViewModel.IsSoldUnitsOnlyProject
                        },
                        new NavigateFormEntry
                        {
                            Label = L.T("Scan QR code"),
                            Image = "ModuleQR.png",
                            Clicked = this.ScanQRClick,
                            CellAccessory = AccessoryType.None,
                            Visible = !this.ViewModel.IsFreeBimProject && !this.ViewModel.IsFieldPunchlist && !this.ViewModel.IsSoldUnitsOnlyProject
                        },

                        new NavigateFormEntry
                        {
                            Label = L.T("Help"),
                            Image = "ModuleHelp.png",
                            Clicked = OpenHelp,
                            CellAccessory = AccessoryType.None,
                            Visible = !this.ViewModel.IsSoldUnitsOnlyProject
                        },
                        new NavigateFormEntry
                        {
                            Label = L.T("About"),
                            Image = "ModuleInfo.png",
                            Clicked = this.AboutApp,
                            CellAccessory = AccessoryType.None
                        },
                        new NavigateFormEntry
                        {
                            Label = "Super Admin",
                            Image = "ModuleSuperAdmin.png",
                            Clicked = this.OpenSuperAdminUtilities,
                            CellAccessory = AccessoryType.None,
                            Visible = UserData.IsSuperAdmin
                        }
                    ]
                },
                new()
                {
                    Children =
                    [
                        new UserProfileEntry(bindingContext: this.ViewModel, nameof(this.ViewModel.UserProfileData))
                        {
                            // Hidden for demo users. A tap opens profile editing, while a long
                            // press opens the extra menu in UserLongPressed.
                            CellAccessory = AccessoryType.Chevron,
                            Clicked = this.EditUserProfile,
                            LongPressed = this.UserLongPressed,
                            Visible = !UserData.IsDemoUser
                        },
                        new ButtonFormEntry
                        {
                            Value = L.T("Log out"),
                            TextColor = Color.Red,
                            Clicked = this.LogOut
                        }
                    ]
                }
            ];

            return sections;
        }
        /// <summary>
        /// Returns without pushing anything when camera permission is not granted. The scan page
        /// gets the generic parser, and its three event handlers are detached again in
        /// QRPage_OnPopped.
        /// </summary>
        private async void ScanQRClick()
        {
            bool permission = await ScanQRPage.HasCameraPermission();
            if (!permission)
                return;

            var QRPage = new ScanQRPage(GenericQRParser.ParseQR);
            QRPage.QRScanned += this.QRPage_OnScanned;
            QRPage.Closed += QRPage_OnClosed;
            QRPage.Popped += QRPage_OnPopped;
            await this.Navigation.PushModalAsyncFixed(QRPage, true, false);
        }

        /// <summary>
        /// Detaches the three handlers added in ScanQRClick. The sender is cast directly, so this
        /// handler must only be attached to a ScanQRPage.
        /// </summary>
        void QRPage_OnPopped(object sender, EventArgs e)
        {
            var QRPage = (ScanQRPage)sender;
            QRPage.QRScanned -= this.QRPage_OnScanned;
            QRPage.Closed -= QRPage_OnClosed;
            QRPage.Popped -= QRPage_OnPopped;
        }

        /// <summary>
        /// Pops the modal scan page that ScanQRClick pushed.
        /// </summary>
        private async void QRPage_OnClosed(object sender, EventArgs e)
        {
            await this.Navigation.PopModalAsyncFixed(true);
        }

        private async void QRPage_OnScanned(object sender, object qrObject)
        {
            // The scan page is popped before the result is handled, so the alerts and popups below
            // appear over this page.
            await this.Navigation.PopModalAsyncFixed(true);

            // A drawing code is resolved online into drawing info and shown in a result popup
            // whose action calls ShowFile. The success path does not return, so control continues
            // to the landing-page checks below with the same object.
            if (qrObject is DrawingQRObject drawingQRObject)
            {
                try
                {
                    // Checked before the loading popup is pushed, so this early return leaves no
                    // popup to remove.
                    if (!DependencyServiceFactory.AppUtils.IsInternetAvailable())
                    {
                        await this.DisplayAlert(L.T("No connection"), L.T("You must be online to scan QR codes for drawings."), L.T("OK"));
                        return;
                    }

                    //show loading popup because it may take some time to create the result popup
                    await this.Navigation.PushPopupAsyncFixed(new LoadingPopup(L.T("Loading") + "..."), true);

                    string url = drawingQRObject.DrawingCheckURL;

                    // If this call throws, the catch pops the loading popup pushed just above.
                    ResponseAPP_DrawingQRInfo response = await Field.Services.WS.Field.GetQRDrawingInfoAsync(url);

                    //close loading popup
                    await this.Navigation.PopPopupAsyncFixed(true);

                    // The popup's action hands the fetched info to ShowFile, which decides between
                    // switching project, opening a drawing and opening a file.
                    ScanQRResultPopup page = new(response.Value, () => this.ShowFile(response.Value));
                    // Counts as a completed action for the app rater only once the result popup is
                    // about to be shown.
                    CalbedexUtil.AppRater.MorePageActionPerformed();
                    await this.Navigation.PushPopupAsyncFixed(page, true);
                }
                catch (Exception ex)
                {
                    //close loading popup if exception was thrown before closing it
                    await this.Navigation.PopPopupAsyncFixed(true);
                    // For an invalid-input exception, its message becomes the alert title; any
                    // other exception gets a generic title. The alert is posted to the main
                    // thread.
                    string title = ex.IsInvalidUserInputException(out string message) ? message : L.T("An error occurred");
                    Device.BeginInvokeOnMainThread(() => this.DisplayAlert(title, null, L.T("OK")));
                    CrashReporting.ReportError(ex);
                }
            }

            // A landing-page code from another project cannot be opened here, so it goes to the
            // flow that checks access and may switch projects. Codes for the current project fall
            // through to GetQRLandingPage.
            if (qrObject is LandingPageQRObject landingPageQRObject && landingPageQRObject.ProjectID != ProjectCache.Instance.ProjectID)
            {
                this.OpenLandingPageInOtherProject(landingPageQRObject.ProjectID, qrObject);
                return;
            }

            // When this returns null, the scan ends with nothing more shown.
            Page qrLandingPage = GenericQRParser.GetQRLandingPage(qrObject);
            if (qrLandingPage != null)
            {
                await this.Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(qrLandingPage), true, false);
                CalbedexUtil.AppRater.MorePageActionPerformed();
            }
        }

        /// <summary>
        /// Called from the scan result popup. The info points to a drawing when LatestDrawingID has
        /// a value, and otherwise to a file revision in the file store.
        /// </summary>
        private async void ShowFile(APP_DrawingQRInfo info)
        {
            // First need to check whether correct project

            if (info.ProjectID != ProjectCache.Instance.ProjectID)
            {
                // For another project, the target is wrapped in an app link that the app opens in
                // that project. For example, ProjectID 12 with LatestDrawingID 5 gives an
                // OpenDrawing link with ItemID 5 and ProjectID 12.
                AppLink appLink;

                if (info.LatestDrawingID.HasValue)
                    appLink = new(AppLinkTypeEnum.OpenDrawing, AppLinkOrigin.InternalAppLink) { ItemID = info.LatestDrawingID.Value, ProjectID = info.ProjectID };
                else // In Field FileStore
                    appLink = new(AppLinkTypeEnum.OpenAsset2, AppLinkOrigin.InternalAppLink) { ItemID = info.LatestAreaFileRevisionID, ProjectID = info.ProjectID };

                ((App)Application.Current).OpenAppLinkInAssociatedProject(appLink);
                return;
            }


            // In correct project, open the drawing or the file

            Page page;
            // The same drawing-or-file choice as above, but here it is opened as a page pushed
            // modally from this page.
            if (info.LatestDrawingID.HasValue) // Drawing
            {
                page = new DrawingPage(new TaskFilter(), info.LatestDrawingID.Value, true, false, null, true);
            }
            else // In Field FileStore
            {
                page = new FileInfoPage(info.LatestAreaFileRevisionID, false);
            }

            await this.Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(page), true, false);
        }

        /// <summary>
        /// Used only for landing-page codes whose project differs from the current one. It ends
        /// either with a no-access alert or with an optional project switch.
        /// </summary>
        private async void OpenLandingPageInOtherProject(int projectID, object qrObject)
        {
            //when opening QR in another project fetch all data.
            ProductItemListCache cache = UserCache.Instance.GetProductItemListCache();
            // Awaited before the access check, so access is judged on freshly updated data rather
            // than on the cached list.
            await cache.Update(true, true, true);

            // The cache takes the project ID as a string, so the integer ID is converted here.
            if (!cache.HasAccessToProject(projectID.ToString()))
            {
                string message = L.T("This QR code belongs to another project that you do not have access to.");
                string okText = L.T("OK");
                await this.DisplayAlert(title: null, message: message, okText);
                return;
            }

            bool answer = await this.DisplayAlert(L.T("You are not in the project that the QR code belongs to."),
                                                  L.T("Do you want to open the project?"),
                                                  L.T("Open"), L.T("Cancel"));

            if (answer)
            {
                // The QR object travels with the link, so the landing page can be opened once the
                // other project is active.
                AppLink appLink = new(AppLinkTypeEnum.OpenLandingPage, AppLinkOrigin.InternalAppLink)
                {
                    ProjectID = projectID,
                    QRObject = qrObject
                };
                ((App)Application.Current).OpenAppLinkInAssociatedProject(appLink);
            }
        }

        /// <summary>
        /// Reachable only through the row shown when UserData.IsSuperAdmin is true. The page is
        /// shown as a popup rather than pushed onto the stack.
        /// </summary>
        private void OpenSuperAdminUtilities()
        {
            this.Navigation.PushPopupAsyncFixed(new SuperAdminPage(), true);
        }

        /// <summary>
        /// These handlers push onto this page's navigation stack without awaiting, so the row tap
        /// returns at once.
        /// </summary>
        private void ShowTasksPage()
        {
            this.Navigation.PushAsyncFixed(new TaskFoldersPage());
        }
        private void ShowFormsPage()
        {
            this.Navigation.PushAsyncFixed(new ChecklistFoldersPage());
        }
        private void ShowTestPlansPage()
        {
            this.Navigation.PushAsyncFixed(new ControlPlanFoldersPage(ControlPlanTypeEnum.TestPlan));
        }
        private void ShowInspectionPlanPage()
        {
            this.Navigation.PushAsyncFixed(new ControlPlanFoldersPage(ControlPlanTypeEnum.InspectionPlan));
        }
        private void ShowAddressBookPage()
        {
            this.Navigation.PushAsyncFixed(new AddressBookPage());
        }
        private void ShowGroupsPage()
        {
            this.Navigation.PushAsyncFixed(new GroupListPage());
        }
        private void ShowAnnouncementsPage()
        {
            this.Navigation.PushAsyncFixed(new AnnouncementsPage() { AnnouncementsLoaded = this.ClearAnnouncementBadgeNumber });
        }
        private void ShowActivities()
        {
            this.Navigation.PushAsyncFixed(new ActivityListPage());
        }
        private void ShowOutbox()
        {
            this.Navigation.PushAsyncFixed(new OutboxPage(false));
        }
        private void OpenHelp()
        {
            // Opens the help URL through the device rather than inside the app.
            Device.OpenUri(new System.Uri(FieldUtilities.GetHelpVideosURL()));
        }
        /// <summary>
        /// The offline page is tracked through Popped, so clearing offline data there can trigger a
        /// module reload here.
        /// </summary>
        private void PrepareForOffline()
        {
            OfflineMainPage offlineMainPage = new();
            offlineMainPage.Popped += this.OfflineMainPage_Popped;
            this.Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(offlineMainPage), true, false);
        }

        /// <summary>
        /// Detaches first, so this runs once for each offline page that is opened.
        /// </summary>
        private async void OfflineMainPage_Popped(object sender, EventArgs e)
        {
            var offlineMainPage = (OfflineMainPage)sender;
            offlineMainPage.Popped -= this.OfflineMainPage_Popped;

            if (offlineMainPage.HasClearedOfflineData)
            {
                // a task must run to prevent navigation error
                await Task.Delay(250);

                // Runs only when the offline page reports that it cleared data; a plain close
                // leaves the tabs as they are.
                ModulesTabbedPage.ReloadModulesTabbedPage();
            }
        }

        /// <summary>
        /// Version checking is stopped before the log-out, and the analytics event is recorded only
        /// after the user has confirmed.
        /// </summary>
        private async void LogOut()
        {
            if (await this.DisplayAlert(L.T("Are you sure you want to log out?"), null, L.T("Log out"), L.T("Cancel")))
            {
                VersionCheckBase.Instance.Stop();

                ModulesTabbedPage.LogOut();

                Analytics.TrackEvent("User", "Log out");
            }
        }

        private async void AboutApp()
        {
            await this.DisplayAlert(L.T("About"), SupportUtilities.GetAppDetails(), L.T("OK"));
        }

        /// <summary>
        /// Returns at once for a current project with the free BIM module. With no current project,
        /// the null check gives false and the menu still opens.
        /// </summary>
        private async void UserLongPressed()
        {
            if (UserCache.Instance.ProjectItemCache.CurrentProject?.HasModuleFreeBim ?? false)
                return;

            // Both flags are read once before the sheet is shown, so the button labels and the
            // value that gets stored come from the same snapshot.
            bool isDC2Enabled = DC2Utilities.CanShowDC2;
            bool isVulkanEnabled = VulkanUtilities.CanShowVulkan;

            string diagnosticButton = L.T("Send diagnostic data");
            string editButton = L.T("Edit profile");
            string toggleDc2Button = isDC2Enabled ? L.T("Disable DC2") : L.T("Enable DC2");
            string toggleVulkanButton = isVulkanEnabled ? L.T("Disable Vulkan") : L.T("Enable Vulkan");

            // The chosen button's translated text is compared against each label, so the four
            // labels must stay distinct. Any other result, such as Cancel, matches no branch and
            // does nothing.
            string action = await this.DisplayActionSheet(null, L.T("Cancel"), null, editButton, diagnosticButton, toggleDc2Button, toggleVulkanButton);
            if (action == editButton)
                this.EditUserProfile();
            else if (action == diagnosticButton)
                this.SendDiagnosticData();
            else if (action == toggleDc2Button)
            {
                // Stores the inverse of the snapshot, reports the change together with the app
                // details, then reloads the tabbed module page.
                DC2Utilities.IsDC2UserEnabled = !isDC2Enabled;
                CrashReporting.ReportError(DC2Utilities.IsDC2UserEnabled == true ? "User enabled DC2" : "User disabled DC2", SupportUtilities.GetAppDetails());
                ModulesTabbedPage.ReloadModulesTabbedPage();
            }
            else if (action == toggleVulkanButton)
            {
                // Same pattern as the DC2 toggle: store the inverse of the snapshot, report the
                // change, reload the modules.
                VulkanUtilities.IsVulkanUserEnabled = !isVulkanEnabled;
                CrashReporting.ReportError(VulkanUtilities.IsVulkanUserEnabled == true ? "User enabled Vulkan" : "User disabled Vulkan", SupportUtilities.GetAppDetails());
                ModulesTabbedPage.ReloadModulesTabbedPage();
            }
        }

        /// <summary>
        /// Pushes the profile editor modally. Saved and Popped are detached again in
        /// EditUserProfilePage_OnPopped.
        /// </summary>
        private void EditUserProfile()
        {
            var editUserPage = new EditUserProfilePage();
            editUserPage.Saved += this.EditUserProfilePage_OnSaved;
            editUserPage.Popped += this.EditUserProfilePage_OnPopped;
            this.Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(editUserPage), true, false);
        }

        private void EditUserProfilePage_OnPopped(object sender, EventArgs e)
        {
            var editUserPage = (EditUserProfilePage)sender;
            editUserPage.Saved -= this.EditUserProfilePage_OnSaved;
            editUserPage.Popped -= this.EditUserProfilePage_OnPopped;
        }

        /// <summary>
        /// This page closes the editor itself after a save. When the static update returns false,
        /// the profile row data is refreshed from the view model instead.
        /// </summary>
        private async void EditUserProfilePage_OnSaved(object sender, UserProfileData userProfileData)
        {
            await this.Navigation.PopModalAsyncFixed(true);

            if (!MoreViewModel.UpdateUserProfileData(userProfileData))
                this.ViewModel.UpdateUserProfileEntryData();
        }

        /// <summary>
        /// Trial projects always get a trial message. Other projects get one only when between zero
        /// and 15 days remain, or once they have expired. timeLeft.Days truncates, so 3.5 days
        /// gives 3 and 23 hours gives 0, and TranslateNumber turns that count into the matching
        /// text. A non-trial project with 20 days left gets no message.
        /// </summary>
        private void SetTopStatusBarMessage(ProjectItem currentProject)
        {
            if (currentProject.EndDate == null)
                return;

            var timeLeft = currentProject.EndDate.Value - DateTime.UtcNow;

            if (currentProject.IsTrial)
            {
                // For a trial, an end date at or before now takes priority over the countdown.
                this.TopStatusBar.Message = currentProject.EndDate <= DateTime.UtcNow
                    ? L.T("Trial expired") : Language.TranslateNumber(timeLeft.Days, "Trial expires today", "Trial expires in one day", "Trial expires in {0} days") ?? "";
            }
            else if (TimeSpan.Zero < timeLeft && timeLeft < TimeSpan.FromDays(15))
            {
                this.TopStatusBar.Message = Language.TranslateNumber(timeLeft.Days, "Project expires today", "Project expires in 1 day", "Project expires in {0} days") ?? "";
            }
            else if (DateTime.UtcNow > currentProject.EndDate)
            {
                // Reached only for non-trial projects whose end date has passed.
                this.TopStatusBar.Message = L.T("Project has expired");
            }

            // Colours are set only when a message was chosen, so an empty banner keeps its default
            // look.
            if (!string.IsNullOrEmpty(this.TopStatusBar.Message))
            {
                this.TopStatusBar.MessageBackgroundColor = Color.Gold;
                this.TopStatusBar.MessageColor = CalbedexColors.Gray;
            }
        }

        public void ClearAnnouncementBadgeNumber()
        {
        }

        public async void UpdateAnnouncementBadgeNumber()
        {
        }

        /// <summary>
        /// Uploads the outbox database, a freshly written diagnostic text file and, when the folder
        /// exists, a zip of the outbox binary folder. Each file goes to a server folder named from
        /// the user's email plus a new GUID. Any failure sets failed, which suppresses the success
        /// alert.
        /// </summary>
        private async void SendDiagnosticData()
        {
            // Checked before any file is written, so nothing is created when offline.
            if (!DependencyServiceFactory.AppUtils.IsInternetAvailable())
            {
                await this.DisplayAlert(L.T("No connection"), L.T("You must be online to send diagnostic data."), L.T("OK"));
                return;
            }

            var fileSystem = DependencyService.Get<Common.DependencyServices.IFileSystem>();

            var diagnosticDataFilePath = Path.Combine(fileSystem.RootFolderPath, "Diagnostic_data.txt");
            this.WriteDiagnosticData(diagnosticDataFilePath);

            // The search starts at the parent of the root folder and matches by file name only, so
            // every file with one of these names below it is collected.
            var diagnosticDataDirectory = Path.GetDirectoryName(fileSystem.RootFolderPath);

            var allFilePaths = FileUtilities.GetFilesRecursively(diagnosticDataDirectory);

            string[] fileNames = ["Outbox.db3", "Diagnostic_data.txt"];

            var filePaths = allFilePaths.Where(x => fileNames.Contains(Path.GetFileName(x))).ToList();

            bool failed = false;
            // The new GUID keeps repeated sends by the same user in separate folders.
            string folderName = this.ViewModel.UserProfileData.Email + " " + Guid.NewGuid().ToString();

            await this.Navigation.PushPopupAsyncFixed(new LoadingPopup(L.T("Sending data") + "..."), true);

            string outboxFolderPath = OutboxExtensions.OutboxBinaryFolderPath;
            if (Directory.Exists(outboxFolderPath))
            {
                // The zip is written beside the outbox folder rather than inside it. A zip left
                // from an earlier send is deleted first, because CreateFromDirectory throws when
                // the target file already exists.
                string outboxZipFilePath = Path.Combine(Path.GetDirectoryName(outboxFolderPath), "Outbox.zip");
                if (File.Exists(outboxZipFilePath))
                    File.Delete(outboxZipFilePath);

                try
                {
                    await Task.Run(() =>
                    {
                        // Zipping runs off the UI thread. NoCompression avoids spending time on
                        // compression, and includeBaseDirectory puts the folder itself at the root
                        // of the archive.
                        ZipFile.CreateFromDirectory(outboxFolderPath, outboxZipFilePath, CompressionLevel.NoCompression, includeBaseDirectory: true);
                    });

                    filePaths.Add(outboxZipFilePath);
                }
                catch (Exception ex)
                {
                    CrashReporting.ReportError(ex);
                    failed = true;
                    await this.DisplayAlert("Outbox failed to compress", ex.Message, "OK");
                }
            }

            if (!failed) //when failed stop the whole process
            {
                // Allows up to 3600 seconds, one hour, for the uploads below.
                var service = Field.Services.WS.GetFieldService(timeOutSeconds: 3600);

                // All files upload in parallel on worker threads. A failing file is reported and
                // alerted on the main thread while the others continue, and WhenAll waits for
                // every upload before the popup is removed.
                await Task.WhenAll(filePaths.Select(f => Task.Run(async () =>
                {
                    string fileName = Path.GetFileName(f);
                    try
                    {
                        byte[] fileContent = File.ReadAllBytes(f);
                        await service.BackupFile2Async(folderName, fileName, fileContent);
                    }
                    catch (Exception ex)
                    {
                        failed = true;
                        CrashReporting.ReportError(ex);
                        Device.BeginInvokeOnMainThread(() => this.DisplayAlert(fileName + " failed to upload", ex.Message, "OK"));
                    }
                })).ToArray());
            }

            //remove the loading popup
            await this.Navigation.PopPopupAsyncFixed(true);

            if (!failed)
            {
                await this.DisplayAlert(null, "Diagnostic data was successfully sent to Calbedex!", "OK");
            }
        }

        /// <summary>
        /// File.WriteAllText replaces any file left from an earlier send.
        /// </summary>
        private void WriteDiagnosticData(string filePath)
        {
            var data = FieldUtilities.GetDiagnosticData();

            File.WriteAllText(filePath, data);
        }

        /// <summary>
        /// Each line starts with CRLF, so FormatLine("User", "a") gives "\r\nUser: a", and joined
        /// lines begin with a line break.
        /// </summary>
        internal static string FormatLine(string key, string value)
        {
            return "\r\n" + key + ": " + value;
        }

        /// <summary>
        /// All five outbox handlers only recount the outbox; the event arguments are not used.
        /// </summary>
        private void TaskOutbox_Changed(object sender, ActionStateChangedEventArgs<TaskAction> e)
        {
            this.ViewModel.UpdateOutbox();
        }

        private void ChecklistOutbox_Changed(object sender, ActionStateChangedEventArgs<ChecklistAction> e)
        {
            this.ViewModel.UpdateOutbox();
        }

        private void ControlPlanRegistrationOutbox_Changed(object sender, ActionStateChangedEventArgs<ControlPlanRegistrationAction> e)
        {
            this.ViewModel.UpdateOutbox();
        }

        private void CaptureOutbox_Changed(object sender, ActionStateChangedEventArgs<CaptureAction> e)
        {
            this.ViewModel.UpdateOutbox();
        }

        private void CaptureVideoWalkOutbox_Changed(object sender, ActionStateChangedEventArgs<CaptureSiteWalkAction> e)
        {
            this.ViewModel.UpdateOutbox();
        }
    }
}
