using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Field.Service
{
    /// <summary>
    /// Defines where the property should be displayed when it can be displayed on many different places.
    /// </summary>
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum PropertyUsageEnum
    {
        /// <summary>
        /// Unknown
        /// </summary>
        [JsonProperty("unknown")]
        Unknown = 0,

        /// <summary>
        /// Task
        /// </summary>
        [JsonProperty("task")]
        Task = 1,

        /// <summary>
        /// Handover
        /// </summary>
        [JsonProperty("handoverFiles")]
        HandoverFiles = 2,

        /// <summary>
        /// Box
        /// </summary>
        [JsonProperty("boxFiles")]
        BoxFiles = 3,

        /// <summary>
        /// BuildingParts
        /// </summary>
        [JsonProperty("buildingParts")]
        BuildingParts = 4,

        /// <summary>
        /// ManagementRooms
        /// </summary>
        [JsonProperty("fMRooms")]
        FmRooms = 5,

        /// <summary>
        /// Tender - Old tender
        /// </summary>
        [JsonProperty("tender")]
        Tender = 6,

        /// <summary>
        /// Members from here on have no summary; the explicit numbers 7 to 13 are what stay fixed.
        /// </summary>
        [JsonProperty("projectMetaData")]
        ProjectMetaData = 7,

        [JsonProperty("tenderRequirement")]
        TenderRequirement = 8,

        [JsonProperty("projectStandardBoxFiles")]
        ProjectStandardBoxFiles = 9,

        [JsonProperty("soldUnitsPortalFiles")]
        SoldUnitsPortalFiles = 10,

        [JsonProperty("businessPartnerMetaData")]
        BusinessPartnerMetaData = 11,

        [JsonProperty("dailyLog")]
        DailyLog = 12,

        /// <summary>
        /// 14 to 99 are unused. The special value below is kept apart from the real usages.
        /// </summary>
        [JsonProperty("ownersPortal")]
        OwnersPortal = 13,

        /// <summary>
        /// Special value used in PropertyDAO.GetAllInstancesByPropertyUsage with this value, all instances are returned regardless
        /// of usage.
        /// </summary>
        [JsonProperty("allCommmentTypes")]
        AllCommmentTypes = 100
    }
}
