/*
 * Tests SelectItemPopupPage and the searchable view models behind it. A single tap returns one
 * item, and multi-select collects checked rows until Done. Search filters items and drops empty
 * groups. The sort orders handle numbers inside names and deadlines.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Controls;
using Common.ViewModels;
using Common.Views.Popups;
using Xamarin.Forms;
using Xunit;

namespace Field.Tests.Views
{
	public class SelectItemTests
	{
		public SelectItemTests()
		{
			FormsTestPlatform.Init();
		}

		[Fact]
		public void PopupReturnsTheTappedItemToItsCaller()
		{
			var banana = new ListItem { Name = "Banana", ID = 2 };
			var apple = new ListItem { Name = "Apple", ID = 1 };
			var page = new SelectItemPopupPage("Fruit", new List<ListItem> { banana, apple });
			ListItem picked = null;
			List<ListItem> pickedList = null;
			page.ItemSelected += (s, item) => picked = item;
			page.ItemsSelected += (s, items) => pickedList = items;

			// The list is ordered by name by default, so the first row is Apple.
			FormsTestPlatform.Find<ListView>(page).NotifyRowTapped(0);

			Assert.Same(apple, picked);
			// A single-select tap raises both events and checks only the tapped item.
			Assert.Equal(new[] { apple }, pickedList);
			Assert.True(apple.Checked);
			Assert.False(banana.Checked);
		}

		[Fact]
		public void MultiSelectPopupReturnsTheCheckedItemsInListOrder()
		{
			var without = new ListItem { Name = "Without building", MatchName = "select_none" };
			var b = new ListItem { Name = "B" };
			var a = new ListItem { Name = "A" };
			var page = new SelectItemPopupPage("Buildings", new List<ListItem> { without, b, a },
				new SelectItemPopupPage.Configuration { MultiSelect = true, OrderBy = SortType.PositionIndex });
			List<ListItem> selected = null;
			page.ItemsSelected += (s, items) => selected = items;
			var list = FormsTestPlatform.Find<ListView>(page);

			// Taps only toggle rows; ItemsSelected waits for Done, and its result follows list
			// order, not tap order.
			list.NotifyRowTapped(2);
			list.NotifyRowTapped(0);
			Assert.Null(selected);
			FindDoneButton(page).SendClicked();

			Assert.Equal(new[] { without, a }, selected);
		}

		/// <summary>
		/// Walks the page's visual tree depth-first and returns the last button found.
		/// </summary>
		static Button FindDoneButton(Page page)
		{
			var buttons = new List<Button>();
			Collect(page, buttons);
			// Cancel, Clear, toggle and Done: Done is the last one of the row.
			return buttons.Last();
		}

		/// <summary>
		/// Descends through page content, content views and layout children, collecting buttons in
		/// tree order; other element types are not descended into.
		/// </summary>
		static void Collect(Element element, List<Button> buttons)
		{
			switch (element)
			{
				case Button button: buttons.Add(button); break;
				case ContentPage page: Collect(page.Content, buttons); break;
				case ContentView view: Collect(view.Content, buttons); break;
				case Layout<View> layout:
					foreach (var child in layout.Children)
						Collect(child, buttons);
					break;
			}
		}

		[Fact]
		public void SearchKeepsMatchingItemsAndDropsEmptyGroups()
		{
			var viewModel = new SelectItemViewModel();
			viewModel.SetCollectionFromList(new List<ViewModelSearchable<ListItem>.ItemGroup>
			{
				new ViewModelSearchable<ListItem>.ItemGroup(new[] { new ListItem { Name = "Apple pie" }, new ListItem { Name = "Pear" } }) { Name = "Sweet" },
				new ViewModelSearchable<ListItem>.ItemGroup(new[] { new ListItem { Name = "Bread" } }) { Name = "Plain" },
			});

			// The search ignores case and matches inside names, so apple finds Apple pie; Plain
			// has no match, so its group is removed.
			viewModel.PerformSearch("apple");

			var group = Assert.Single(viewModel.SearchedGroupedItems);
			Assert.Equal("Sweet", group.Name);
			Assert.Equal(new[] { "Apple pie" }, group.Select(i => i.Name));
			Assert.Equal(1, viewModel.GetItemCount());

			// An empty query brings back all three items.
			viewModel.PerformSearch("");
			Assert.Equal(3, viewModel.GetItemCount());
		}

		[Fact]
		public void NumberMarkupOrdersNumbersByValue()
		{
			var viewModel = new SelectItemViewModel();
			viewModel.SetOrderBy(SortType.NumberMarkup);
			// The names are given out of order, so a plain text sort, which puts Level 10 before
			// Level 2, would fail.
			viewModel.SetCollectionFromList(new[] { "Level 10", "Level 2", "Level 1" }.Select(n => new ListItem { Name = n }).ToList());

			Assert.Equal(new[] { "Level 1", "Level 2", "Level 10" }, viewModel.SearchedUngroupedItems.Select(i => i.Name));
		}

		class Deadline
		{
			public string Name;
			public System.DateTime? Due;
			public System.DateTime Modified;
		}

		class DeadlineList : ViewModelSearchable<Deadline>
		{
			/// <summary>
			/// Supplies each item's due date and modification time for the TaskDeadline order.
			/// </summary>
			protected override (System.DateTime? deadline, System.DateTime modified) GetOrderByDeadline(Deadline item) => (item.Due, item.Modified);
		}

		[Fact]
		public void DeadlineOrderPutsEarliestFirstAndUndatedLast()
		{
			var day = new System.DateTime(2024, 5, 1);
			var viewModel = new DeadlineList { OrderBy = SortType.TaskDeadline };
			viewModel.SetCollectionFromList(new List<Deadline>
			{
				new Deadline { Name = "none, old", Modified = day },
				new Deadline { Name = "later", Due = day.AddDays(2), Modified = day },
				new Deadline { Name = "none, new", Modified = day.AddDays(1) },
				new Deadline { Name = "sooner", Due = day.AddDays(1), Modified = day },
			});

			// Dated items come first, earliest due first; undated ones follow, newest modification
			// first.
			Assert.Equal(new[] { "sooner", "later", "none, new", "none, old" }, viewModel.SearchedUngroupedItems.Select(i => i.Name));
		}
	}
}
