using Newtonsoft.Json;

namespace Field.Service
{
    /// <summary>
    /// Defines types of folders.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum SubmittalFolderTypeEnum
    {
        /// <summary>
        /// Unknown
        /// </summary>
        [JsonProperty("unknown")]
        Unknown = 0,

        /// <summary>
        /// Folder containing all submittals
        /// </summary>
        [JsonProperty("allSubmittals")]
        AllSubmittals = 1,

        /// <summary>
        /// Folder containing upcoming submittals
        /// </summary>
        [JsonProperty("upcomingSubmittals")]
        UpcomingSubmittals = 2,

        /// <summary>
        /// Folder containing overdue submittals
        /// </summary>
        [JsonProperty("overdueSubmittals")]
        OverdueSubmittals = 3,

        /// <summary>
        /// Folder containing draft submittals
        /// </summary>
        [JsonProperty("draftSubmittals")]
        DraftSubmittals = 4,

        /// <summary>
        /// Folder containing package submittals
        /// </summary>
        [JsonProperty("packageSubmittals")]
        PackageSubmittals = 5,

        /// <summary>
        /// A submittal category folder
        /// </summary>
        [JsonProperty("customFolder")]
        CustomFolder = 6,

        /// <summary>
        /// All review submittals
        /// </summary>
        [JsonProperty("AllSubmittalReviews")]
        AllSubmittalReviews = 7,

        /// <summary>
        /// Folder containing archived submittals
        /// </summary>
        [JsonProperty("archivedSubmittals")]
        ArchivedSubmittals = 8,

        /// <summary>
        /// Review submittals where the current user is part of the review group
        /// </summary>
        [JsonProperty("mySubmittalReviews")]
        MySubmittalReviews = 9,

        /// <summary>
        /// A submittal category review folder
        /// </summary>
        [JsonProperty("customReviewFolder")]
        CustomReviewFolder = 10,

        /// <summary>
        /// A custom submittal folder
        /// </summary>
        [JsonProperty("customSubmittalFolder")]
        CustomFileFolder = 11,

        /// <summary>
        /// All submittal files
        /// </summary>
        [JsonProperty("AllSubmittalFiles")]
        AllSubmittalFiles = 12
    }
}
