/*
 * One waypoint as a latitude and longitude pair of doubles, with no range checks on either.
 */
namespace Field.Service
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class DroneWaypoint
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }
}
