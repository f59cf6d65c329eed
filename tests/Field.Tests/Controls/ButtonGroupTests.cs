/*
 * Checks ScrollableButtonGroup taps. Every tap raises ButtonClicked, but only a button with an ID
 * becomes the selection and raises ValueChanged. Tapping the button that is already selected does
 * not raise ValueChanged again. FormsTestPlatform.Init runs before any control is created.
 */
using System.Collections.Generic;
using Common.Controls;
using Common.Models;
using Field.Tests.Views;
using Xunit;

namespace Field.Tests.Controls
{
	public class ButtonGroupTests
	{
		public ButtonGroupTests()
		{
			FormsTestPlatform.Init();
		}

		[Fact]
		public void TappingAButtonWithAnIdSelectsIt()
		{
			var filter = new GroupButtonItem { ID = "Level", Text = "Level" };
			var clear = new GroupButtonItem { Image = "Close.png" };
			var group = new ScrollableButtonGroup { Buttons = new List<GroupButtonItem> { filter, clear } };
			var clicked = new List<GroupButtonItem>();
			var changed = new List<GroupButtonItem>();
			group.ButtonClicked += (s, item) => clicked.Add(item);
			group.ValueChanged += (s, item) => changed.Add(item);

			group.OnButtonTapped(clear);
			group.OnButtonTapped(filter);
			group.OnButtonTapped(filter);

			Assert.Equal(new[] { clear, filter, filter }, clicked);
			// The close button has no ID, so it changes nothing. The second filter tap hits the
			// current selection.
			Assert.Equal(new[] { filter }, changed);
			Assert.Equal("Level", group.SelectedButtonID);
		}
	}
}
