using System.Diagnostics.CodeAnalysis;

namespace Field.Service
{
    /// <summary>
    /// Chooses which company data is returned for project users.
    /// </summary>
    [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class EnterpriseCompany
    {
        /// <summary>
        /// This type indicates what data has to be returned for the current project users (in the current project!)
        /// </summary>
        public EnterpriseCompanyTypeEnum CompanyType { get; set; }

        /// <summary>
        /// In the Mobile apps ProjectSettings must be fetched with a few more methods than legacy - because the ServerSide_CalcDataParam variable cannot be cached, and therefore leads to expensive call again and agin
        /// Introduced v2.10.103.0
        /// </summary>
        public bool IsExcelExport { get; set; }

        /// <summary>
        /// In the Mobile apps ProjectSettings must be fetched with a few more methods than legacy - because the ServerSide_CalcDataParam variable cannot be cached, and therefore leads to expensive call again and agin
        /// v2.10.118.0
        /// </summary>
        public bool IsTemplateExport { get; set; }
    }
}
