/*
 * Holds responsible groups and users. Nothing here prevents a user from appearing both in Users
 * and inside a group's own Users list.
 */
using System.Collections.Generic;
using System.Reflection;


namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_ResponsibleDetails
    {
        public List<APP_ResponsibleDetailsGroup> Groups { get; set; }

        public List<APP_ResponsibleDetailsUser> Users { get; set; }
    }
}
