using System.Linq;
using System.Threading.Tasks;
using Common.Controls.Form;
using Common.Droid.Controls.FormEntries;
using Common.Droid.CustomRenderers;
using Field.Tests.Views;
using Field.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace Field.Tests.Droid
{
	public class RendererTests
	{
		/// <summary>
		/// The project opens on its modules page: the platform makes the tabbed page's registered renderer, which
		/// shows the More tab's navigation page through its own renderer, and the More page's form gets its
		/// FormViewRenderer, whose FormView_Android draws the form's sections.
		/// </summary>
		[Fact]
		public async Task TheModulesPageAndTheMoreFormAreRendered()
		{
			using var app = new DroidApp();
			var page = await app.StartInProject(1002);

			var form = FormsTestPlatform.Find<FormView>(((NavigationPage)page.CurrentPage).CurrentPage);
			await Server.LocalServerApp.Until(() => Platform.GetRenderer(form) != null && form.Items.Any(), "the More page's form");
			Assert.IsType<ExtendedTabbedPageRenderer>(Platform.GetRenderer(page));
			Assert.IsType<CustomNavigationRenderer>(Platform.GetRenderer(page.CurrentPage));
			var renderer = Assert.IsType<FormViewRenderer>(Platform.GetRenderer(form));
			FormView_Android view = null;
			app.OnMain(() => view = renderer.Control);
			Assert.True(view.ChildCount > 0);
		}
	}
}
