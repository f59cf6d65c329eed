/*
 * Checks two button groups: a scrollable group raises a click for every tapped button but a value
 * change only when a button with an ID becomes selected, and a breadcrumb group removes its child
 * buttons when its breadcrumb list is emptied.
 */
using System.Collections.Generic;
using Common.Controls;
using Common.Models;
using Field.Controls;
using Field.Tests.Views;
using Xamarin.Forms;
using Xunit;

namespace Field.Tests.Controls
{
	public class ButtonGroupTests
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so the Forms test platform is initialised
		/// before every test.
		/// </summary>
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

			// The clear button has no ID, so it is only clicked. The first tap on filter selects
			// it and raises one change. The second tap leaves the selection as it was, so only a
			// click is raised.
			group.OnButtonTapped(clear);
			group.OnButtonTapped(filter);
			group.OnButtonTapped(filter);

			Assert.Equal(new[] { clear, filter, filter }, clicked);
			Assert.Equal(new[] { filter }, changed);
			Assert.Equal("Level", group.SelectedButtonID);
		}

		[Fact]
		public void RemovingEveryBreadcrumbRemovesTheirButtons()
		{
			var group = new BreadcrumbButtonGroup();
			// Gives the group a size before any breadcrumb is added.
			group.Layout(new Rectangle(0, 0, 320, 40));
			group.Breadcrumbs.Add(new Breadcrumb { Text = "Planned" });
			group.Breadcrumbs.Add(new Breadcrumb { Text = "Started" });
			Assert.Equal(2, group.Children.Count);

			group.Breadcrumbs.Clear();

			Assert.Empty(group.Children);
		}
	}
}
