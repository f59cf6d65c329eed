/*
 * Runs view models and pages on a test Forms platform. Login with an empty email must fail before
 * the endpoint is read. An activity popup's Start task ends with the result or with Cancel. The
 * gallery moves on when the shown image is removed.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.ViewModels;
using Common.Views;
using Xunit;
using ClosedEvent = Common.ViewModels.ActivityPopupViewModelBase.ClosedEvent;

namespace Field.Tests.Views
{
	public class PageFlowTests
	{
		public PageFlowTests()
		{
			// xUnit builds a new instance for every test, so the platform is set up before each
			// test creates its pages.
			FormsTestPlatform.Init();
		}

		class TestLoginViewModel : LoginViewModelBase
		{
			public int EndpointReads;
			/// <summary>
			/// Counts reads so the empty-email test can show that validation stops before the
			/// endpoint is used.
			/// </summary>
			public override string NordeBexEndpoint { get { EndpointReads++; return "http://127.0.0.1:1/"; } }
			public override string ExternalLoginCallbackUrl => "test://login";
			public override string HelpVideosURL => null;
		}

		[Theory]
		[InlineData(null)]
		[InlineData("   ")]
		public async Task LoginRefusesAnEmptyEmail(string email)
		{
			var viewModel = new TestLoginViewModel { Email = email };
			string failure = null;
			var completed = false;
			viewModel.LoginFailed += (s, message) => failure = message;
			viewModel.LoginComplete += (s, e) => completed = true;

			await viewModel.PerformLogin();

			Assert.False(string.IsNullOrEmpty(failure));
			Assert.False(completed);
			Assert.False(viewModel.IsBusy);
			Assert.Equal(0, viewModel.EndpointReads);
		}

		class Work : ActivityPopupViewModelBase
		{
			public bool Stopped;
			public bool Started;
			/// <summary>
			/// Only marks itself busy, so the popup's task stays pending until Succeed raises the
			/// success event.
			/// </summary>
			public override void Start()
			{
				Started = true;
				IsBusy = true;
			}
			public override void Stop()
			{
				Stopped = true;
				base.Stop();
			}
			public void Succeed() => DispatchSucceededEvent();
		}

		[Fact]
		public async Task ActivityPopupStartEndsWithResultWhenTheWorkSucceeds()
		{
			var work = new Work();
			var page = new ActivityPopupPage(work);
			var succeeded = false;
			page.Succeeded += (s, e) => succeeded = true;

			var result = page.Start();
			Assert.True(work.Started);
			Assert.False(result.IsCompleted);
			work.Succeed();

			Assert.Equal(ClosedEvent.ResultAvailable, await result);
			Assert.True(succeeded);
		}

		[Fact]
		public async Task ActivityPopupMainButtonCancelsRunningWork()
		{
			var work = new Work();
			var page = new ActivityPopupPage(work, closeOnDone: true);
			ClosedEvent? closed = null;
			page.Closed += (s, e) => closed = e;

			var result = page.Start();
			// While the work is busy, the main button cancels it: the task ends with Cancel,
			// Closed reports Cancel, and Stop runs.
			work.ButtonCommand.Execute(null);

			Assert.Equal(ClosedEvent.Cancel, await result);
			Assert.Equal(ClosedEvent.Cancel, closed);
			Assert.True(work.Stopped);
			Assert.False(work.IsBusy);
		}

		[Fact]
		public void GalleryStartsAtTheGivenImageAndMovesOnWhenItIsRemoved()
		{
			var items = new List<GalleryItem>
			{
				new GalleryItem("a.jpg", "A"),
				new GalleryItem("b.jpg", "B"),
				new GalleryItem("c.jpg", "C"),
			};
			var page = new GalleryPage("b.jpg", items);
			Assert.Same(items[1], page.CurrentItem);

			// Removing the shown item moves to the next one, not the previous one.
			page.RemoveItem(items[1]);

			Assert.Same(items[2], page.CurrentItem);
		}
	}
}
