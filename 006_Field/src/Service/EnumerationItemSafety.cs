/*
 * An enumeration entry with key and value strings, a severity level and a parent ID.
 */
namespace Field.Service
{
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class EnumerationItemSafety
    {
        public string Key { get; set; }
        public string Value { get; set; }
        public SeverityEnum SeverityLevel { get; set; }
        public int ParentID { get; set; }
    }
}
