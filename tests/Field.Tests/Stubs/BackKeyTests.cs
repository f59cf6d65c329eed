/*
 * Checks back-key handling of the app's navigation page inside an Android activity loaded with a
 * Forms application. The activity is given a test resources provider and a navigation page with
 * one pushed page, then two back presses are checked in turn.
 */
using System.Threading.Tasks;
using Common.Controls;
using Field.Tests.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace Field.Tests.Stubs
{
	public class BackKeyTests
	{
		/// <summary>
		/// Exposes the protected LoadApplication so the test can load its own application.
		/// </summary>
		class AppActivity : FormsAppCompatActivity
		{
			public void Load(Xamarin.Forms.Application application) => LoadApplication(application);
		}

		/// <summary>
		/// The back key closes the page pushed on the app's navigation page, and only on its first page ends the activity.
		/// </summary>
		[Fact]
		public async Task BackKeyPopsAPushedPageBeforeItEndsTheActivity()
		{
			FormsTestPlatform.Init();
			// Loading the application needs a system resources provider, here a test one.
			DependencyService.Register<Xamarin.Forms.Internals.ISystemResourcesProvider, Files.TestSystemResources>();
			// Loading replaces the shared Application.Current, so the previous one is kept and
			// restored in finally for other tests.
			var current = Xamarin.Forms.Application.Current;
			try
			{
				var navigation = new ExtendedNavigationPage(new ContentPage());
				var activity = new AppActivity();
				activity.Load(new Common.ExtendedApplication { MainPage = navigation });
				await navigation.PushAsync(new ContentPage());

				activity.OnBackPressed();
				// The pop is asynchronous, so the test waits until only the root page remains.
				await Server.LocalServerApp.Until(() => navigation.StackDepth == 1, "the pushed page to close");
				Assert.False(activity.IsFinishing);

				activity.OnBackPressed();
				// With only the root page left, the back press ends the activity.
				Assert.True(activity.IsFinishing);
			}
			finally
			{
				Xamarin.Forms.Application.Current = current;
			}
		}
	}
}
