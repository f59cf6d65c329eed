using Newtonsoft.Json;

namespace Field.Service
{
    /// <summary>
    /// Undefined is 0 and the default. The other values are explicit, 1 to 6.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum WEB_HandoverCompaniesDialogCompaniesShownEnum
    {
        Undefined = 0,

        /// <summary>
        /// ContractSingle
        /// </summary>
        ContractSingle = 1,

        /// <summary>
        /// Project
        /// </summary>
        Project = 2,

        /// <summary>
        /// WorkPackage
        /// </summary>
        WorkPackage = 3,

        /// <summary>
        /// ProjectAndWorkpackage
        /// </summary>
        ProjectAndWorkPackage = 4,

        /// <summary>
        /// CanBeImportedFromEnterprise
        /// </summary>
        CanBeImportedFromEnterprise = 5,

        /// <summary>
        /// AllCombined
        /// </summary>
        AllCombined = 6
    }
}
