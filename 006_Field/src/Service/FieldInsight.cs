using System.Diagnostics.CodeAnalysis;

namespace Field.Service
{
    /// <summary>
    /// Parameters for the insight page.
    /// </summary>
    [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class FieldInsight
    {
        /// <summary>
        /// Used to select statuses when requesting statuses in Valuation PPO page
        /// </summary>
        public int CommentTypeID { get; set; }

        /// <summary>
        /// Used to load the correct view in PPO web and mobile
        /// </summary>
        public ViewSettings InitialViewSettings { get; set; }
    }
}
