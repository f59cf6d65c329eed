/*
 * Names the handover views with explicit, contiguous values from Undefined = 0 to
 * LeftMenuMetaReviewBuildingParts = 16, each tagged with a camel-case JsonProperty name. Because
 * every value is written out, reordering members keeps their numbers, but changing a number
 * changes which member a given integer maps to.
 */
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Field.Service
{
[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public enum HandoverViewTypeEnum
	{
		/// <summary>
		/// Undefined is 0, so a field of this type left at its default reads as Undefined.
		/// </summary>
		[JsonProperty("undefined")]
		Undefined = 0,

		[JsonProperty("allBuildingParts")]
		AllBuildingParts = 1,

		[JsonProperty("draftBuildingParts")]
		DraftBuildingParts = 2,

		[JsonProperty("fillOutBuildingParts")]
		FillOutBuildingParts = 3,

		[JsonProperty("reviewBuildingParts")]
		ReviewBuildingParts = 4,

		[JsonProperty("new")]
		New = 5,

		[JsonProperty("started")]
		Started = 6,

		[JsonProperty("done")]
		Done = 7,

		[JsonProperty("draft")]
		Draft = 8,

		[JsonProperty("readyForReview")]
		ReadyForReview = 9,

		[JsonProperty("underReview")]
		UnderReview  = 10,

		[JsonProperty("returned")]
		Returned = 11,

		[JsonProperty("reviewed")]
		Reviewed = 12,

        [JsonProperty("custom")]
        Custom = 13,

        [JsonProperty("dashboardAwaitingReview")]
        DashboardAwaitingReview = 14,

        [JsonProperty("leftMenuMetaFillOutBuildingParts")]
        LeftMenuMetaFillOutBuildingParts = 15,

        [JsonProperty("leftMenuMetaReviewBuildingParts")]
        LeftMenuMetaReviewBuildingParts = 16
	}
}
