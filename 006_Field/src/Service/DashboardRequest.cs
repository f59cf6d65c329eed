/*
 * Carries a token string and a language ID string for a dashboard request; both stay null unless
 * set.
 */
using System.Diagnostics.CodeAnalysis;

namespace Field.Service
{
    [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class DashboardRequest
    {

        public string Token { get; set; }

        public string LanguageId { get; set; }
    }
}
