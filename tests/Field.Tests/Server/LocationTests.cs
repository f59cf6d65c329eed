using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BIMProxy;
using Common.BimEngine;
using Common.Caching.Synchronization;
using Common.Models;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Models;
using Field.ViewModels;
using Field.ViewModels.Popups;
using Field.Views.Popups;
using RalsaRo.Geometry2D;
using TileEngine.TileProvider;
using Xunit;

namespace Field.Tests.Server
{
	public class LocationTests
	{
		const int Project = 1002;

		/// <summary>
		/// Locations → Select drawing lists the building's levels and their drawings; the ground floor plan, chosen
		/// there, opens with its tiles, the 3D button and a task placed on it through the compose page.
		/// </summary>
		[Fact]
		public async Task ChosenDrawingOpensWithTheTaskPlacedOnIt()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project);
			BimSelection chosen = null;
			var tree = new DrawingSelectionTreePage(s => chosen = s, null, Mode.ViewRegistrations);

			var levels = ((DrawingSelectionTreeViewModel)tree.BindingContext).DrawingTreeRoot.Children.Cast<Common.Models.ExtendedTreeNode>().ToList();
			Assert.Equal(new[] { "Ground floor", "First floor" }, levels.Select(l => l.Title));
			levels[0].Children.Cast<Common.Models.ExtendedTreeNode>().Single(d => d.Title == "A-100 Ground floor plan").OnClicked();
			Assert.Equal("A-100 Ground floor plan", chosen?.BimDrawing?.Name);

			var place = BimSelection.From(chosen.Drawing);
			place.MapPosition = new Double2(8, 7);
			var compose = new ComposeTaskViewModel(place);
			compose.NewTask.TypeID = 1;
			compose.Title = "Crack in classroom floor";
			compose.Responsible = ProjectCache.Instance.TaskConfiguration.Subordinates.Single(r => r.Role.DisplayName == "Electrical works");
			await compose.ValidateAndSend();
			await LocalServerApp.Until(() => Outbox<TaskAction>.Instance.GetActions().Count == 0, "the outbox to send the task");

			var drawing = new DrawingViewModel(Mode.ViewRegistrations, false, SelectionMode.Normal);
			TileProviderBase tiles = null;
			drawing.ProviderChanged += (s, provider) => tiles = provider;
			drawing.Selection = chosen;
			await LocalServerApp.Until(() => tiles != null && drawing.Has3D, "the drawing's tiles and 3D");
			Assert.Equal(new Double2(40, 30), tiles.Max);
			await LocalServerApp.Until(() => drawing.GetRegistrationItems().Any(), "the task on the drawing");
			var sign = Assert.Single(drawing.GetRegistrationItems());
			Assert.Equal(("DEF1", new Double2(8, 7)), (sign.Text, sign.Position));
		}
	}
}
