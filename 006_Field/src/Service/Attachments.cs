/*
 * Holds attachment settings: a list of data sources, a flag that bypasses the images-only
 * restriction on locations, and optional checklist item and comment revision IDs.
 */
using System.Collections.Generic;
using System.Reflection;


namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class Attachments
    {
        public List<BuildAttachmentDataSourceEnum> BuildAttachmentDataSources { get; set; }


        public bool BypassOnlyImagesOnLocationsRestriction { get; set; }

        public int? ChecklistItemID { get; set; }

        public int? CommentRevisionID { get; set; }

        public int? CommentRevisionAttachmentID { get; set; }
    }
}
