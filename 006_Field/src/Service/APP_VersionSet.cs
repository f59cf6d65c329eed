/*
 * Names one version set by ID, with a name and a description.
 */
using System.Reflection;


namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_VersionSet
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public int ID { get; set; }
    }
}
