/*
 * Holds the data for one chat list row, which can carry a timestamp, a status change text or an
 * activity comment with detail text.
 */
using Field.Service;

namespace Field.Models
{
    public class ChatListItem
    {
        public bool IsTimeStamp { get; set; }
        public string TimestampText { get; set; }

        public bool IsStatusChange { get; set; }
        public string StatusText { get; set; }

        public APP_ViewActivityComment Comment { get; set; }
        public string DetailText { get; set; }
    }
}
