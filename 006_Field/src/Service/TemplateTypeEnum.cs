/*
 * Numbers the kinds of template, each tagged with a JsonProperty name that sometimes differs from
 * the member name: Task as TASK, ChecklistHoldPoint as holdPoint, File as boxFile and BoxApproval
 * as reviewPackage. Only Unspecified = 0 and ReflectedChecklist = 6 are set explicitly; every
 * other member counts up from the one before.
 */
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Field.Service
{
	/// <summary>
	/// Defines types of template.
	/// </summary>
[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public enum TemplateTypeEnum 
	{
		[JsonProperty("unspecified")]
		Unspecified = 0,
		[JsonProperty("checklist")]
		Checklist,
		[JsonProperty("controlplan")]
		ControlPlan,
		[JsonProperty("TASK")]
		Task,
		[JsonProperty("rfi")]
		Rfi,
		/// <summary>
		/// Value 5 is not used; numbering resumes at 6 here, so BuildingPart is 7 and BoxApproval,
		/// the last member, is 21.
		/// </summary>
		[JsonProperty("reflectedChecklist")]
		ReflectedChecklist = 6,
		[JsonProperty("buildingPart")]
		BuildingPart,
		[JsonProperty("safetyObservation")]
		SafetyObservation,
		[JsonProperty("safetyForm")]
		SafetyForm,
		[JsonProperty("tenderRequirement")]
		TenderRequirement,
		[JsonProperty("holdPoint")]
		ChecklistHoldPoint,
		[JsonProperty("safetyIssue")]
		SafetyIssue,
        [JsonProperty("soldUnitobservation")]
        SoldUnitObservation,

        [JsonProperty("BCF")]
        BoxCommentBCF,

        [JsonProperty("boxCommentGlobal")]
        BoxCommentGlobal,

        [JsonProperty("boxComment")]
        BoxCommentNormal,

        [JsonProperty("dailyLog")]
        DailyLog,

        [JsonProperty("boxFile")]
        File,

        [JsonProperty("meeting")]
        Meeting,

        [JsonProperty("safetyGoodPractice")]
        SafetyGoodPractice,
        
        [JsonProperty("reviewPackage")]
		BoxApproval
	}
}
