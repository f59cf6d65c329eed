namespace Common.Utilities
{
	/// <summary>
	/// One choice of an enum form entry: its position in the list, the value stored and the text shown.
	/// </summary>
	public class EnumDataItem
	{
		public int Index { get; set; }
		public object Value { get; set; }
		public string DisplayValue { get; set; }

		public override string ToString()
		{
			return DisplayValue;
		}
	}
}
