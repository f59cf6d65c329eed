/*
 * Groups one control plan ID with a list of its item IDs; the list stays null until a caller
 * assigns it.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Field.Service
{
    [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ControlPlanItemIDsTuple 
    {
        public int ControlPlanID { get; set; }

        public List<int> ControlPlanItemIDs { get; set; }
    }
}
