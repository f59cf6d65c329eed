/*
 * Holds one string key with its string value, and nothing here checks keys for uniqueness.
 */
using System.Reflection;


namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_PropertyGroupKeyValue
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
