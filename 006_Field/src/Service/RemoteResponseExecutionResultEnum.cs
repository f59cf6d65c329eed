using System.Diagnostics.CodeAnalysis;

namespace Field.Service
{
	/// <summary>
	/// Execution result of call to Server. Use to determine how to handle the call to server.
	/// </summary>
[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public enum RemoteResponseExecutionResultEnum
	{
		/// <summary>
		/// Success is 0, so default(RemoteResponseExecutionResultEnum), for example a result never
		/// set, reads as Success.
		/// </summary>
		Success = 0,			// Success.
		ServerError = 1,        // Error on server.
		AuthenticationFail = 2, // User is not authenticated.
		PermissionFail = 3,     // User doesn't have permission to execute flow.
		/// <summary>
		/// FlowFail is the only value whose comment says to try again later.
		/// </summary>
		FlowFail = 4,           // Something has gone wrong because of the Flow. Try again later.
		/// <summary>
		/// BuildingIncomplete is specific to the BIM part of Building Parts, not a general failure.
		/// </summary>
		BuildingIncomplete = 5	// BIM part of the Building Parts isn't finished yet.
	}
}
