namespace CalbedexInternal
{
	/// <summary>
	/// The unit areas are shown in; each has its symbol in CalbedexCoreUtilities.Unit.
	/// </summary>
	public enum FmAreaUnit
	{
		SquareMeter,
		SquareFoot
	}
}
