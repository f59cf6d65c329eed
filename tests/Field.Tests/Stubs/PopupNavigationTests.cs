/*
 * Checks the shared popup stack through PopupNavigation.Instance: a pop takes the most recent
 * push, a background click closes a page only when its flag allows, and a back press goes to the
 * top popup before the activity fallback. Each test pushes its own pages and removes whatever is
 * still on the stack in a finally block, so a failed assertion does not leave pages behind for the
 * next test.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xunit;

namespace Field.Tests.Stubs
{
	/// <summary>
	/// The popup stack the pages rest on: the last pushed page is on top, pops go from the top, and
	/// the background and back button close only what they are allowed to.
	/// </summary>
	[Collection("PopupStack")]
	public class PopupNavigationTests
	{
		/// <summary>
		/// Counts its own OnAppearing and OnDisappearing calls, so a test can check that a push
		/// raises one appearance and a pop one disappearance.
		/// </summary>
		class CountingPopup : PopupPage
		{
			public int Appeared, Disappeared;
			protected override void OnAppearing() { base.OnAppearing(); Appeared++; }
			protected override void OnDisappearing() { base.OnDisappearing(); Disappeared++; }
		}

		[Fact]
		public async Task PopRemovesTheTopPageAndRaisesItsEvents()
		{
			var first = new CountingPopup();
			var second = new CountingPopup();
			var popped = new List<PopupPage>();
			void OnPopped(object s, PopupNavigationEventArgs e) => popped.Add(e.Page);
			PopupNavigation.Instance.Popped += OnPopped;
			try
			{
				await PopupNavigation.Instance.PushAsync(first, false);
				await PopupNavigation.Instance.PushAsync(second, false);
				// The stack is filtered to this test's two pages because other pages may already
				// be on it; the order must still be first, then second.
				Assert.Equal(new PopupPage[] { first, second }, PopupNavigation.Instance.PopupStack.Where(p => p == first || p == second));

				await PopupNavigation.Instance.PopAsync(false);

				// Only the top page, second, is popped, so Popped fires once and carries that
				// page.
				Assert.Equal(new PopupPage[] { second }, popped);
				Assert.Contains(first, PopupNavigation.Instance.PopupStack);
				Assert.DoesNotContain(second, PopupNavigation.Instance.PopupStack);
				// Tuple comparison checks both counters at once: second appeared and disappeared
				// once, while first appeared once and has not disappeared.
				Assert.Equal((1, 1), (second.Appeared, second.Disappeared));
				Assert.Equal((1, 0), (first.Appeared, first.Disappeared));
				// first is still on the stack, so pushing it a second time has to throw.
				await Assert.ThrowsAsync<System.InvalidOperationException>(() => PopupNavigation.Instance.PushAsync(first, false));
			}
			finally
			{
				PopupNavigation.Instance.Popped -= OnPopped;
				// Only pages still on the stack are removed, because removing a page that is not
				// there is not part of what this cleanup may do.
				foreach (var page in new[] { first, second }.Where(p => PopupNavigation.Instance.PopupStack.Contains(p)))
					await PopupNavigation.Instance.RemovePageAsync(page, false);
			}
		}

		[Theory]
		[InlineData(true, true)]
		[InlineData(false, false)]
		public async Task BackgroundClickClosesThePageOnlyWhenAllowed(bool closeWhenBackgroundIsClicked, bool closed)
		{
			// The two cases pair the flag with the expected outcome: true means the page leaves
			// the stack, false means it stays.
			var page = new PopupPage { CloseWhenBackgroundIsClicked = closeWhenBackgroundIsClicked };
			var clicked = 0;
			page.BackgroundClicked += (s, e) => clicked++;
			await PopupNavigation.Instance.PushAsync(page, false);
			try
			{
				page.SendBackgroundClick();
				// A short wait lets a close that the click starts finish before the stack is
				// checked.
				await Task.Delay(50);

				Assert.Equal(1, clicked);
				// The event fires in both cases, and the page stays on the stack exactly when it
				// should not close: with closed = false, Contains must be true.
				Assert.Equal(!closed, PopupNavigation.Instance.PopupStack.Contains(page));
			}
			finally
			{
				if (PopupNavigation.Instance.PopupStack.Contains(page))
					await PopupNavigation.Instance.RemovePageAsync(page, false);
			}
		}

		[Fact]
		public async Task BackButtonGoesToTheTopPopupBeforeTheActivity()
		{
			var page = new PopupPage();
			await PopupNavigation.Instance.PushAsync(page, false);
			var activityHandled = false;

			// The lambda stands for the activity's own back handling, so it must not run when a
			// popup takes the press; taken reports that the popup path handled it.
			var taken = Popup.SendBackPressed(() => activityHandled = true);
			// Polls at most 100 times, 50 ms apart, which is about five seconds, and stops as soon
			// as the page is gone.
			for (var i = 0; i < 100 && PopupNavigation.Instance.PopupStack.Contains(page); i++)
				await Task.Delay(50);

			Assert.True(taken);
			Assert.False(activityHandled);
			Assert.DoesNotContain(page, PopupNavigation.Instance.PopupStack);
		}
	}
}
