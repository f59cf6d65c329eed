using System;
namespace Field.Service
{
    /// <summary>
    /// Object that holds all parameters for getting control plans in WEB and mobile
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ControlPlans
    {     

        /// <summary>
        /// Only the plan type is carried; it selects which control plans are returned.
        /// </summary>
        public ControlPlanTypeEnum ControlPlanType { get; set; }
    }
}
