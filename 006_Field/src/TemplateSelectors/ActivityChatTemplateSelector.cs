/*
 * Chooses the list cell used for each row of an activity chat. A row that is not a ChatListItem
 * gets no template. Timestamp rows and status-change rows get their own cells. Any other row is a
 * comment, shown as incoming unless its IsOwnComment flag is set. Timestamp is tested first, so a
 * row flagged as both a timestamp and a status change renders as a timestamp.
 */
using Field.Controls.Cells;
using Field.Models;
using Xamarin.Forms;

namespace Field.TemplateSelectors
{
    public class ActivityChatTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// The four templates are created once per selector and handed back for every row, so
        /// OnSelectTemplate never allocates.
        /// </summary>
        public ActivityChatTemplateSelector()
        {
            this.IncomingMessageDataTemplate = new DataTemplate(typeof(IncomingChatMessageViewCell));
            this.OutgoingMessageDataTemplate = new DataTemplate(typeof(OutgoingChatMessageViewCell));
            this.TimestampDataTemplate = new DataTemplate(typeof(ChatTimeStampViewCell));
            this.StatusChangeDataTemplate = new DataTemplate(typeof(ChatActivityStatusViewCell));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var cht = item as ChatListItem;
            if (cht == null)
                return null;
            else if (cht.IsTimeStamp)
                return TimestampDataTemplate;
            else if (cht.IsStatusChange)
                return StatusChangeDataTemplate;
            else if (!cht.Comment.IsOwnComment)
                return IncomingMessageDataTemplate;
            else
                return OutgoingMessageDataTemplate;
        }
        
        private readonly DataTemplate IncomingMessageDataTemplate;
        private readonly DataTemplate OutgoingMessageDataTemplate;
        private readonly DataTemplate TimestampDataTemplate;
        private readonly DataTemplate StatusChangeDataTemplate;
    }
}
