namespace Common.Controls
{
	/// <summary>
	/// One segment of a <see cref="SegmentedControl"/>: the id the control selects by, the text or
	/// icon it shows, and any data the caller wants back.
	/// </summary>
	public class SegmentedControlOption
	{
		public string ID { get; set; }
		public string Text { get; set; }
		public string Icon { get; set; }
		public string Data { get; set; }

		public SegmentedControlOption(string id)
		{
			ID = id;
			Text = id;
		}

		public SegmentedControlOption(string id, string text)
		{
			ID = id;
			Text = text;
		}
	}
}
