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
	}
}
