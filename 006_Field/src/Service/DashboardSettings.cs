/*
 * Holds settings for one dashboard: its ID, an edit-mode flag, a list of field settings and a list
 * of filter overrides, each list null until assigned.
 */
using System.Collections.Generic;

namespace Field.Service
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class DashboardSettings
    {
        public int DashboardID { get; set; }

        public bool EditMode { get; set; }

        public List<FieldSetting> PageFieldSettings { get; set; }

        public List<OverrideFilterSettings> OverrideFilterSettings { get; set; }
    }
}
