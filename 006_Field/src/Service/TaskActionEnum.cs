using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Field.Service
{
	/// <summary> Actions that can be performed in Task, RPI or Safety Observation flow.
	/// </summary>
	[SuppressMessage("ReSharper", "InconsistentNaming")]
	[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public enum TaskActionEnum
	{
		/// <summary>
		/// Values are implicit from New = 0 and run in list order to SaveDraftDailyLog at 25. Add
		/// new actions only at the end, or every later number shifts.
		/// </summary>
		[JsonProperty("new")]
		New = 0,						// TASK KEY take action = "New"; 		// Create new task. (POST)
		[JsonProperty("update")]
		Update,							// TASK KEY take action = "Update"; 	// Update task.     (PUT)
		[JsonProperty("assign")]
		Assign,							// TASK KEY take action = "Assign"; 	// Assign task to a user or company.
		[JsonProperty("approveClose")]
		ApproveClose,					// TASK KEY take action = "ApproveClose"; 	// The assigned reports that the task is completed.
		[JsonProperty("approveFollowup")]
		ApproveFollowup,				// TASK KEY take action = "ApproveFollowup"; 	// Adding a followup task to the task.
		[JsonProperty("complete")]
		Complete,						// TASK KEY take action = "Complete"; 	// Task is completed.
		[JsonProperty("reject")]
		Reject,							// TASK KEY take action = "Reject"; 	// Task is Rejected.
		[JsonProperty("checklistAssociation")]
		ChecklistAssociation,			// TASKKEY take action="ChecklistAssociation";	// Associate the checklist 

		// RFI ACTION
		[JsonProperty("updateRfi")]
		UpdateRfi,						// RFI ACTION updateRfi = "updateRfi",				//  Update RFI.
		[JsonProperty("requestInfoRfi")]
		RequestInfoRfi,					// RFI ACTION requestInfoRfi = "requestInfo",		//  RFI requesting more info from assigned.
		[JsonProperty("forwardRfi")]
		ForwardRfi,						// RFI ACTION forwardRfi = "forward",				//  RFI being forwarded to assigned.
		[JsonProperty("rejectCloseRfi")]
		RejectCloseRfi,					// RFI ACTION rejectCloseRfi = "rejectClose",		//  Rejecting closing the RFI.
		[JsonProperty("approveCloseRfi")]
		ApproveCloseRfi,					// RFI ACTION requestAssign = "approveClose",		//  Approve closing the RFI.
		/// <summary>
		/// RequestExternalInput is 13 and RequestExternalAnswer is 14. The wire name of
		/// RequestExternalAnswer is all lower case, unlike its neighbours.
		/// </summary>
		[JsonProperty("requestExternalInput")]
		RequestExternalInput,			// RFI ACTION externalRequestInput = "requestExternal",	// External Request of Input
		[JsonProperty("requestexternalanswer")]
		RequestExternalAnswer,			// RFI ACTION externalRequestAssign = "answerExternal",	// Internal Respond Request Of External Input
		/// <summary>
		/// DiscontinuedClose is a task action at 15, placed between RFI actions, so the groups are
		/// not contiguous by number.
		/// </summary>
		[JsonProperty("discontinuedClose")]
		DiscontinuedClose,				// TASK KEY take action = "DiscontinuedClose"; 		// The task isn't relevant anymore.
		[JsonProperty("discontinuedCloseRfi")]
		DiscontinuedCloseRfi,			//RFI ACTION discontinuedCloseRfi = "discontinuedClose"// The Rfi isn't relevant anymore.

		// Observation.
		[JsonProperty("createObservation")]
		CreateObservation,				// OBSERVATION KEY take action = "createObservation";
		[JsonProperty("createSafetyIssueFromObservation")]
		CreateSafetyIssueFromObservation,	// createSafetyIssueFromObservation = "createSafetyIssue",
		[JsonProperty("archiveObservation")]
		ArchiveObservation,				// createSafetyIssueFromObservation = "archiveObservation",
		[JsonProperty("requestInfoObservation")]
		RequestInfoObservation,			//updateObservation = "updateObservation"; 
										// Requesting more info in the Observation Flow

        // Daily log
        [JsonProperty("submitDailyLog")]
        SubmitDailyLog, // SubmitDailyLog = "submitDailyLog"; 
        [JsonProperty("rejectDailyLog")]
        RejectDailyLog, // RejectDailyLog = "rejectDailyLog"; 
        [JsonProperty("approveDailyLog")]
        ApproveDailyLog, // ApproveDailyLog = "approveDailyLog"; 

        // All Calbedex Safety actions.
        [JsonProperty("createGoodPracticeFromObservation")]
        CreateGoodPracticeFromObservation,

        [JsonProperty("saveDraftDailyLog")]
        SaveDraftDailyLog
    }
}
