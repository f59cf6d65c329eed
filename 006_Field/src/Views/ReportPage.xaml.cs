/*
 * Shows a task report supplied by a ReportViewModel and builds a toolbar of task actions around
 * it. The constructor subscribes to the view model's ReportReady and ReplyClicked events, then
 * asks it to update. When a report arrives it is kept in CachedReport, rendered into MyReport on
 * the main thread, the toolbar is rebuilt and the view scrolls to the end once. Toolbar commands
 * open modal pages or popups for reminders, PDF download, discontinuing, requesting input and
 * linking tasks, and successful sends ask the view model to update again. DisposePage removes the
 * event subscriptions and releases the thumbnails registered under this page's tag.
 */
using Common.Caching;
using Common.Controls;
using Common.DependencyServices;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using Common.ViewModels;
using Common.Views;
using Common.Views.Popups;
using Field.Caching;
using Field.Controls.Report;
using Field.Models;
using Field.Service;
using Field.Utilities;
using Field.ViewModels;
using Field.ViewModels.Popups;
using Field.Views.Popups;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Field.Views
{
    public partial class ReportPage : ExtendedContentPage
    {
        /// <summary>
        /// Read by every handler and toolbar builder here, so it must be set before
        /// InitializeComponent and the first SetupToolbarItems call.
        /// </summary>
        public ReportViewModel ViewModel;

        /// <summary>
        /// Raised only by the OK toolbar item, which exists only when ViewModel.IsModal is true.
        /// The page does not close itself, so the subscriber decides what OK does.
        /// </summary>
        public event EventHandler OKClicked;

        /// <summary>
        /// A new GUID is appended for each page instance, so two open report pages get different
        /// tags and DisposePage releases only this page's thumbnails.
        /// </summary>
        public readonly string ImageThumbnailDisposeTag = "report_view_images" + Guid.NewGuid().ToString();

        /// <summary>
        /// Last report delivered by ReportReady. Orientation changes and sent checklist
        /// registrations re-render this same object instead of loading again.
        /// </summary>
        private Report CachedReport;

        /// <summary>
        /// Orientation recorded at the last render. OnSizeAllocated compares it with the new size
        /// and ignores the Unknown value, so nothing is re-rendered before the first render has
        /// run.
        /// </summary>
        private ScreenOrientation CurrentScreenOrientation;

        /// <summary>
        /// Cleared only after a scroll actually happens, so a report that first renders with no
        /// children still gets scrolled on a later render.
        /// </summary>
        bool IsFirstTimeLoading = true;

        public ReportPage(ReportViewModel viewModel)
        {
            CalbedexUtil.AppRater.ReportOpened();

            ViewModel = viewModel;

            this.SetViewModel(viewModel);

            InitializeComponent();

            // Subscribing before Update means a ReportReady raised during the update reaches this
            // page.
            ViewModel.ReportReady += ViewModel_ReportReady;
            ViewModel.ReplyClicked += ViewModel_ReplyClicked;
            ViewModel.Update(loadFromCache: false);

            // Built before any report exists. If Task is still null this gives only the OK and PDF
            // items, and ViewModel_ReportReady builds the list again later.
            SetupToolbarItems();
        }

        protected override void DisposePage()
        {
            CachedImage.DisposeImagesWithTag(ImageThumbnailDisposeTag);
            ViewModel.ReportReady -= ViewModel_ReportReady;
            ViewModel.ReplyClicked -= ViewModel_ReplyClicked;
            StatusBar?.Dispose();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Equal width and height count as Portrait. For example, 800 by 600 is Landscape, and
            // if the last render was Portrait the cached report is rendered again.
            var orientation = width > height ? ScreenOrientation.Landscape : ScreenOrientation.Portrait;

            if (CurrentScreenOrientation != ScreenOrientation.Unknown && CurrentScreenOrientation != orientation)
            {
                SetupUI(CachedReport);
            }
        }

        #region Button click handler

        /// <summary>
        /// The handlers start as null so popPage can detach both of them before they are assigned.
        /// Detaching stops the reminder page from keeping references to this page.
        /// </summary>
        private async void ShowTaskReminderPage()
        {
            if (!DependencyServiceFactory.AppUtils.IsInternetAvailable())
            {
                await DisplayAlert(L.T("No connection"), L.T("You must be online to send a reminder."), L.T("OK"));
                return;
            }


            var page = new TaskReminderPage(ViewModel.TaskID);
            EventHandler<bool> onSent = null;
            EventHandler onCancelled = null;
            Action popPage = () =>
            {
                page.Sent -= onSent;
                page.Cancelled -= onCancelled;

                page.Navigation.PopModalAsyncFixed();
            };
            onCancelled = (sender, args) => {
                popPage();
            };
            onSent = (sender, logToTask) => {
                popPage();
                // Only a send that was logged to the task triggers an update. A plain reminder
                // leaves the report unchanged.
                if (logToTask == true) {
                    ViewModel.Update(false);
                }                
            };
            page.Sent += onSent;
            page.Cancelled += onCancelled;

            await Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(page));
        }

        private async void ShowDiscontinueTaskPage()
        {
            // RFI tasks get the RFI-specific discontinue action. Every other task gets
            // DiscontinuedClose.
            var actionType = ViewModel.Task.IsRfi ? TaskActionEnum.DiscontinuedCloseRfi : TaskActionEnum.DiscontinuedClose;
            var page = TaskUtilities.GetComposeTaskPageForAction(ViewModel.ProjectID, ViewModel.Task, actionType);

            await Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(page));
        }

        /// <summary>
        /// Same subscribe and detach pattern as the reminder page, but shown as a popup.
        /// PopAllPopupAsyncFixed closes every open popup, and any Sent refreshes the report.
        /// </summary>
        private async void ShowRequestExternalInputPopup()
        {
            if (!DependencyServiceFactory.AppUtils.IsInternetAvailable())
            {
                await DisplayAlert(L.T("No connection"), L.T("You must be online to send a request."), L.T("OK"));
                return;
            }


            var page = new TaskRequestExternalInputPopupPage(ViewModel.TaskID);
            EventHandler onSent = null;
            EventHandler onCancelled = null;
            Action popPage = () =>
            {
                page.Sent -= onSent;
                page.Cancelled -= onCancelled;

                Navigation.PopAllPopupAsyncFixed();
            };
            onCancelled = (sender, args) => {
                popPage();
            };
            onSent = (sender, args) => {
                popPage();
                ViewModel.Update(false);
            };
            page.Sent += onSent;
            page.Cancelled += onCancelled;

            await Navigation.PushPopupAsyncFixed(page);
        }

        private async void ShowDownloadReportPage()
        {
            if (!DependencyServiceFactory.AppUtils.IsInternetAvailable())
            {
                await DisplayAlert(L.T("No connection"), L.T("You must be online to download the report."), L.T("OK"));
                return;
            }

            var printPage = new PrintTaskPopupPage();

            // The print popup is closed before the PDF viewer is pushed. The viewer gets a
            // delegate that builds the URL from the chosen settings, not a URL computed here.
            printPage.PrintSettingsSelected += async (sender, settings) =>
            {
                await Navigation.PopPopupAsyncFixed();

                var page = PDFViewerPage.GetPage(
                        () => this.ViewModel.GetPDFReportURL(settings),
                        this.ViewModel.Task.IdentificationField);

                await Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(page));
            };
            await Navigation.PushPopupAsyncFixed(printPage);
        }

        private async void ShowLinkToNewTask()
        {
            // Only templates allowed for linked tasks are offered. CreatedNewLinkedTask receives
            // the result once the user picks a type.
            var types = ProjectCache.Instance.TaskConfiguration.GetAllowedTemplatesForLinkedTask();
            var page = new SelectRegistrationTypePage(null, null, RegistrationType.Task, null, CreatedNewLinkedTask, true, filteredTasks: types) {
                ParentPage = this
            };
            await Navigation.PushPopupAsyncFixed(page);
        }

        private async void ShowTaskList()
        {
            if (!Common.DependencyServices.DependencyServiceFactory.AppUtils.IsInternetAvailable())
            {
                await DisplayAlert(L.T("No connection"), L.T("You must be online to link an existing task."), L.T("OK"));
                return;
            }
            var page = new TaskListPage(new TaskListViewModel(ViewModel.Task));
            // Both handlers are removed in TaskListPage_OnPopped, so a closed list page does not
            // keep calling back into this page.
            page.ItemSelected += TaskListPage_OnItemLinked;
            page.Popped += TaskListPage_OnPopped;
            await Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(page));
        }


        private void TaskListPage_OnPopped(object sender, EventArgs e)
        {
            var page = (TaskListPage)sender;
            page.ItemSelected -= TaskListPage_OnItemLinked;
            page.Popped -= TaskListPage_OnPopped;
        }

        private async void TaskListPage_OnItemLinked(object sender, TaskCompactItem item)
        {
            // Connectivity is checked again because time has passed since the list was opened.
            if (!Common.DependencyServices.DependencyServiceFactory.AppUtils.IsInternetAvailable())
            {
                await DisplayAlert(L.T("No connection"), L.T("You must be online to link an existing task."), L.T("OK"));
                return;
            }
            // Link rules are checked locally first, and a refusal shows the view model's message
            // without a server call.
            var (canLink, message) = ViewModel.CanLinkToTask(item);
            if (!canLink)
            {
                await DisplayAlert(null, message, L.T("OK"));
                return;
            }

            bool succeed = false;

            await Navigation.PushPopupAsyncFixed(new LoadingPopup(L.T("Sending...")));
            try
            {
                await Services.WS.Field.LinkToExistingTaskAsync(this.ViewModel.Task.TaskID, item.TaskID);
                succeed = true;
            }
            catch (Exception ex)
            {
                // Connection failures get the offline message. A server ResultCode of
                // "InvalidUserInput" shows the server's own message, and every other error shows a
                // generic text.
                if (CalbedexUtil.IsInternetConnectivityError(ex))
                {
                    await DisplayAlert(L.T("No connection"), L.T("You must be online to link an existing task."), L.T("OK"));
                }
                else
                {
                    var serverResultCode = (ex as RalsaRo.RPC.BaseClient.ServerException)?.ResultCode;
                    var error = serverResultCode == "InvalidUserInput" ? ex.Message : L.T("Cannot link to this task.");
                    await DisplayAlert(null, error, L.T("OK"));
                }
            }
            // The loading popup is closed on both the success and the failure path, before the
            // modal task list is closed.
            await Navigation.PopPopupAsyncFixed();
            if (succeed)
            {
                // On success the report is updated and the modal task list is dismissed, returning
                // to this report.
                ViewModel.Update(false);
                await Navigation.PopModalAsyncFixed();
            }
        }

        private async void CreatedNewLinkedTask(RegistrationSentResult result)
        {
            // Closes the type-selection popup, then runs the task conversion behind a cancellable
            // activity popup.
            await Navigation.PopPopupAsyncFixed();
            ComposeTaskPage page = null;
            var conversionViewModel = new TaskConversionViewModel(this.ViewModel.Cache, this.ViewModel.Task, result.TaskTypeID);
            var progressLoaderPopup = new ActivityPopupPage(conversionViewModel, hideCancelButton: false);
            Device.BeginInvokeOnMainThread(() => Navigation.PushPopupAsyncFixed(progressLoaderPopup));
            // Only a ResultAvailable close produces a compose page. If the popup ends any other
            // way, page stays null and nothing is pushed.
            if (await progressLoaderPopup.Start() == ActivityPopupViewModelBase.ClosedEvent.ResultAvailable)
            {
                var (postTask, bimSelection, item, documents) = conversionViewModel.GetResult();
                // The converted data is passed into a new ComposeTaskPage, with the documents
                // wrapped in an ObservableCollection.
                page = new ComposeTaskPage(postTask, bimSelection, false, null, false, new System.Collections.ObjectModel.ObservableCollection<DocumentFile>(documents), null, item);
            }
            // The activity popup is closed whether or not a result arrived.
            Device.BeginInvokeOnMainThread(() => Navigation.PopPopupAsyncFixed());
            if (page != null)
            {
                await Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(page));
            }
        }

        #endregion

        #region Event handler

        private void ViewModel_ReplyClicked(object sender, EventArgs e)
        {
            TaskUtilities.PerformTaskAction(ViewModel.ProjectID, this, ViewModel.Task, null);
        }

        private void ViewModel_ReportReady(object sender, Report report)
        {
            CachedReport = report;
            SetupUI(report);
            // Toolbar rebuild and scroll are queued after SetupUI's queued render. This lets
            // ScrollToBottom see the children that render produced and lets the toolbar see the
            // Task loaded with the report.
            Device.BeginInvokeOnMainThread(() =>
            {
                SetupToolbarItems();
                ScrollToBottom();
            });
        }

        private async void ScrollToBottom()
        {

            // LastOrDefault gives null for an empty report, in which case no scroll happens and
            // the flag stays set.
            var lastView = MyReport.Children.LastOrDefault();
            if (IsFirstTimeLoading && lastView != null)
            {
                await ReportScrollView.ScrollToAsync(lastView, ScrollToPosition.End, false);
                IsFirstTimeLoading = false;
            }
        }

        private void SetupUI(Report report)
        {
            // Rendering touches views, so it runs on the main thread. The selection, parent page
            // and checklist callback are assigned again before every Render.
            Device.BeginInvokeOnMainThread(() =>
            {
                CurrentScreenOrientation = Width > Height ? ScreenOrientation.Landscape : ScreenOrientation.Portrait;
                MyReport.Selection = ViewModel.Selection;
                MyReport.ParentPage = this;
                MyReport.SendChecklistItemClick = SendChecklistItemClick;
                MyReport.Render(report);
            });
        }

        private void SendChecklistItemClick(SendChecklistItem item)
        {
            var page = this.ViewModel.GetSendChecklistPage(item);
            // A null page means there is nothing to open for this item. Only compose pages get a
            // callback, which re-renders the cached report once a registration is sent.
            if(page != null)
            {
                if(page is IComposePage composePage)
                {
                    composePage.RegistrationSentCallback = (r) =>
                    {
                        SetupUI(CachedReport);
                    };
                }

                Navigation.PushModalAsync(new ExtendedNavigationPage(page));
            }
        }

        #endregion

        #region Utility functions

        private void SetupToolbarItems()
        {
            // The list is rebuilt from scratch on each call and replaces the whole toolbar. The
            // Priority values order the items inside the secondary menu.
            var toolbarItems = new List<ExtendedToolbarItem>();

            if (ViewModel.IsModal)
            {
                toolbarItems.Add(new ExtendedToolbarItem
                {
                    Text = L.T("OK"),
                    Order = ToolbarItemOrder.Primary,
                    Priority = 1,
                    Command = new ClickCommand(() => OKClicked?.Invoke(this, EventArgs.Empty)),
                });
            }

            var showReportAsPdfButton = new ExtendedToolbarItem
            {
                Text = L.T("Download PDF"),
                Icon = "Download.png",
                Order = ToolbarItemOrder.Secondary,
                Priority = 1,
                Command = new ClickCommand(() => ShowDownloadReportPage()),
                DisabledText = L.T("Report is not ready"),
            };
            var sendReminderButton = new ExtendedToolbarItem
            {
                Text = L.T("Send reminder"),
                Icon = "Bell.png",
                Order = ToolbarItemOrder.Secondary,
                Priority = 2,
                Command = new ClickCommand(() => ShowTaskReminderPage()),
                DisabledText = L.T("Report is not ready"),
            };
            var discontinueTaskButton = new ExtendedToolbarItem
            {
                Text = L.T("Mark as discontinued"),
                Order = ToolbarItemOrder.Secondary,
                Priority = 3,
                Command = new ClickCommand(() => ShowDiscontinueTaskPage()),
                DisabledText = L.T("Report is not ready"),
            };
            var requestInputButton = new ExtendedToolbarItem
            {
                Text = L.T("Request input"),
                Order = ToolbarItemOrder.Secondary,
                Priority = 4,
                Command = new ClickCommand(() => ShowRequestExternalInputPopup()),
                DisabledText = L.T("Report is not ready"),
            };

            var linkNewTaskButton = new ExtendedToolbarItem
            {
                Text = L.T("Link to a new task"),
                Order = ToolbarItemOrder.Secondary,
                Priority = 5,
                Command = new ClickCommand(() => ShowLinkToNewTask()),
                DisabledText = L.T("Report is not ready"),
            };

            var linkExistingTaskButton = new ExtendedToolbarItem
            {
                Text = L.T("Link to existing task"),
                Order = ToolbarItemOrder.Secondary,
                Priority = 6,
                Command = new ClickCommand(() => ShowTaskList()),
                DisabledText = L.T("Report is not ready"),
            };

            // These five items follow IsMoreButtonEnabled. While it is false they stay disabled
            // and show "Report is not ready".
            showReportAsPdfButton.SetBinding(ExtendedToolbarItem.IsEnabledProperty, "IsMoreButtonEnabled");
            sendReminderButton.SetBinding(ExtendedToolbarItem.IsEnabledProperty, "IsMoreButtonEnabled");
            requestInputButton.SetBinding(ExtendedToolbarItem.IsEnabledProperty, "IsMoreButtonEnabled");
            linkNewTaskButton.SetBinding(ExtendedToolbarItem.IsEnabledProperty, "IsMoreButtonEnabled");
            linkExistingTaskButton.SetBinding(ExtendedToolbarItem.IsEnabledProperty, "IsMoreButtonEnabled");

            toolbarItems.Add(showReportAsPdfButton);

            // Without a Task only OK and Download PDF appear. Each other item is added only when
            // its TaskUtilities check passes.
            if(this.ViewModel.Task != null)
            {
                if (TaskUtilities.CanShowSendReminder(ViewModel.Task)) toolbarItems.Add(sendReminderButton);
                if (TaskUtilities.CanShowRequestExternalInput(ViewModel.Task)) toolbarItems.Add(requestInputButton);
                if (TaskUtilities.CanLinkTasks(this.ViewModel.Task.TypeUsage))
                {
                    // Safety observations can link to existing tasks but are not offered a new
                    // linked task.
                    if (this.ViewModel.Task.TypeUsage != CommentTypeUsageEnum.SafetyObservation)
                    {
                        toolbarItems.Add(linkNewTaskButton);
                    }
                    
                    toolbarItems.Add(linkExistingTaskButton);
                }
                if (TaskUtilities.CanDiscontinueTasks(this.ViewModel.Task)) toolbarItems.Add(discontinueTaskButton);
            }

            this.SetToolbarItems(toolbarItems);
        }

        public override string ToString()
        {
            // Appends the view model's text so the page and its data can be identified together,
            // for example in logs.
            return $"{base.ToString()} {ViewModel}";
        }

        #endregion
    }
}
