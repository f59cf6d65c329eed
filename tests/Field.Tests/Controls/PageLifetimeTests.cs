/*
 * Checks that popping an ExtendedContentPage from an ExtendedNavigationPage raises Popped once and
 * disposes the page through DisposePage. A later InvokePopped does neither again, and the root
 * page stays undisposed. CountingPage counts its DisposePage calls after the base runs.
 */
using System.Threading.Tasks;
using Common.Controls;
using Field.Tests.Views;
using Xamarin.Forms;
using Xunit;

namespace Field.Tests.Controls
{
	public class PageLifetimeTests
	{
		class CountingPage : ExtendedContentPage
		{
			public int Disposed;

			protected override void DisposePage()
			{
				base.DisposePage();
				Disposed++;
			}
		}

		public PageLifetimeTests()
		{
			FormsTestPlatform.Init();
		}

		[Fact]
		public async Task PoppedPageIsToldOnceAndDisposed()
		{
			var root = new CountingPage();
			var navigation = new ExtendedNavigationPage(root);
			var page = new CountingPage();
			var popped = 0;
			page.Popped += (s, e) => popped++;

			await navigation.PushAsync(page, false);
			await navigation.PopAsync(false);
			Assert.Equal(1, popped);

			// The second Popped notice is ignored, so both counts stay at 1.
			page.InvokePopped();
			Assert.Equal(1, popped);
			Assert.Equal(1, page.Disposed);
			Assert.True(page.IsDisposed);
			Assert.Equal(0, root.Disposed);
		}
	}
}
