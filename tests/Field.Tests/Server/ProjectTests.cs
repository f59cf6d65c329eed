using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Models;
using Field.Caching;
using Field.Views;
using Xunit;
using static RalsaRo.RPC.BaseClient;

namespace Field.Tests.Server
{
	public class ProjectTests
	{
		/// <summary>
		/// After login the app shows the project list popup; a tap on a project, the project fetched and cached,
		/// then found in the cache for the modules page.
		/// </summary>
		[Fact]
		public async Task TappingAProjectCachesItForTheModulesPage()
		{
			using var app = new LocalServerApp();
			await app.LogIn();
			var popup = await LocalServerApp.ProjectList();
			var selected = new TaskCompletionSource<(int, int)>();
			popup.ProjectSelected += (s, ids) => selected.TrySetResult(ids);

			app.TapProject(popup, "Harbour Offices");
			var (projectID, soldUnitID) = await selected.Task.WaitAsync(TimeSpan.FromSeconds(20));

			Assert.Equal((1001, 0), (projectID, soldUnitID));
			Assert.True(ModulesTabbedPage.TryGetProjectFromCache(out var project, projectID, soldUnitID));
			Assert.Equal("Harbour Offices", project.Name);
			Assert.Equal(app.Server.Data.Projects[0].Members[0].SiteUserID, project.SiteUserID);
			Assert.Equal(app.Server.BaseUrl, project.ServiceBaseUrl);
		}

		[Fact]
		public async Task AnotherUsersProjectIsRefusedAndNotCached()
		{
			using var app = new LocalServerApp();
			await app.LogIn(demo: true);

			var refused = await Assert.ThrowsAsync<ServerException>(() => UserCache.Instance.ProjectItemCache.LoadProjectItemAsync(1001, 0));

			Assert.Equal("AccessViolation", refused.ResultCode);
			Assert.False(ModulesTabbedPage.TryGetProjectFromCache(out _, 1001, 0));
		}
	}
}
