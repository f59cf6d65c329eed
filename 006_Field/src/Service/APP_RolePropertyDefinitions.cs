/*
 * Links one role ID to a list of property definition master IDs, and the list is null until
 * assigned.
 */
using System.Collections.Generic;
using System.Reflection;


namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_RolePropertyDefinitions
    {
        public int RoleID { get; set; }

        public List<int> PropertyDefinitionMasterIDs { get; set; }
    }
}
