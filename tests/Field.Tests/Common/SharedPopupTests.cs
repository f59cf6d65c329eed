using System.Linq;
using System.Threading.Tasks;
using Common.Controls;
using Common.ViewModels;
using Common.Views;
using Field.Tests.Views;
using Rg.Plugins.Popup;
using Rg.Plugins.Popup.Services;
using Xunit;
using ClosedEvent = Common.ViewModels.ActivityPopupViewModelBase.ClosedEvent;

namespace Field.Tests.CommonLibrary
{
	/// <summary>
	/// The shared popups as the pages use them: a progress popup hands its result to a caller that
	/// pops it afterwards, and the back button closes a popup only when it may.
	/// </summary>
	[Collection("PopupStack")]
	public class SharedPopupTests
	{
		public SharedPopupTests()
		{
			FormsTestPlatform.Init();
		}

		class Conversion : ActivityPopupViewModelBase
		{
			public override void Start()
			{
				IsBusy = true;
			}

			public void Succeed() => DispatchSucceededEvent();
		}

		[Fact]
		public async Task ProgressPopupReportsTheResultWhileStillShownAndNoResultWhenPoppedEarly()
		{
			// The task conversion path: push, wait for Start, read the result, then pop.
			var conversion = new Conversion();
			var page = new ActivityPopupPage(conversion);
			await PopupNavigation.Instance.PushAsync(page, false);
			var outcome = page.Start();
			conversion.Succeed();

			Assert.Equal(ClosedEvent.Popped, await outcome);
			Assert.Equal(ClosedEvent.ResultAvailable, await outcome);
			Assert.Contains(page, PopupNavigation.Instance.PopupStack);
			await PopupNavigation.Instance.RemovePageAsync(page, false);

			// Taken off the screen before the work gave a result: no result outcome.
			var unfinished = new ActivityPopupPage(new Conversion());
			await PopupNavigation.Instance.PushAsync(unfinished, false);
			var early = unfinished.Start();
			await PopupNavigation.Instance.RemovePageAsync(unfinished, false);

			Assert.Equal(ClosedEvent.Cancel, await early);
		}

		[Theory]
		[InlineData(true, true)]
		[InlineData(false, false)]
		public async Task BackButtonClosesAPopupOnlyWhenAllowed(bool closeWhenBackButtonIsClicked, bool closed)
		{
			var popup = new ExtendedPopupPage { CloseWhenBackButtonIsClicked = closeWhenBackButtonIsClicked };
			await PopupNavigation.Instance.PushAsync(popup, false);
			try
			{
				Assert.True(Popup.SendBackPressed());
				await Task.Delay(50);

				Assert.Equal(closed, !PopupNavigation.Instance.PopupStack.Contains(popup));
				Assert.Equal(closed, popup.IsDisposed);
			}
			finally
			{
				if (PopupNavigation.Instance.PopupStack.Contains(popup))
					await PopupNavigation.Instance.RemovePageAsync(popup, false);
			}
		}
	}
}
