/*
 * Checks SegmentedControl selection by option ID. A tap selects an option and exposes its Data,
 * and a repeated tap changes nothing unless IsDeselectable is set. A selection whose option is not
 * among Children is dropped, whether it is selected directly or lost when Children is replaced.
 */
using System.Collections.Generic;
using Common.Controls;
using Field.Tests.Views;
using Xunit;

namespace Field.Tests.Controls
{
	public class SegmentedControlTests
	{
		public SegmentedControlTests()
		{
			FormsTestPlatform.Init();
		}

		static SegmentedControl Control(bool deselectable)
		{
			return new SegmentedControl
			{
				IsDeselectable = deselectable,
				Children = new List<SegmentedControlOption>
				{
					new SegmentedControlOption("red") { Data = "R" },
					new SegmentedControlOption("green") { Data = "G" }
				}
			};
		}

		[Fact]
		public void TapSelectsAnOptionAndReportsItsData()
		{
			var control = Control(false);
			var changes = 0;
			control.ValueChanged += (s, e) => changes++;

			// Tapping the selected option again raises no ValueChanged, so the count stays at 1.
			control.Tap("green");
			control.Tap("green");

			Assert.Equal("green", control.SelectedOptionID);
			Assert.Equal("G", control.SelectedData);
			Assert.Equal(1, changes);
		}

		[Fact]
		public void TappingTheSelectedOptionOfADeselectableControlClearsIt()
		{
			var control = Control(true);

			control.Tap("red");
			control.Tap("red");

			Assert.Null(control.SelectedOptionID);
			Assert.Null(control.SelectedData);
		}

		[Fact]
		public void SelectionOfAnOptionThatIsGoneIsDropped()
		{
			var control = Control(false);
			// An ID with no matching option leaves nothing selected.
			control.Select("blue");
			Assert.Null(control.SelectedOptionID);

			control.Select("red");
			// Replacing Children with a list that lacks "red" clears the selection.
			control.Children = new List<SegmentedControlOption> { new SegmentedControlOption("green") };
			Assert.Null(control.SelectedOptionID);
		}
	}
}
