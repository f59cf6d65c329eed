using System.Diagnostics.CodeAnalysis;

namespace Field.Service
{
	/// <summary>
	///  Defines types of roles.
	/// </summary>
[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public enum RoleTypeEnum
	{
		/// <summary>
		/// Starts at 1, so 0 matches no role. Each value names the flow that controls the role.
		/// </summary>
		Task = 1,		// Role controlled by the Task flow.
		Rfi = 2,		// Role controlled by the RFI flow.
		BoxApproval = 3,	// Role controlled by the Box approval flow.
		HandoverReview = 4,	// Role control by the Field Handover Review flow.
		SafetyReview = 5,   // Role controlled by the safety review.
		ChecklistHoldPoint = 6, // Role controlled by the checklist hold point flow.
		SafetyIssue = 7, // Role controlled by the safety issue.

        SafetyObservation = 8, // Role controlled by the safety observation.
        SoldUnitObservation = 9, // Role controlled by the sold unit observation.
        DailyLog = 10, // Role controlled by the daily log approval
        /// <summary>
        /// Activities' comment names the daily log, as does DailyLog at 10; the two stay separate
        /// numbers.
        /// </summary>
        Activities = 11, // Role controlled by the daily log
        /// <summary>
        /// SafetyGoodPractice is 12 and has no flow comment, unlike the members above it.
        /// </summary>
        SafetyGoodPractice = 12,
    }
}
