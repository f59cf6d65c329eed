using System;
using Common.ViewModels;

namespace Common.Controls.Form.Entries
{
	/// <summary>
	/// A labelled segmented control; the platform view writes the picked option into the value and
	/// calls <see cref="OnSelectionChanged"/>.
	/// </summary>
	public class SegmentedControlEntry : FormEntry<SegmentedControlData>
	{
		public bool ApportionsSegmentWidthsByContent { get; set; }
		public bool IsDeselectable { get; set; }
		public SegmentedControl.HeightSizes HeightSize { get; set; } = SegmentedControl.HeightSizes.Normal;
		public Action<string> SelectionChanged { get; set; }

		public SegmentedControlEntry()
		{
		}

		public SegmentedControlEntry(BindableViewModel bindingContext, string propertyName, string visiblePropertyName = null)
			: base(bindingContext, propertyName, visiblePropertyName)
		{
		}

		public override bool HasValue
		{
			get { return !string.IsNullOrEmpty(Value?.SelectedValue); }
		}

		public void OnSelectionChanged(string selectedData)
		{
			SelectionChanged?.Invoke(selectedData);
		}
	}
}
