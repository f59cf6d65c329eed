/*
 * Names one workflow by ID, together with the ID of its work package.
 */
using System.Reflection;


namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_Workflow
    {
        public string Name { get; set; }

        public int ID { get; set; }

        public int WorkPackageID { get; set; }
    }
}
