using System.Linq;
using System.Threading.Tasks;
using Common.Controls.Form;
using Common.Droid.Controls.FormEntries;
using Common.Droid.CustomRenderers;
using Field.Tests.Views;
using Field.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace Field.Tests.Droid
{
	public class RendererTests
	{
		/// <summary>
		/// The project opens on its modules page: the platform makes the tabbed page's registered renderer, which
		/// shows the current tab's navigation page through its own renderer; the More page's form gets its
		/// FormViewRenderer, whose FormView_Android draws the sections the page fills in when it appears.
		/// </summary>
		[Fact]
		public async Task TheModulesPageAndTheMoreFormAreRendered()
		{
			using var app = new Server.LocalServerApp();
			var page = await app.OpenProject(1002, demo: true);
			app.PressTab("More");
			var more = (MorePage)Server.LocalServerApp.Shown;
			var form = FormsTestPlatform.Find<FormView>(more);

			Assert.IsType<ExtendedTabbedPageRenderer>(Platform.GetRenderer(page));
			Assert.IsType<CustomNavigationRenderer>(Platform.GetRenderer(page.CurrentPage));
			var renderer = Assert.IsType<FormViewRenderer>(Platform.GetRenderer(form));
			var sections = (Android.Views.ViewGroup)renderer.Control.GetChildAt(0);
			await Server.LocalServerApp.Until(() => sections.ChildCount > 0, "the form's sections");
			Assert.All(Enumerable.Range(0, sections.ChildCount), i => Assert.IsType<FormSection_Android>(sections.GetChildAt(i)));
		}
	}
}
