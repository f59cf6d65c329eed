using System.Collections.Generic;

namespace Common.Controls.Form.Entries
{
	/// <summary>
	/// The value of a segmented control entry: its options and the one selected.
	/// </summary>
	public class SegmentedControlData
	{
		public List<SegmentedControlOption> Items { get; set; } = new List<SegmentedControlOption>();
		public string SelectedValue { get; set; }
		public string SelectedData { get; set; }
	}
}
