/*
 * Summary values for one zone on a drawing: the zone name, counts of forms, tasks, files and
 * properties, and a URL string.
 */
using System.Reflection;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_DrawingBottomSheetItemDetails
    {
        public string ZoneName { get; set; }
        public int FormsCount { get; set; }
        public int TasksCount { get; set; }
        public int FileCount { get; set; }
        public int PropertiesCount { get; set; }
        public string DRofusURL { get; set; }
    }
}
