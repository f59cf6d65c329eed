/*
 * Declares ChatMode, five implicit states from None = 0, and CountResult, a mutable pair of open
 * and closed counts.
 */
namespace Field.ViewModels
{
	public enum ChatMode
	{
		None,
		NewComment,
		NewRoadblock,
		RoadblockUpdate,
		CompletingRoadblock,
	}

	/// <summary>
	/// Structuring OpenClosed Count
	/// </summary>
	public struct CountResult
	{
		public int Open;
		public int Closed;
	}
}
