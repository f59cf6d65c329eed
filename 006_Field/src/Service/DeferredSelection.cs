/*
 * Names a selection by building base ID and an external ID string.
 */
namespace Field.Service
{
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class DeferredSelection
    {
        public int BuildingBaseID { get; set; }

        public string ExternalID { get; set; }
    }
}
