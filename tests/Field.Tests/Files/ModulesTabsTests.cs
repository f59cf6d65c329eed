/*
 * Checks how ModulesTabbedPage builds its tabs from the current project: which tabs each kind of
 * project gets and which one is selected, which file area the Box tab opens, and which
 * registrations the More tab lists. Project rewrites the one cached current project in place, so
 * each table row replaces the flags of the row before it. Each page is built and disposed on the
 * main thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Models;
using Field.Caching;
using Field.ModuleFileStore.ViewModels;
using Field.Service;
using Field.Tests.Server;
using Field.Views;
using Xamarin.Forms;
using Xunit;

namespace Field.Tests.Files
{
	public class ModulesTabsTests
	{
		/// <summary>
		/// School Extension's project item as the app cached it, with the flags a kind of project has.
		/// </summary>
		static ProjectItem Project(string kind, Action<ProjectItem> flags = null)
		{
			var project = UserCache.Instance.ProjectItemCache.CurrentProject;
			// Every kind starts from the Field module alone, only field projects add the file
			// store, and the two booleans mark free-BIM and sold-unit projects.
			project.Modules = new List<CalbedexFieldModuleEnum> { CalbedexFieldModuleEnum.Field };
			if (kind == "field")
				project.Modules.Add(CalbedexFieldModuleEnum.FileStore);
			project.HasModuleFreeBim = kind == "freebim";
			project.IsSoldUnitProject = kind == "soldunit";
			flags?.Invoke(project);
			return project;
		}

		[Fact]
		public async Task TheProjectsModulesGiveItsTabsAndTheRequestedTabIsShownWhenThereIsOne()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(1002);
			// Each row gives the kind, the requested tab, the expected tab titles and the index of
			// the tab shown. A sold-unit project has no FileStore tab, so asking for it shows the
			// first tab, while asking for SoldUnitFiles selects Files at index 2.
			foreach (var (kind, requested, tabs, shown) in new[]
			{
				("field", ModulesTabbedPage.FieldTab.FileStore, "Home|Locations|Box|More", 2),
				("field", ModulesTabbedPage.FieldTab.Modules, "Home|Locations|Box|More", 3),
				("freebim", ModulesTabbedPage.FieldTab.Dashboard, "Locations|More features|Users|More", 0),
				("soldunit", ModulesTabbedPage.FieldTab.SoldUnitFiles, "Home|Locations|Files|More", 2),
				("soldunit", ModulesTabbedPage.FieldTab.FileStore, "Home|Locations|Files|More", 0),
			})
			{
				ModulesTabbedPage page = null;
				app.OnMain(() => page = new ModulesTabbedPage(requested, Project(kind), null));

				Assert.Equal(tabs, string.Join("|", page.Children.Select(c => c.Title)));
				Assert.Equal(shown, page.Children.IndexOf(page.CurrentPage));
				app.OnMain(page.Dispose);
			}
		}

		[Fact]
		public async Task TheBoxTabOpensTheFirstFileAreaTheProjectHas()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(1002);
			// Files, published files and shared files are tried in that order and the first one
			// enabled opens, and with none enabled the Box tab still opens Files.
			foreach (var (files, published, shared, opened) in new[]
			{
				(true, true, true, APP_FileStoreFolderTypeEnum.Files),
				(false, true, true, APP_FileStoreFolderTypeEnum.PublishedFiles),
				(false, false, true, APP_FileStoreFolderTypeEnum.SharedFiles),
				(false, false, false, APP_FileStoreFolderTypeEnum.Files),
			})
			{
				ModulesTabbedPage page = null;
				app.OnMain(() => page = new ModulesTabbedPage(ModulesTabbedPage.FieldTab.FileStore, Project("field", p =>
				{
					p.FilesEnabled = files;
					p.PublishedFilesEnabled = published;
					p.SharedFilesEnabled = shared;
				}), null));

				var folder = ((NavigationPage)page.CurrentPage).RootPage;
				Assert.Equal(opened, ((FolderViewModelBase)folder.BindingContext).FolderType);
				app.OnMain(page.Dispose);
			}
		}

		/// <summary>
		/// The More tab offers the registrations the project has (School Extension: tasks, forms and both plans).
		/// </summary>
		[Fact]
		public async Task TheMoreTabOffersTheProjectsRegistrations()
		{
			using var app = new LocalServerApp();
			var page = await app.OpenProject(1002);

			var more = (MorePage)((NavigationPage)page.Children.Last()).RootPage;
			// GetListItems is private, so reflection calls it to get the sections the More page
			// builds.
			var sections = (System.Collections.Generic.List<Common.Controls.Form.FormSection>)typeof(MorePage)
				.GetMethod("GetListItems", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(more, null);
			var rows = sections.SelectMany(s => s.Children).OfType<Common.Controls.Form.NavigateFormEntry>().Where(e => e.Visible).Select(e => e.Label);

			// Intersect keeps the order of the visible rows, so the assertion checks the order of
			// the four labels as well as their presence.
			Assert.Equal(new[] { "Tasks", "Forms", "Inspection plans", "Test plans" }, rows.Intersect(new[] { "Tasks", "Forms", "Inspection plans", "Test plans" }));
		}
	}
}
