/*
 * Immutable holder for one comment revision attachment ID, set once in the constructor and then
 * read-only.
 */
using Newtonsoft.Json;

namespace Field.Utilities
{
    public class DailyLogAttachmentData
    {
        public int CommentRevisionAttachmentID { get; }

        public DailyLogAttachmentData(int commentRevisionAttachmentID)
        {
            CommentRevisionAttachmentID = commentRevisionAttachmentID;
        }
    }
}
