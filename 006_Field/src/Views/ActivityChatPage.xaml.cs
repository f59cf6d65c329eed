/*
 * Shows an activity's chat log and connects the chat input control's send, recipient, attachment
 * and camera buttons to an ActivityChatViewModel. Each constructor builds the view model, binds
 * it, inflates the XAML and then calls SetupUI. SetupUI subscribes the handlers and starts loading
 * messages on a background task. When the view model raises MessagesLoaded, the page scrolls on
 * the main thread and may focus the editor. Roadblock changes are passed on through the page's own
 * event. On disappearing, the draft text and attachments go out through UnsentTextChanged, and
 * DisposePage removes every subscription SetupUI added.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Common.Controls;
using Common.DependencyServices;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using Field.Models;
using Field.ModuleFileStore.Utilities;
using Field.Service;
using Field.TemplateSelectors;
using Field.Utilities;
using Field.ViewModels;
using Field.Views.Popups;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using L = Common.Utilities.L;

namespace Field.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ActivityChatPage : ExtendedContentPage
	{
		/// <summary>
		/// OneWayToSource sends values from the page to the bound source, not back in.
		/// LayoutChildren reads this value as the usable height.
		/// </summary>
		public static readonly BindableProperty KeyboardOffsetProperty = BindableProperty.Create(
			nameof(KeyboardOffset),
			typeof(double),
			typeof(ActivityChatPage),
			0.0,
			BindingMode.OneWayToSource);

		public double KeyboardOffset
		{
			get => (double)GetValue(KeyboardOffsetProperty);
			private set => SetValue(KeyboardOffsetProperty, value);
		}

		public event EventHandler RoadblocksChanged;
		public event EventHandler<UnsentTextEventArgs> UnsentTextChanged;

		/// <summary>
		/// Carries the unsent draft text and attachments out of the page so a listener can keep
		/// them, for example to pass them into a later constructor call.
		/// </summary>
		public class UnsentTextEventArgs : EventArgs
		{
			public string UnsentText { get; }
			public List<APP_ActivityFile> UnsentAttachments { get; }

			public UnsentTextEventArgs(string unsentText, List<APP_ActivityFile> unsentAttachments)
			{
				UnsentText = unsentText;
				UnsentAttachments = unsentAttachments;
			}
		}

		private readonly ActivityChatViewModel ViewModel;

		/// <summary>
		/// BindingContext is set before InitializeComponent so XAML bindings resolve against the
		/// view model at once. SetupUI must come after InitializeComponent because it uses named
		/// controls such as ChatMessageInput.
		/// </summary>
		public ActivityChatPage(int activityID, string unsentText, List<APP_ActivityFile> unsentAttachments, ChatMode state = ChatMode.None)
		{
			ViewModel = new ActivityChatViewModel(activityID, state, unsentText, unsentAttachments);
			this.BindingContext = this.ViewModel;
			
			InitializeComponent();
			this.Title = L.T("Log and messages");
			this.SetupUI();
		}
	
		/// <summary>
		/// Opens the chat for a roadblock. When ViewModel.ProjectRoadblockID is non-zero,
		/// ViewModel_MessagesLoaded scrolls to the message with that ID instead of to the end.
		/// </summary>
		public ActivityChatPage(int activityID, int projectRoadblockID, int roadblockID, string unsentText, List<APP_ActivityFile> unsentAttachments)
		{
			ViewModel = new ActivityChatViewModel(activityID, projectRoadblockID, roadblockID, unsentText, unsentAttachments);
			this.BindingContext = this.ViewModel;
			
			InitializeComponent();
			this.Title = L.T("Log and messages");
			this.SetupUI();
		}

		private void SetupUI()
		{
			this.ChatMessageInput.SendButtonClicked += this.SendButtonClicked;
		    this.ChatMessageInput.RecipientClicked += this.ChatMessageInput_RecipientClicked;
		    this.ChatMessageInput.AttachmentButtonClicked += this.ChatMessageInput_AttachmentButtonClicked;
		    this.ChatMessageInput.CameraButtonClicked += this.ChatMessageInput_CameraButtonClicked;

		    this.ViewModel.RoadblocksChanged += this.ViewModel_RoadblocksChanged;
		    this.ViewModel.MessagesLoaded += this.ViewModel_MessagesLoaded;

            // Loading runs off the UI thread and signals completion through MessagesLoaded. The
            // handlers are subscribed before this call, so that event cannot be missed.
            Task.Run(() => this.ViewModel.LoadChatMessages());
		}

		private void ViewModel_MessagesLoaded(object sender, EventArgs e)
		{
			// MessagesLoaded can be raised from the background load task, so the scrolling and
			// focusing are marshalled to the main thread.
			MainThread.BeginInvokeOnMainThread(async () =>
			{
				ChatMessageInput.RoadblockButtonSelected = ViewModel.Mode == ChatMode.NewRoadblock;
				if (ViewModel.ProjectRoadblockID != 0) await ScrollToRoadblockMessage(ViewModel.ProjectRoadblockID);
				else await ScrollToLastMessage(delay: true);
                // The editor is focused only in a composing mode, that is, any mode other than
                // None or CompletingRoadblock. The focus happens 250 ms after the scroll.
                if (ViewModel.Mode != ChatMode.None && ViewModel.Mode != ChatMode.CompletingRoadblock)
                {
                	await Task.Delay(250);
                    ChatMessageInput.FocusOnEditor();
                }
			});
		}

		[SuppressMessage("ReSharper", "RedundantOverriddenMember")]
		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			// A positive offset replaces the available height. For example, an offset of 300 lays
			// children out 300 high whatever the page height is. A zero offset keeps the height
			// passed in.
			if (KeyboardOffset > 0)
			{
				height = KeyboardOffset;
			}

			base.LayoutChildren(x, y, width, height);
		}

		private async void ChatMessageInput_RecipientClicked(object sender, EventArgs e)
		{
			// The popup starts from the current NotificationData and mode. Page_RecipientsSelected
			// writes the choice back and closes the popup.
			var page = new SelectRecipientPage(recipients: ViewModel.NotificationData, mode: ViewModel.Mode);
			page.RecipientsSelected += Page_RecipientsSelected;
			page.Popped += this.Page_Popped;
			await this.Navigation.PushPopupAsyncFixed(page, true);
		}

		private async void Page_RecipientsSelected(object sender, APP_ActivityItemNotificationData notificationData)
		{
			ViewModel.NotificationData = notificationData;
			await this.Navigation.PopPopupAsyncFixed(true);
		}

		private void Page_Popped(object sender, EventArgs e)
		{
			// Only SelectRecipientPage instances subscribe this handler. Unhooking both events
			// here lets each popup be released after it closes.
			var x = (SelectRecipientPage)sender;
			x.RecipientsSelected -= this.Page_RecipientsSelected;
			x.Popped -= this.Page_Popped;
		}

        private async void ChatMessageInput_AttachmentButtonClicked(object sender, EventArgs e)
        {
        	var chooseFromBoxItem = new ActionSheetItem(L.T("Choose from Box"), "FileStore.png");
			var photoGallery = new ActionSheetItem(L.T("Photo library"), "Photos.png");
			var items = new List<ActionSheetItem> { photoGallery };
			// The photo library is always offered, and Box only when it is enabled.
			if (FieldUtilities.HasBoxEnabled) items.Add(chooseFromBoxItem);
			var selected = await ActionSheet.Show(items);
			// Items are compared by reference. If the sheet returns neither item, nothing happens.
			if (selected == chooseFromBoxItem)
			{
				// The callback wraps each chosen store file as a deletable, non-editable
				// DocumentFile. Its Data holds the file's AreaFileRevisionID.
				var page = new ModuleFileStore.Views.FolderPage(APP_FileStoreFolderTypeEnum.Files, null, f => 
				{
					var fi = new DocumentFile {
						Caption = f.Filename,
						OriginalPath = f.GetURL(),
						ThumbnailPath = f.ThumbnailURL,
						IsDeletable = true,
						IsEditable = false,
						Data = ModuleFileStore.Utilities.FileStoreAttachment.From(f.AreaFileRevisionID),
						OverlayImage = "FileStoreGray.png"
					};
					ViewModel.AddAttachmentsFromBox(new List<DocumentFile> { fi });
					return true;
				});
				await Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(page), true);
			}
			else if (selected == photoGallery)
			{
				DependencyServiceFactory.PhotoUtil.ShowPhotoPicker(ViewModel.AddAttachments);
			}
        }

        private async void ChatMessageInput_CameraButtonClicked(object sender, EventArgs e)
        {
			// The camera page opens only after permission is granted. A denial shows an alert and
			// stops.
			var granted = await PermissionUtil.RequestPermission(Permission.Camera);

			if (!granted)
			{
				PermissionUtil.ShowPermissionDeniedAlert(Permission.Camera);
				return;
			}

			var page = new AddChatAttachmentPhotoPage(ViewModel.AddAttachments);
			await Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(page), true);
        }

        private async void SendButtonClicked(object sender, EventArgs e)
		{
			// The send is refused when offline, so the draft stays in the view model.
			if (!DependencyServiceFactory.AppUtils.IsInternetAvailable())
			{
				await this.DisplayAlert(L.T("No connection"), L.T("Make sure you have an internet connection and try again."), L.T("OK"));
				return;
			}

			var success = await ViewModel.SendMessage();
			// Only a successful send scrolls to the newest message and is reported to the app
			// rater.
			if (success)
			{
				await this.ScrollToLastMessage(animate: true);
				CalbedexUtil.AppRater.ActivityActionPerformed();
			}
		}

	    private void ViewModel_RoadblocksChanged(object sender, EventArgs e)
	    {
	        this.RoadblocksChanged?.Invoke(this, EventArgs.Empty);
	    }

	    private async Task ScrollToLastMessage(bool animate = false, bool delay = false)
		{
			// The optional 25 ms delay is used after loading. With no items, or a null list,
			// LastOrDefault yields null and that is passed to ScrollTo.
			if (delay) await Task.Delay(25);
			var item = this.ViewModel.ChatListItems?.LastOrDefault();
			this.MessageListView.ScrollTo(item, ScrollToPosition.MakeVisible, animate);
		}

		private async Task ScrollToRoadblockMessage(int projectRoadblockId)
		{
			await Task.Delay(25);
			// Picks the first item whose Comment has the matching ProjectRoadblockId. Items with a
			// null Comment never match.
			var item = ViewModel.ChatListItems?.FirstOrDefault(listItem => listItem.Comment?.ProjectRoadblockId == projectRoadblockId);
			MessageListView.ScrollTo(item, ScrollToPosition.Start, false);
		}

	    protected override void DisposePage()
	    {
		    // Undoes every subscription made in SetupUI, then disposes the input control.
		    base.DisposePage();
		    
		    this.StatusBar?.Dispose();
		    this.ChatMessageInput.SendButtonClicked -= this.SendButtonClicked;
		    this.ChatMessageInput.RecipientClicked -= this.ChatMessageInput_RecipientClicked;
		    this.ChatMessageInput.AttachmentButtonClicked -= this.ChatMessageInput_AttachmentButtonClicked;
		    this.ChatMessageInput.CameraButtonClicked -= this.ChatMessageInput_CameraButtonClicked;

		    this.ViewModel.RoadblocksChanged -= this.ViewModel_RoadblocksChanged;
		    this.ViewModel.MessagesLoaded -= this.ViewModel_MessagesLoaded;
		    
		    this.ChatMessageInput.Dispose();
	    }

	    protected override void OnDisappearing()
	    {
		    // TrimStart drops only leading whitespace, and null text stays null. Listeners receive
		    // the draft before the base disappearing logic runs.
		    var e = new UnsentTextEventArgs(this.ViewModel.TextToSend?.TrimStart(), this.ViewModel.Attachments);
		    this.UnsentTextChanged?.Invoke(this, e);

		    base.OnDisappearing();
	    }
    }
}
