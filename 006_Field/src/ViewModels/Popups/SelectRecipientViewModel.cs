/*
 * Holds the notification recipients and chat mode for a "Send to" popup; the OK command raises
 * RecipientsSelected with the same Recipients object held in the public field, so any edits made
 * to it before OK are what listeners receive.
 */
using System;
using Field.Service;
using Common.ViewModels;
using Common.Utilities;
using Field.Caching;

namespace Field.ViewModels.Popups
{
    public class SelectRecipientViewModel : ViewModelBase
    {
        public event EventHandler<APP_ActivityItemNotificationData> RecipientsSelected;

        public APP_ActivityItemNotificationData Recipients;
        public ChatMode Mode;

        private string _RightButtonText;
        public string RightButtonText
        {
            get { return _RightButtonText; }
            set
            {
                _RightButtonText = value;
                OnPropertyChanged(nameof(RightButtonText));
            }
        }

        public ClickCommand OKCommand { get; set; }

        public SelectRecipientViewModel(APP_ActivityItemNotificationData recipients, ChatMode mode)
        {
            Recipients = recipients;
            OKCommand = new ClickCommand(OkHandler);
            Mode = mode;
            PageTitle = L.T("Send to");
            RightButtonText = L.T("OK");
        }

        /// <summary>
        /// RecipientsSelected is null-checked, so OK with no subscriber does nothing.
        /// </summary>
        private void OkHandler()
        {
            RecipientsSelected?.Invoke(this, Recipients);
        }
    }
}
