/*
 * Describes one group by ID and name, together with its member users, each an
 * APP_ResponsibleDetailsUser.
 */
using System.Collections.Generic;
using System.Reflection;


namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_ResponsibleDetailsGroup
    {

        public int ID { get; set; }

        public string Name { get; set; }

        public List<APP_ResponsibleDetailsUser> Users { get; set; }
    }
}
