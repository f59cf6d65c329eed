namespace CalbedexInternal
{
	/// <summary>
	/// The currencies prices are kept in; each has its symbol in CalbedexCoreUtilities.Unit.
	/// </summary>
	public enum FmCurrency
	{
		DKK,
		SEK,
		NOK,
		USD,
		EURO,
		GBP,
		PLN,
		CHF
	}
}
