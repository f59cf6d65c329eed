using System.Linq;
using System.Threading.Tasks;
using BIMProxy;
using Field.Models;
using Field.Service;
using Field.Tests.Views;
using Field.Utilities;
using Xamarin.Forms;
using Xunit;

namespace Field.Tests.Qr
{
	public class BreadcrumbTests
	{
		static BimSelection OnBuilding(BuildingConstructionTypeEnum type, string level)
		{
			var selection = BimSelection.From(new APP_FileStoreFile());
			selection.FileStoreFile = null;
			selection.BuildingData = new BuildingData { Building = new ViewBuilding { Name = "House", ConstructionType = type } };
			selection.BimDrawing = new BimDrawing(new ViewDrawing { Name = "Plan A" });
			selection.Level = level == null ? null : new ViewLevel { Name = level };
			return selection;
		}

		/// <summary>
		/// The drawing button's breadcrumb names the level shown, or the drawing where the building
		/// stacks drawings or the drawing has no level.
		/// </summary>
		[Theory]
		[InlineData(BuildingConstructionTypeEnum.Building, "Level 2", "Level 2")]
		[InlineData(BuildingConstructionTypeEnum.Stacking, "Level 2", "Plan A")]
		[InlineData(BuildingConstructionTypeEnum.Building, null, "Plan A")]
		public void DrawingBreadcrumbNamesTheLevelOrTheDrawing(BuildingConstructionTypeEnum type, string level, string expected)
		{
			FormsTestPlatform.Init();

			var breadcrumb = DrawingUtilities.GetFormattedDrawingBreadCrumb(OnBuilding(type, level));

			Assert.Equal(expected, breadcrumb.Spans.Single().Text);
		}

		[Fact]
		public void FileDrawingOrNoDrawingAsksForADrawing()
		{
			FormsTestPlatform.Init();
			var file = BimSelection.From(new APP_FileStoreFile());
			file.BimDrawing = new BimDrawing(new ViewDrawing { Name = "Plan A" });

			Assert.Equal("Select drawing", DrawingUtilities.GetFormattedDrawingBreadCrumb(null).Spans.Single().Text);
			Assert.Equal("Select drawing", DrawingUtilities.GetFormattedDrawingBreadCrumb(file).Spans.Single().Text);
		}
	
		/// <summary>
		/// A page pushed inside a modal navigation page names the page under it as the way back; asking for the
		/// visible page from there does not go round the modal stack.
		/// </summary>
		[Fact]
		public async Task PageInAModalNavigationPageNamesTheWayBack()
		{
			FormsTestPlatform.Init();
			DependencyService.Register<Xamarin.Forms.Internals.ISystemResourcesProvider, Files.TestSystemResources>();
			var application = Xamarin.Forms.Application.Current;
			try
			{
				Xamarin.Forms.Application.Current = new Common.ExtendedApplication { MainPage = new NavigationPage(new ContentPage()) };
				var list = new ContentPage { Title = "Registrations" };
				var modal = new NavigationPage(list);
				await Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(modal);
				await modal.PushAsync(new ContentPage { Title = "Location" });

				BreadcrumbUtilities.UpdateBreadcrumb();

				Assert.Equal("Registrations", NavigationPage.GetBackButtonTitle(list));
			}
			finally
			{
				Xamarin.Forms.Application.Current = application;
			}
		}
	}
}
