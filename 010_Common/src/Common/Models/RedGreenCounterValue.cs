namespace Common.Models
{
	/// <summary>
	/// The two tallies of a red/green counter (things wrong and things right).
	/// </summary>
	public class RedGreenCounterValue
	{
		public int RedCountValue { get; set; }
		public int GreenCountValue { get; set; }

		public RedGreenCounterValue(int redCountValue, int greenCountValue)
		{
			RedCountValue = redCountValue;
			GreenCountValue = greenCountValue;
		}
	}
}
