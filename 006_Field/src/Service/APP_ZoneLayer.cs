/*
 * Names one zone layer by ID and holds its zones, each of which also keeps its own LayerID.
 */
using System.Collections.Generic;
using System.Reflection;


namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_ZoneLayer
    {

        public int ID { get; set; }

        public string Name { get; set; }

        public List<APP_Zone> Zones { get; set; }
    }
}
