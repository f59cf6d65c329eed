/*
 * Drives a reminder page for a single task: it loads task names, recipients and front page
 * templates, and tracks which recipients and which template the user has picked. Send either sends
 * the typed message or, when a template is chosen, first asks the print service for PDF
 * attachments. Recipients and FrontPageTemplateItems stay null until Update succeeds. Outcomes
 * reach the page through the TaskReminderSent and Failed events, not through return values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Utilities;
using Field.Service;
using Field.Services;
using Common.ViewModels;
using Xamarin.Forms;
using Common.DependencyServices;

namespace Field.ViewModels
{
	public sealed class TaskReminderViewModel : ViewModelBase
	{
		public event EventHandler<bool> TaskReminderSent;
		/// <summary>
		/// The pair is a title and a detail text; the detail is null for a general error while
		/// online.
		/// </summary>
		public event EventHandler<(string, string)> Failed;
		readonly int SelectedTaskID;
		/// <summary>
		/// A new one-element list is built on each read because the service calls take lists of
		/// task IDs.
		/// </summary>
		List<int> SelectedTaskIDs => new List<int> { SelectedTaskID };
		/// <summary>
		/// The page sets this when it closes, and Send checks it after the PDF request returns, so
		/// a closed page gets no notification.
		/// </summary>
		public bool IsPageCancelled = false;

		public List<RecipientUser> Recipients { get; private set; }
		public List<FrontPageTemplateItem> FrontPageTemplateItems { get; private set; }

		string _TaskName;
        public string TaskName
        {
            get => _TaskName;
            set
            {
                _TaskName = value;
                OnPropertyChanged(nameof(TaskName));
            }
        }

		string _Message;
		public string Message
		{
			get => _Message;
			set
			{
				_Message = value;
				OnPropertyChanged(nameof(Message));
			}
		}

        bool _LogToTask = true;
        public bool LogToTask
        {
			get => _LogToTask;
            set
            {
				_LogToTask = value;
				OnPropertyChanged(nameof(LogToTask));
            }
        }

        int _SelectedFrontPageTemplateID = 0;
        public int SelectedFrontPageTemplateID
        {
			get => _SelectedFrontPageTemplateID;
            set
            {
				// Choosing the current value again toggles back to 0, meaning no template: with 3
				// selected, setting 3 gives 0 and setting 5 gives 5. The properties derived from
				// the selection are raised after the change.
				_SelectedFrontPageTemplateID = _SelectedFrontPageTemplateID == value ? 0 : value; // If selected value is clicked then it is deslected.
				OnPropertyChanged(nameof(ShowMessageEntry));
				OnPropertyChanged(nameof(ShowLogToTaskEntry));
                OnPropertyChanged(nameof(ReportFrontPageTemplateName));
                OnPropertyChanged(nameof(CustomFrontPageDescription));
            }
        }

        List<int> _SelectedRecipientSiteUserIDs = new List<int>();
		public List<int> SelectedRecipientSiteUserIDs
		{
			get => _SelectedRecipientSiteUserIDs;
			set
			{
				_SelectedRecipientSiteUserIDs = value;
                // Only assigning a new list refreshes RecipientsFormatted; adding to the existing
                // list raises nothing.
                OnPropertyChanged(nameof(RecipientsFormatted));
			}
		}

		public FormattedString RecipientsFormatted
		{
            get
            {
                // Join keeps Recipients order and drops IDs that match no recipient: with A(1) and
                // B(2) loaded and [2, 9] selected, the result is "B". When Recipients is null, an
                // empty string is passed on.
                var names = Recipients?.Join(SelectedRecipientSiteUserIDs, user => user.SiteUserID, i => i, (user, i) => user.Name).ToList();
                return CalbedexUtil.GetDefaultValueFormattedString(names?.Any() == true ? string.Join(",\n", names) : "");
            }
		}

        public string ReportFrontPageTemplateName => FrontPageTemplateItems?.FirstOrDefault(x => x.ID == SelectedFrontPageTemplateID)?.Name;
        /// <summary>
        /// The message and log-to-task entries show only while no template is selected.
        /// </summary>
        public bool ShowMessageEntry => SelectedFrontPageTemplateID == 0;
        public bool ShowLogToTaskEntry => SelectedFrontPageTemplateID == 0;
		public bool ShowReportFrontPageEntry => FrontPageTemplateItems?.Any() == true;
		public string CustomFrontPageDescription => SelectedFrontPageTemplateID == 0 ? "" : Common.Utilities.L.T("The selected front page is sent instead of a message.\nIt is automatically logged to the task.");
		public bool ShowSendButton => !NoData && !IsBusy;


		public TaskReminderViewModel(int taskID)
		{
			PageTitle = L.T("Reminder");
			SelectedTaskID = taskID;
		}

		public async void Update()
		{
			// NoData stays true until data arrives, which keeps ShowSendButton false during
			// loading and after a failure.
			NoData = true;
			IsBusy = true;
			SetStatusChanged();
            try
            {
				await Task.Delay(1500);
				var data = (await Services.WS.Field.GetViewTaskReminderAsync(SelectedTaskIDs)).Value;
				TaskName = string.Join(", ", data.TaskNames);
				Recipients = data.Recipients;
				FrontPageTemplateItems = data.FrontPageTemplateItems;

				NoData = false;
				OnPropertyChanged(nameof(ShowReportFrontPageEntry));
			}
			catch (Exception ex)
			{
				// The error text depends on whether a connection is available at the time of the
				// failure.
				NoDataText = DependencyServiceFactory.AppUtils.IsInternetAvailable() ? L.T("An error occurred") : L.T("No connection");
                CrashReporting.ReportError(ex);
			}
			finally
			{
                IsBusy = false;
                SetStatusChanged();
				OnPropertyChanged(nameof(ShowSendButton));
			}

		}

		public async Task Send()
		{
			var missingFields = GetMissingFields();
			if (missingFields?.Any() == true)
			{
				Failed?.Invoke(this, (L.T("Missing fields"), string.Join("\n", missingFields)));
				return;
			}

            // Status is raised before the requests, but IsBusy is not changed here.
            SetStatusChanged();

            try
            {
				List<TaskNotificationTemplatePDF> pdfAttachments = null;
				// Template IDs above zero request PDFs; 0 means a plain message.
				if (SelectedFrontPageTemplateID > 0)
                {
					// Get PDF
					var printService = await Services.WS.GetPrintService();
					pdfAttachments = (await printService.GetNotifyTaskUserAttachmentUrlsAsync(SelectedTaskIDs, SelectedRecipientSiteUserIDs, SelectedFrontPageTemplateID)).Value;

					// Only this path checks for cancellation, since only the PDF request comes
					// before the notification.
					if (IsPageCancelled) // Page was closed before response.
						return;
				}

				var hasAttachments = pdfAttachments != null;
				// Attachments force logging: with LogToTask false and template 4 selected,
				// logToTask is true, as CustomFrontPageDescription says.
				var logToTask = LogToTask || hasAttachments;
				await Services.WS.Field.NotifyTaskUsersAsync(SelectedTaskIDs, SelectedRecipientSiteUserIDs, Message, logToTask, hasAttachments, pdfAttachments, SelectedFrontPageTemplateID);

                // The argument tells the page whether the reminder was logged to the task.
                TaskReminderSent?.Invoke(this, logToTask);
            }
            catch(Exception ex)
            {
				SetStatusChanged();
                Failed?.Invoke(this, DependencyServiceFactory.AppUtils.IsInternetAvailable() ? 
                               (L.T("An error occurred"), null) :
                               (L.T("No connection"), L.T("You must be online to send a reminder.")));

                CrashReporting.ReportError(ex);
            }
		}

        public List<string> GetMissingFields()
		{
			var missing = new List<string>();

			// Only an empty, non-null list counts as missing; a null list adds nothing, because
			// ?.Any() then yields null, not false.
			if (SelectedRecipientSiteUserIDs?.Any() == false)
				missing.Add(L.T("Recipients"));

			return missing;
		}
	}
}
