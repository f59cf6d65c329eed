using System.Diagnostics.CodeAnalysis;

namespace Field.Service
{
/// <summary>
/// Values are implicit: Forward 0, Complete 1, Return 2, Update 3. Inserting a member above Update
/// would renumber the members after it.
/// </summary>
[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public enum HoldPointActionEnum
	{
		Forward = 0,		// Forward to next hold point.
		Complete,           // Complete approval in the whole chain.
		Return,				// Return to earlier hold point.
		Update				// Update when hold point is in update phase.
	}
}
