/*
 * Pairs a role with an optional work description ID, which is null when absent.
 */
using System.Reflection;


namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_Subordinate
    {
        public APP_Role Role { get; set; }

        public int? WorkDescriptionID { get; set; }
    }
}
