using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BIMProxy;
using Common.BimEngine;
using Common.Caching.Synchronization;
using Common.Controls;
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Common.Models;
using Common.ViewModels;
using Field.Caching;
using Field.Controls;
using Field.Caching.Synchronization;
using Field.Models;
using Field.ViewModels;
using Field.ViewModels.Popups;
using FieldServer;
using Field.Views;
using Field.Views.Popups;
using Field.Tests.Views;
using RalsaRo.Geometry2D;
using Rg.Plugins.Popup.Services;
using TileEngine.TileProvider;
using Xamarin.Forms;
using SelectionMode = Field.ViewModels.SelectionMode;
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

			await PlaceTask(chosen.Drawing, new Double2(8, 7));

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

		/// <summary>
		/// Job 11 from the start: Locations → Select drawing → Ground floor → A-100 (one tap on the row closes the list
		/// only): the plan shows its rooms (with no "Drawing information has changed") and snaps to the corners of its rooms
		/// and zone; a tap inside North wing and one on its outline select it with its properties. The same list opened
		/// from a new registration's location closes, and the registration stays; there the map button shows the map.
		/// </summary>
		[Fact]
		public async Task TheGroundFloorPlanShowsItsRoomsZoneSnapPointsAndMap()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project);
			var page = await OpenGroundFloorPlan(app);
			var drawing = Model(page);
			Assert.Empty(LocalServerApp.MainPage.Navigation.ModalStack);
			await LocalServerApp.Until(() => drawing.Rooms?.Count == 2 && drawing.Selection.SnapLookup != null, "the plan's rooms and snap points");
			await Task.Delay(1500);
			Assert.Empty(LocalServerApp.Dialogs);
			Assert.Contains(new Double2(20, 15), drawing.Selection.SnapLookup.Points);
			Assert.Contains(new Double2(26, 12), drawing.Selection.SnapLookup.Points);

			foreach (var (u, v) in new[] { (8.0, 7.0), (20.0, 7.0) })
			{
				TapMap(app, page, u, v);
				await LocalServerApp.Until(() => drawing.Selection.Zones?.Contains("North wing") == true, "North wing selected at " + u);
				Assert.Contains(drawing.Selection.ZoneProperties, p => p.Key == "Fire class");
				TapMap(app, page, u, v);
				await LocalServerApp.Until(() => drawing.Selection.Zones?.Any() != true, "the sheet closed");
			}

			page = await OpenNewDefectsLocation(app);
			var compose = Assert.Single(LocalServerApp.MainPage.Navigation.ModalStack);
			await ChooseGroundFloorPlan(app, page);
			await Task.Delay(1000);
			Assert.Same(compose, Assert.Single(LocalServerApp.MainPage.Navigation.ModalStack));

			drawing = (DrawingViewModel)page.BindingContext;
			Tap(app, FormsTestPlatform.Find<DrawingPageBottomSelection>(page).FindByName<View>("DrawingTypeButton"));
			await LocalServerApp.Until(() => drawing.ShowingMap, "the map");
		}

		/// <summary>
		/// Locations (the bottom bar), then A-100 from its drawing list; the drawing shows and asks the server for its tiles.
		/// </summary>
		internal static async Task<DrawingPage> OpenGroundFloorPlan(LocalServerApp app)
		{
			app.PressTab("Locations");
			var page = (DrawingPage)LocalServerApp.Shown;
			await ChooseGroundFloorPlan(app, page);
			await LocalServerApp.Until(() => Directory.Exists(TileCache.Instance.FolderPath) && Directory.GetFiles(TileCache.Instance.FolderPath, "*.jpg").Any(), "the drawing's tiles");
			return page;
		}

		/// <summary>
		/// Home → New registration → (DEF) Defect → the Location row of its compose page: the drawing page it opens.
		/// </summary>
		static async Task<DrawingPage> OpenNewDefectsLocation(LocalServerApp app)
		{
			app.PressTab("Home");
			app.OnMain(() => ((IMenuItemController)LocalServerApp.Shown.ToolbarItems.Single(t => t.Text == "New registration")).Activate());
			await LocalServerApp.Until(() => PopupNavigation.Instance.PopupStack.OfType<SelectRegistrationTypePage>().Any(), "the type picker");
			TapRow(app, PopupNavigation.Instance.PopupStack.OfType<SelectRegistrationTypePage>().Single(), "(DEF) Defect");
			await LocalServerApp.Until(() => (LocalServerApp.MainPage.Navigation.ModalStack.LastOrDefault() as NavigationPage)?.CurrentPage is ComposeTaskPage { Title: "Defect" }, "the Defect's compose page");
			var compose = (NavigationPage)LocalServerApp.MainPage.Navigation.ModalStack.Single();
			NavigateMultiLineFormEntry location = null;
			await LocalServerApp.Until(() => (location = ((FormView)compose.CurrentPage.FindByName("EditView")).Items?.SelectMany(i => i.Children).OfType<NavigateMultiLineFormEntry>().FirstOrDefault(f => f.Label == "Location")) != null, "the Location row");
			app.OnMain(() => location.Clicked());
			await LocalServerApp.Until(() => compose.CurrentPage is DrawingPage, "the location's drawing");
			return (DrawingPage)compose.CurrentPage;
		}

		/// <summary>
		/// The drawing button of the drawing page, then the row A-100 (under Ground floor) of the drawing list it opens.
		/// </summary>
		static async Task ChooseGroundFloorPlan(LocalServerApp app, DrawingPage page)
		{
			var shown = page.Navigation.ModalStack.Count;
			Tap(app, FormsTestPlatform.Find<DrawingPageBottomSelection>(page).FindByName<View>("DrawingSelectionButton"));
			await LocalServerApp.Until(() => page.Navigation.ModalStack.Count > shown, "the drawing list");
			var list = ((NavigationPage)page.Navigation.ModalStack.Last()).CurrentPage;
			await LocalServerApp.Until(() => FormsTestPlatform.Find<Common.Controls.Tree.TreeView>(list)?.ItemsSource?.Cast<object>().Any() == true, "the levels");
			// The level of the drawing shown is open already.
			if (!FormsTestPlatform.Find<ListView>(list).ItemsSource.Cast<Common.Controls.Tree.TreeNode>().Any(n => n.Title == "A-100 Ground floor plan"))
				TapRow(app, list, "Ground floor");
			TapRow(app, list, "A-100 Ground floor plan");
			await LocalServerApp.Until(() => page.Navigation.ModalStack.Count <= shown, "the list closed");
		}

		/// <summary>
		/// A finger on an MR.Gestures view, as its platform renderer hands on the touch.
		/// </summary>
		internal static void Tap(LocalServerApp app, View view, double x = 1, double y = 1)
		{
			app.OnMain(() => ((MR.Gestures.IGestureAwareControl)view).GestureHandler.Tap(new Point(x, y)));
		}

		internal static void TapMap(LocalServerApp app, DrawingPage page, double u, double v)
		{
			var map = FormsTestPlatform.Find<DrawingTileMapView>(page);
			var pixel = map.MapToPixelSpace(new Double2(u, v));
			Tap(app, map.Content, pixel.X, pixel.Y);
		}

		static void TapRow(LocalServerApp app, Page page, string title)
		{
			var list = FormsTestPlatform.Find<ListView>(page);
			app.OnMain(() => list.NotifyRowTapped(list.ItemsSource.Cast<Common.Controls.Tree.TreeNode>().ToList().FindIndex(n => n.Title == title), null));
		}

		/// <summary>
		/// The compose page sends a task placed at a point of a drawing (and at an element, when one is named); offline
		/// it stays in the outbox (the number of unsent actions awaited).
		/// </summary>
		static async Task PlaceTask(ViewDrawing drawing, Double2 point, string elementUniqueID = null, int unsent = 0)
		{
			var place = BimSelection.From(drawing);
			place.MapPosition = point;
			place.ElementUniqueID = elementUniqueID;
			var compose = new ComposeTaskViewModel(place);
			compose.NewTask.TypeID = 1;
			compose.Title = "Crack in classroom floor";
			compose.Responsible = ProjectCache.Instance.TaskConfiguration.Subordinates.Single(r => r.Role.DisplayName == "Electrical works");
			await compose.ValidateAndSend();
			await LocalServerApp.Until(() => Outbox<TaskAction>.Instance.GetActions().Count == unsent, "the outbox to send the task");
		}

		/// <summary>
		/// The 3D button's download of the building's model (the drawing A-100).
		/// </summary>
		static async Task DownloadModel()
		{
			var download = new ModelDownloadViewModel(BimSelection.From(ProjectCache.Instance.Bim.GetDrawing("A-100-1002")));
			var done = new TaskCompletionSource<bool>();
			download.Succeeded += (s, e) => done.TrySetResult(true);
			download.Start();
			await done.Task.WaitAsync(TimeSpan.FromSeconds(20));
		}

		/// <summary>
		/// The QR codes of a room, an element and a zone open their landing pages, which show the place's
		/// information and the task placed in the room and zone at the door.
		/// </summary>
		[Fact]
		public async Task QrLandingPagesOfARoomAnElementAndAZoneShowTheirData()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project);
			await PlaceTask(ProjectCache.Instance.Bim.GetDrawing("A-100-1002"), new Double2(8, 7), "door-D01-1002");

			foreach (var (code, information) in new[]
			{
				("LandingPage|?1002|?Room|?10020|?R001-1002|?Classroom", "Room information"),
				("LandingPage|?1002|?Element3D|?10020|?door-D01-1002|?Door D-01", "Element information"),
				("LandingPage|?1002|?Zone|?North wing|?10027|?10028|?NW", "Zone information"),
			})
			{
				var page = Assert.IsAssignableFrom<LandingPage>(GenericQRParser.GetQRLandingPage(GenericQRParser.ParseQR(code)));
				var registrations = await Group(page, "Registrations");
				Assert.Equal(new[] { ("Tasks", "1") }, registrations.Select(i => (i.Name, i.Detail)));
				Assert.Equal(new[] { "Properties", "Location" }, (await Group(page, information)).Select(i => i.Name));
			}
		}

		/// <summary>
		/// The 3D button's download gets the building's model files, element index and rooms from the BIM proxy,
		/// and the 3D view opens the downloaded model with its elements.
		/// </summary>
		[Fact]
		public async Task The3DModelsFilesAreDownloadedAndOpened()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project);
			var building = ProjectCache.Instance.Bim.Buildings.Single().Building;

			await DownloadModel();

			var model = Loader.Load(building.BaseID);
			Assert.Equal(building.ID, model.BuildingID);
			Assert.Single(model.Nodes);
			Assert.Equal(new[] { "Door D-01", "Wall W-01" }, BimServer.Shared.Lucene.LuceneAccess.GetIndex(model.ElementsDirName).Values.Select(e => e.Name));
			Assert.Equal(new[] { "Classroom", "Corridor" }, Loader.LoadRooms(building.BaseID).Select(r => r.Name));
		}

		/// <summary>
		/// Offline, with the 3D model downloaded, the QR code of an element the downloaded index does not hold (added
		/// after the download) still opens its landing page with the task made for it, and offers no properties.
		/// </summary>
		[Fact]
		public async Task OfflineTheLandingPageOfAnElementMissingFromTheDownloadShowsItsTasks()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project);
			await DownloadModel();
			Android.Net.ConnectivityManager.AirplaneMode = true;
			await PlaceTask(ProjectCache.Instance.Bim.GetDrawing("A-100-1002"), new Double2(8, 7), "door-X99-1002", unsent: 1);

			var page = Assert.IsAssignableFrom<LandingPage>(GenericQRParser.GetQRLandingPage(GenericQRParser.ParseQR("LandingPage|?1002|?Element3D|?10020|?door-X99-1002|?Door X-99")));

			var registrations = await Group(page, "Registrations");
			Assert.Equal(new[] { ("Tasks", "1") }, registrations.Select(i => (i.Name, i.Detail)));
			Assert.DoesNotContain(page.ViewModel.GroupedItems, g => g.Name == "Element information");
		}

		/// <summary>
		/// A drawing of a project the user is not on (an app link or a cached ID of another site) is refused by the
		/// BIM proxy and not cached.
		/// </summary>
		[Fact]
		public async Task ADrawingOfAProjectTheUserIsNotOnIsRefused()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(1001);
			var school = app.Server.Data.FindProject(Project);
			school.Members.RemoveAll(m => m.User.Email == ServerData.UserEmail);
			var drawingID = school.Drawings.First().Drawing.ID;

			var refused = await Assert.ThrowsAnyAsync<Exception>(() => ProjectCache.Instance.Bim.LoadDrawingFromID(drawingID));

			Assert.Contains("no access to drawing " + drawingID, refused.Message);
			Assert.False(ProjectCache.Instance.Bim.TryGetDrawingFromCache(drawingID, out _));
		}

		/// <summary>
		/// From the start: A-100 opened on the Locations tab; then Home → New registration → (DEF) Defect → Location, a
		/// tap in the Classroom and Choose give the task its place on the drawing (the drawing's frame is taken as its
		/// picture), and the task is sent with it.
		/// </summary>
		[Fact]
		public async Task ChooseOnTheDrawingGivesTheTaskItsLocation()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project, demo: true);
			await OpenGroundFloorPlan(app);
			var drawing = await OpenNewDefectsLocation(app);
			await LocalServerApp.Until(() => FormsTestPlatform.Find<DrawingTileMapView>(drawing)?.Width > 0, "the drawing on the compose page");
			TapMap(app, drawing, 8, 7);
			await TapWhenShown(app, "Choose");
			await Showing<ComposeTaskPage>();
			await TapWhenShown(app, "Subject");
			await LocalServerApp.Until(() => Top().GetType() != typeof(ComposeTaskPage) && All(Top()).OfType<Entry>().Any(), "the subject's entry");
			app.OnMain(() =>
			{
				var entry = All(Top()).OfType<Entry>().First();
				entry.Text = "Crack in classroom floor";
				entry.SendCompleted();
			});
			// The chosen subject is set on the compose page once its popup has closed.
			await LocalServerApp.Until(() => All(Top()).OfType<NavigateFormEntry>().Any(e => e.Label == "Subject" && e.DisplayValue == "Crack in classroom floor"), "the subject on the compose page");
			app.OnMain(() => ((IMenuItemController)Top().ToolbarItems.Single(t => t.Text == "Send")).Activate());

			var school = app.Server.Data.FindProject(Project);
			await LocalServerApp.Until(() => school.Tasks.Any(t => t.Title == "Crack in classroom floor"), "the task on the server");
			var place = school.Tasks.Single(t => t.Title == "Crack in classroom floor").Locations.Single();
			Assert.Equal(school.Drawings.Single(d => d.Drawing.Name == "A-100 Ground floor plan").Drawing.ID, place.DrawingID);
			Assert.Equal((8, 7), ((int)Math.Round(place.MapU), (int)Math.Round(place.MapV)));
		}

		/// <summary>
		/// From the start: A-100 opened on the Locations tab, its 3D button asks to download the model, which opens in
		/// the 3D view once the engine has drawn; the AR button there answers that the device does not support AR. The
		/// filter button lists Block A's saved filters (the user's own, shared, their group's and their work package's);
		/// a picked one leaves only its elements in the model, and a filter tapped again or cleared shows all again.
		/// </summary>
		[Fact]
		public async Task The3DViewOpensItsARButtonSaysTheDeviceHasNoARAndItsFiltersChooseTheElements()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project, demo: true);
			var drawing = await OpenGroundFloorPlan(app);
			await LocalServerApp.Until(() => Model(drawing).Show3DButton, "the 3D button");

			await TapWhenShown(app, "Open3DButton");
			await LocalServerApp.Until(() => LocalServerApp.Dialogs.Any(d => d.Title == "Download model"), "the download question");
			app.PressDialog("Download");
			FrameButton ar = null;
			await LocalServerApp.Until(() => (ar = All(drawing).OfType<FrameButton>().SingleOrDefault(b => (b.Image as FileImageSource)?.File == "AugmentedReality.png")) is { IsVisible: true, IsEnabled: true }, "the 3D view with its AR button");
			app.OnMain(() => Tap(ar));

			await LocalServerApp.Until(() => LocalServerApp.Dialogs.Any(), "the AR answer");
			Assert.Equal("This device does not support AR", LocalServerApp.Dialogs.Single().Message);
			Assert.True(Model(drawing).ShowingSecondaryView);

			app.PressDialog("OK");
			var model = All(drawing).OfType<ThreeDView>().Single().engine;
			async Task<Filter3DViewModel> OpenFilters()
			{
				app.OnMain(() => Tap(All(drawing).OfType<FrameButton>().Single(b => (b.Image as FileImageSource)?.File == "FilterSelected.png" && IsShown(b))));
				return (Filter3DViewModel)(await Showing<Filter3DPage>()).BindingContext;
			}
			List<string> Titles() => LocalServerApp.Rows().Cast<Common.Models.ExtendedTreeNode>().Select(n => n.Title).ToList();
			void TapRow(string title) => app.TapRow(n => ((Common.Models.ExtendedTreeNode)n).Title == title);
			var filters = await OpenFilters();
			await LocalServerApp.Until(() => Titles().Count == 5, "the saved filters' groups");
			foreach (var group in new[] { "Personal", "Shared", "Group", "Site crew", "Work package", "Electrical installation" })
				TapRow(group);
			Assert.Equal(new[] { "Properties", "Personal", "My doors", "Shared", "Fire-rated elements", "Group", "Site crew", "Concrete walls", "Work package", "Electrical installation", "Cable routes" }, Titles());
			TapRow("Fire-rated elements");
			await LocalServerApp.Until(() => filters.VisibleElementCount == "1 element", "the shared filter's count");
			TapRow("Fire-rated elements");
			await LocalServerApp.Until(() => filters.VisibleElementCount == "2 elements", "the count with the shared filter cleared");
			TapRow("Concrete walls");
			await LocalServerApp.Until(() => filters.VisibleElementCount == "1 element", "the group's filter's count");
			await TapWhenShown(app, "OK");
			await LocalServerApp.Until(() => Top() is DrawingPage && model.VisibleIDs.SetEquals(new[] { 2 }), "only the wall in the model");
			Assert.Equal("1", Model(drawing).Filter3DCount);

			filters = await OpenFilters();
			await LocalServerApp.Until(() => filters.IsDataReady && filters.VisibleElementCount == "1 element", "the filter page with the chosen filter");
			await TapWhenShown(app, "Clear filters");
			await LocalServerApp.Until(() => LocalServerApp.Dialogs.Any(d => d.Title == "Clear filters"), "the clearing's choices");
			app.PressDialog("All");
			await LocalServerApp.Until(() => filters.VisibleElementCount == "2 elements", "every element counted");
			await TapWhenShown(app, "OK");
			await LocalServerApp.Until(() => Top() is DrawingPage && model.VisibleIDs.SetEquals(new[] { 1, 2 }), "the door and the wall in the model");
			Assert.Null(Model(drawing).Filter3DCount);
		}

		/// <summary>
		/// The page on top: a popup, else the top modal page or the main page, down to its shown page.
		/// </summary>
		static Page Top()
		{
			if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
				return Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Last();
			var modals = LocalServerApp.MainPage.Navigation.ModalStack;
			var page = modals.Count > 0 ? modals.Last() : LocalServerApp.MainPage;
			while (page is IPageContainer<Page> container && container.CurrentPage != null)
				page = container.CurrentPage;
			return page;
		}

		static async Task<T> Showing<T>() where T : Page
		{
			await LocalServerApp.Until(() => Top() is T, "the " + typeof(T).Name);
			return (T)Top();
		}

		static IEnumerable<object> All(Element element) =>
			new object[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(All))
				.Concat(element is FormView form ? form.Items.SelectMany(s => s.Children.Where(e => e.Visible)) : Enumerable.Empty<object>());

		static bool Shows(object element, string text) => element switch
		{
			FormEntry entry => entry.Label == text,
			Button button => button.Text == text,
			Label label => label.Text == text,
			Element other => other.AutomationId == text,
			_ => false,
		};

		/// <summary>
		/// Waits until the top page shows the text (on a view that is visible), then taps it.
		/// </summary>
		internal static async Task TapWhenShown(LocalServerApp app, string text)
		{
			object found = null;
			await LocalServerApp.Until(() => (found = All(Top()).FirstOrDefault(e => Shows(e, text) && (e is not VisualElement v || IsShown(v)))) != null, "'" + text + "' shown");
			app.OnMain(() => Tap(found));
		}

		static bool IsShown(VisualElement view)
		{
			for (Element each = view; each != null; each = each.Parent)
				if (each is VisualElement visual && !visual.IsVisible)
					return false;
			return true;
		}

		/// <summary>
		/// A finger's tap: a form row runs its action; a button, or the nearest view that takes taps (a tap gesture, an
		/// MR.Gestures view), gets it.
		/// </summary>
		internal static void Tap(object target)
		{
			if (target is FormEntry entry)
			{
				((Action)entry.GetType().GetProperty("Clicked").GetValue(entry))();
				return;
			}
			for (var each = (Element)target; each != null; each = each.Parent)
			{
				if (each is Button button)
				{
					((IButtonController)button).SendClicked();
					return;
				}
				if (each is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
				{
					tap.SendTapped(view);
					return;
				}
				if (each is MR.Gestures.IGestureAwareControl gestures && gestures.GestureHandler != null && each is not TileMapView)
				{
					gestures.GestureHandler.Tap(new Xamarin.Forms.Point(1, 1));
					return;
				}
			}
			throw new InvalidOperationException("nothing takes a tap on " + target);
		}

		static DrawingViewModel Model(DrawingPage page) => (DrawingViewModel)page.BindingContext;

		static async Task<ViewModelSearchable<ListItem>.ItemGroup> Group(LandingPage page, string name)
		{
			var deadline = DateTime.UtcNow.AddSeconds(10);
			while (DateTime.UtcNow < deadline)
			{
				var group = page.ViewModel.GroupedItems?.FirstOrDefault(g => g.Name == name);
				if (group != null)
					return group;
				await Task.Delay(50);
			}
			throw new TimeoutException("no group " + name + " on " + page.GetType().Name + ": " + string.Join(",", page.ViewModel.GroupedItems?.Select(g => g.Name + "=" + string.Join("/", g.Select(i => i.Name))) ?? new string[0]));
		}
	}
}
