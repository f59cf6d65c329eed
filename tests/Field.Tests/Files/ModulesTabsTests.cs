using System.Linq;
using Field.ModuleFileStore.ViewModels;
using Field.Service;
using Field.Views;
using Xamarin.Forms;
using Xunit;
using static Field.Tests.Files.FileStoreTests;

namespace Field.Tests.Files
{
	public class ModulesTabsTests
	{
		[Theory]
		[InlineData("field", ModulesTabbedPage.FieldTab.FileStore, "Home|Locations|Box|More", 2)]
		[InlineData("field", ModulesTabbedPage.FieldTab.Modules, "Home|Locations|Box|More", 3)]
		[InlineData("freebim", ModulesTabbedPage.FieldTab.Dashboard, "Locations|Users|More", 0)]
		[InlineData("soldunit", ModulesTabbedPage.FieldTab.SoldUnitFiles, "Home|Locations|Files|More", 2)]
		[InlineData("soldunit", ModulesTabbedPage.FieldTab.FileStore, "Home|Locations|Files|More", 0)]
		public void TheProjectsModulesGiveItsTabsAndTheRequestedTabIsShownWhenThereIsOne(string kind, ModulesTabbedPage.FieldTab requested, string tabs, int shown)
		{
			using var project = new TestProject(c => Unknown, p =>
			{
				if (kind == "field")
					p.Modules.Add(CalbedexFieldModuleEnum.FileStore);
				p.HasModuleFreeBim = kind == "freebim";
				p.IsSoldUnitProject = kind == "soldunit";
			});

			var page = new ModulesTabbedPage(requested, project.Project, null);

			Assert.Equal(tabs, string.Join("|", page.Children.Select(c => c.Title)));
			Assert.Equal(shown, page.Children.IndexOf(page.CurrentPage));
		}

		[Theory]
		[InlineData(true, true, true, APP_FileStoreFolderTypeEnum.Files)]
		[InlineData(false, true, true, APP_FileStoreFolderTypeEnum.PublishedFiles)]
		[InlineData(false, false, true, APP_FileStoreFolderTypeEnum.SharedFiles)]
		[InlineData(false, false, false, APP_FileStoreFolderTypeEnum.Files)]
		public void TheBoxTabOpensTheFirstFileAreaTheProjectHas(bool files, bool published, bool shared, APP_FileStoreFolderTypeEnum opened)
		{
			using var project = new TestProject(c => Unknown, p =>
			{
				p.Modules.Add(CalbedexFieldModuleEnum.FileStore);
				p.FilesEnabled = files;
				p.PublishedFilesEnabled = published;
				p.SharedFilesEnabled = shared;
			});

			var page = new ModulesTabbedPage(ModulesTabbedPage.FieldTab.FileStore, project.Project, null);

			var folder = ((NavigationPage)page.CurrentPage).RootPage;
			Assert.Equal(opened, ((FolderViewModelBase)folder.BindingContext).FolderType);
		}
	
		/// <summary>
		/// The More tab offers the registrations the project has (School Extension: tasks, forms and both plans).
		/// </summary>
		[Fact]
		public async System.Threading.Tasks.Task TheMoreTabOffersTheProjectsRegistrations()
		{
			using var app = new Server.LocalServerApp();
			var page = await app.OpenProject(1002);

			var more = (MorePage)((NavigationPage)page.Children.Last()).RootPage;
			var sections = (System.Collections.Generic.List<Common.Controls.Form.FormSection>)typeof(MorePage)
				.GetMethod("GetListItems", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(more, null);
			var rows = sections.SelectMany(s => s.Children).OfType<Common.Controls.Form.NavigateFormEntry>().Where(e => e.Visible).Select(e => e.Label);

			Assert.Equal(new[] { "Tasks", "Forms", "Inspection plans", "Test plans" }, rows.Intersect(new[] { "Tasks", "Forms", "Inspection plans", "Test plans" }));
		}
	}
}
