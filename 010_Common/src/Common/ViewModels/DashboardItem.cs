namespace Common.ViewModels
{
	/// <summary>
	/// One row of a dashboard card.
	/// </summary>
	public class DashboardItem
	{
		public string Title { get; set; }

		public string Detail { get; set; }
	}
}
