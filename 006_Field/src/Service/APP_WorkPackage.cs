/*
 * Names one work package by ID and holds its workflows, each of which also carries its own
 * WorkPackageID.
 */
using System.Collections.Generic;
using System.Reflection;


namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_WorkPackage
    {
        public string Name { get; set; }

        public int ID { get; set; }

        public List<APP_Workflow> Workflows { get; set; }
    }
}
