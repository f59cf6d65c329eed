/*
 * Lets the user compose and send a reminder for one task, with the page acting as a thin view over
 * a TaskReminderViewModel. The constructor wires the view model's Failed and TaskReminderSent
 * events, calls Update, then builds a toolbar and a four-section form whose entries bind to view
 * model properties. Recipient and front-page choices open SelectItemPopupPage popups, whose
 * handlers detach themselves and write the chosen IDs back to the view model. Sending wraps the
 * view model's Send in a loading popup, and the host learns the outcome through the Sent and
 * Cancelled events.
 */
using Common.Controls;
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Common.Extensions;
using Common.Resources;
using Common.Utilities;
using Common.ViewModels;
using Common.Views.Popups;
using Field.ViewModels;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Field.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TaskReminderPage : ExtendedContentPage
	{
		/// <summary>
		/// Raised when the view model reports the reminder as sent; the bool is the logToTask value
		/// passed on from the view model.
		/// </summary>
		public event EventHandler<bool> Sent;

		/// <summary>
		/// Raised only by the close toolbar item, which is added on platforms other than Android.
		/// </summary>
		public event EventHandler Cancelled;
		
		private TaskReminderViewModel ViewModel;

		public TaskReminderPage(int taskID)
		{
			this.ViewModel = new TaskReminderViewModel(taskID);
			// BindingContext is set before InitializeComponent so the XAML bindings resolve
			// against the view model from the start.
			BindingContext = ViewModel;

			InitializeComponent();

			this.ViewModel.Failed += ViewModel_Failed;
			this.ViewModel.TaskReminderSent += ViewModel_TaskReminderSent;

			// Both handlers are attached before Update, so any Failed or TaskReminderSent raised
			// during it is handled.
			this.ViewModel.Update();

			SetupToolbarItems();

			SetupUI();
		}

		private void ViewModel_TaskReminderSent(object sender, bool logToTask)
		{
			this.Sent?.Invoke(this, logToTask);
		}

		private void ViewModel_Failed(object sender, (string title, string failMessage) e)
		{
			DisplayAlert(e.title, e.failMessage, L.T("OK"));
		}

		private void SetupToolbarItems()
		{
			var sendButton = new ExtendedToolbarItem
			{
				Text = L.T("Send"),
				Order = ToolbarItemOrder.Primary,
				Priority = 1,
				Command = new ClickCommand(Send),
				IsEnabled = false
			};

			// The item starts disabled and then follows ShowSendButton, resolved against the
			// page's BindingContext.
			sendButton.SetBinding(ExtendedToolbarItem.IsEnabledProperty, nameof(ViewModel.ShowSendButton));
			ToolbarItems.Add(sendButton);

			// On Android no close item is added, so this page never raises Cancelled there.
			if (Device.RuntimePlatform != Device.Android)
				ToolbarItems.Add(ToolbarExtensions.CreateCloseButton(new ClickCommand(() =>
				{
					// IsPageCancelled is set before Cancelled is raised, so the view model already
					// holds the flag when the host reacts.
					ViewModel.IsPageCancelled = true;
					Cancelled?.Invoke(this, EventArgs.Empty);
				}), true, true));
		}

		/// <summary>
		/// The loading popup is pushed before Send is awaited and popped after it completes.
		/// </summary>
		private async void Send()
		{
			await this.Navigation.PushPopupAsyncFixed(new LoadingPopup(L.T("Sending...")), animate: true);
			await this.ViewModel.Send();
			await this.Navigation.PopPopupAsyncFixed(animate: true);
		}

		private void SetupUI()
		{
			// Each of the four sections holds one entry; the last three also pass a second view
			// model property name, one of the Show flags.
			this.ReminderFormView.Items = new System.Collections.Generic.List<FormSection>
			{
				new FormSection
				{
					Children = new System.Collections.Generic.List<FormEntry>
					{
						new NavigateMultiLineFormEntry(ViewModel, nameof(ViewModel.RecipientsFormatted))
						{
							Label = L.T("Recipients"),
							IsRequired = true,
							Clicked = OnRecipientsClicked
						}
					}
				},
				new FormSection
				{
					Children = new System.Collections.Generic.List<FormEntry>
					{
						new NavigateFormEntry(ViewModel, nameof(ViewModel.ReportFrontPageTemplateName), nameof(ViewModel.ShowReportFrontPageEntry))
						{
							Label = L.T("Custom front page"),
							Clicked = OnCustomFrontPageClicked,
						}
					}
				},
				new FormSection
				{
					Children = new System.Collections.Generic.List<FormEntry>
					{
						new TextMultiLineFormEntry(ViewModel, nameof(ViewModel.Message), nameof(ViewModel.ShowMessageEntry))
						{
							Label = L.T("Message"),
							MinimumLines = 3
						}
					}
				},
				new FormSection
				{
					Children = new System.Collections.Generic.List<FormEntry>
					{
						new BoolFormEntry(ViewModel, nameof(ViewModel.LogToTask), nameof(ViewModel.ShowLogToTaskEntry))
						{
							Label = L.T("Log to task"),
						}
					}
				},
			};
		}

		private void OnRecipientsClicked()
		{
			// Each recipient becomes a row with its company appended, e.g. Name "X" and Company
			// "Y" give "X, Y", while a blank company gives just "X". Rows whose SiteUserID is
			// already selected start checked.
			var items = ViewModel.Recipients.Select(item => new ListItem
			{
				ID = item.SiteUserID,
				Name = item.Name + (string.IsNullOrWhiteSpace(item.Company) ? "" : $", {item.Company}"),
				VerticalDetail = item.Email,
				Checked = ViewModel.SelectedRecipientSiteUserIDs.Contains(item.SiteUserID),
			}).ToList();

			var popup = new SelectItemPopupPage(L.T("Select persons"), items, new SelectItemPopupPage.Configuration
			{
				MultiSelect = true,
			});

			// Both outcome handlers remove these subscriptions, so the popup instance keeps no
			// reference to this page afterwards.
			popup.Cancelled += Recipients_OnCancelled;
			popup.ItemsSelected += Recipients_OnItemsSelected;

			this.Navigation.PushPopupAsyncFixed(popup, animate: true);
		}

		private void Recipients_OnItemsSelected(object sender, System.Collections.Generic.List<ListItem> items)
		{
			var selectItemPage = (SelectItemPopupPage) sender;
			selectItemPage.Cancelled -= Recipients_OnCancelled;
			selectItemPage.ItemsSelected -= Recipients_OnItemsSelected;

			// A null items list sets the selection to null rather than to an empty list.
			ViewModel.SelectedRecipientSiteUserIDs = items?.Select(x => x.ID).ToList();

			this.Navigation.PopPopupAsyncFixed(animate: true);
		}

		private void Recipients_OnCancelled(object sender, EventArgs e)
		{
			var selectItemPage = (SelectItemPopupPage)sender;
			selectItemPage.Cancelled -= Recipients_OnCancelled;
			selectItemPage.ItemsSelected -= Recipients_OnItemsSelected;
		}

		private void OnCustomFrontPageClicked()
		{
			var items = ViewModel.FrontPageTemplateItems.Select(item => new ListItem
			{
				ID = item.ID,
				Name = item.Name,
				Checked = ViewModel.SelectedFrontPageTemplateID == item.ID,
			})
			.OrderBy(item => item.Name)
			.ToList();

			// "None" with ID 0 is inserted after sorting so it stays first; GivenOrder keeps the
			// popup from re-sorting it.
			items.Insert(0, new ListItem
			{
				ID = 0,
				Name = L.T("None"),
				Checked = ViewModel.SelectedFrontPageTemplateID == 0
			});

			var popup = new SelectItemPopupPage(L.T("Select front page"), items, new SelectItemPopupPage.Configuration
			{
				OrderBy = SortType.GivenOrder,
				MultiSelect = false,
			});

			popup.Cancelled += CustomFrontPage_OnCancelled;
			popup.ItemSelected += CustomFrontPage_OnItemSelected;
			// A tap on the background is handled the same way as a cancel.
			popup.BackgroundClicked += CustomFrontPage_OnCancelled;

			this.Navigation.PushPopupAsyncFixed(popup, animate: true);
		}

		private void CustomFrontPage_OnItemSelected(object sender, ListItem e)
		{
			var selectItemPage = (SelectItemPopupPage)sender;
			selectItemPage.Cancelled -= CustomFrontPage_OnCancelled;
			selectItemPage.ItemSelected -= CustomFrontPage_OnItemSelected;
			selectItemPage.BackgroundClicked -= CustomFrontPage_OnCancelled;

			// An ID of 0 here means the "None" row was chosen.
			ViewModel.SelectedFrontPageTemplateID = e.ID;

			this.Navigation.PopPopupAsyncFixed(animate: true);
		}

		private void CustomFrontPage_OnCancelled(object sender, EventArgs e)
		{
			var selectItemPage = (SelectItemPopupPage)sender;
			selectItemPage.Cancelled -= CustomFrontPage_OnCancelled;
			selectItemPage.ItemSelected -= CustomFrontPage_OnItemSelected;
			selectItemPage.BackgroundClicked -= CustomFrontPage_OnCancelled;
		}

		/// <summary>
		/// Detaches the view model handlers attached in the constructor.
		/// </summary>
		protected override void DisposePage()
		{
			this.ViewModel.Failed -= ViewModel_Failed;
			this.ViewModel.TaskReminderSent -= ViewModel_TaskReminderSent;
		}
	}
}
