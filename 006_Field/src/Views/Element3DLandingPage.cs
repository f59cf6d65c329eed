/*
 * Shows the landing page for one 3D building element, identified by a building base ID and an
 * element unique ID. Update fetches remote landing data when the internet is reachable; otherwise
 * it builds the data from offline caches. Both paths pass through SetLandingData, which adds
 * pending outbox actions for this element before handing the data to the base page. Offline, the
 * element is looked up in a downloaded Lucene index to compute a camera view location. The
 * element-info popup reports back whether its filters changed, and those results accumulate in
 * HasChangedFilters.
 */
using BimServer.Shared.Lucene;
using BIMProxy;
using Common.BimEngine;
using Common.Extensions;
using Common.Utilities;
using RalsaRo.Geometry2D;
using RalsaRo.Geometry3D;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Models;
using Field.Service;
using Field.Services;
using Field.Utilities;
using Field.Views.Popups;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Field.Views
{
	public sealed class Element3DLandingPage : LandingPage
	{
		public int BuildingBaseID;
		public bool HasChangedFilters { get; private set; }

		public string ElementUniqueID;
		private readonly List<Common.Models.Property3DFilter> PropertyFilters;
		private string ElementsDirName;
		/// <summary>
		/// Passed to the element-info page. The offline path sets it from the element's
		/// RenderColor.
		/// </summary>
		private int? ElementID;

		public Element3DLandingPage(
			int buildingBaseID,
			string elementUniqueID,
			string elementName,
			bool showRegistrations = true,
			bool openedWithQRCode = false,
			int? elementID = null,
			string elementsDirName = null,
			List<Common.Models.Property3DFilter> propertyFilters = null) : base(elementName, showRegistrations, openedWithQRCode)
		{
			InfoSectionName = L.T("Element information");
			BuildingBaseID = buildingBaseID;
			ElementUniqueID = elementUniqueID;

			PropertyFilters = propertyFilters;
			ElementsDirName = elementsDirName;
			ElementID = elementID;
			// Starts loading from the constructor; the load is async void and runs without being
			// awaited.
			Update();
		}

		protected override async void ShowControlPlan(APP_ControlPlan controlPlan)
		{
			// The item IDs are looked up by control-plan ID in the base page's map.
			var itemIDs = ControlPlanToItemIDs[controlPlan.ID];
			await Navigation.PushAsyncFixed(new ControlPlanPage(controlPlan.ID, ElementUniqueID, itemIDs, BuildingBaseID));
		}

		protected override void ShowElementInfo()
		{
			ElementInfoPage page;
			// Properties fetched remotely are passed directly. Without them the page is opened by
			// ElementID.Value, so ElementID must be non-null here.
			if (Properties != null)
				page = new ElementInfoPage(Properties, ElementID, ElementsDirName, PropertyFilters);
			else
				page = new ElementInfoPage(ElementID.Value, ElementsDirName, PropertyFilters);
			page.Popped += OnElementInfoPopped;
			// Two handlers are attached: the base handler, and one that collects the popup's
			// filter changes.
			page.Popped += ElementInfoPage_Popped;
			Navigation.PushPopupAsyncFixed(page);
		}

		//-----------------------------------------------------------------
		// Get remote data
		//-----------------------------------------------------------------
		async void LoadRemoteData(int buildingBaseId, string elementUniqueId)
		{
			// The loading status is shown only on the first load, so later refreshes do not show
			// it.
			if (IsFirstLoad)
			{
				UpdateStatus(true);
			}

			try
			{
				APP_LandingData landingData = (await Services.WS.Field.GetBuildingElementLandingDataQRAsync(buildingBaseId, elementUniqueId)).Value;
				// A null result leaves the page's data as it was.
				if (landingData != null)
				{
					Properties = landingData.Properties;
					DRofusURL = landingData.DRofusURL;
					// Properties are shown even when the array is empty.
					ShowProperties = true; //Even though the array is empty, the element may have properties
					SetLandingData(landingData);
				}
			}
			catch (Exception err)
			{
				HandleLoadRemoteDataException(err);
			}
		}

		protected override void SetLandingData(APP_LandingData landingData)
		{
			// Pending outbox actions are included only when their ElementUniqueID matches this
			// element.
			AddOutboxItemsToLandingData(landingData, (action) => action.ElementUniqueID == ElementUniqueID);
			base.SetLandingData(landingData);
		}


		//-----------------------------------------------------------------
		// Get from cache
		//-----------------------------------------------------------------
		async void GetDataFromCaches(int buildingBaseId, string elementUniqueId)
		{
			UpdateStatus(true);
			try
			{
				APP_ViewLocation location = null;

				BuildingData buildingData = ProjectCache.Instance.Bim.GetBuildingData(buildingBaseId);
				if (buildingData != null)
				{
					string dir = null;
					try
					{
						// A missing offline element index gives a null dir, so the location and
						// properties are skipped but the counts are still loaded.
						dir = Loader.GetElementsDirForOfflineBuilding(buildingBaseId);
					}
					catch (System.IO.FileNotFoundException) { }

					if (dir != null)
					{
						var result = LuceneAccess.GetElements(dir, ElementUniqueID.LYield());
						// An element missing from the downloaded index (e.g. added after the
						// download) gives no location and no properties; the counts still show.
						var element = result?.FirstOrDefault();

						if (element != null)
							location = GetLocationForElement(buildingData, element, ElementUniqueID);

						ElementsDirName = dir;
						// The element's RenderColor doubles as the ID used to open the
						// element-info page.
						ElementID = element?.RenderColor;
						ShowProperties = element != null;
					}
				}

				// The three cache lookups run one after another, each awaited.
				int taskCount = await GetTaskCount(buildingBaseId, elementUniqueId);
				var (checklistCount, completedChecklistCount) = await GetChecklistCounts(buildingBaseId, elementUniqueId);
				var controlPlanItemIDs = await GetControlPlanItemIDs(elementUniqueId);

				var landingData = new APP_LandingData
				{
					Location2 = location,
					TaskCount = taskCount,
					ChecklistCount = checklistCount,
					ChecklistCompletedCount = completedChecklistCount,
					ControlPlanItemIDs = controlPlanItemIDs,
				};
				SetLandingData(landingData);
			}
			catch (Exception err)
			{
				// The error status is shown only on the first load, but every error is reported.
				if (IsFirstLoad)
				{
					ShowErrorStatus(null);
				}
				CrashReporting.ReportError(err);
			}
		}

		/// <summary>
		/// Builds a 3D view location that looks at the element's centre from a distance at which
		/// its largest dimension fills the view. The mapping sends X to U and -Z to V, so Y is the
		/// vertical axis.
		/// </summary>
		APP_ViewLocation GetLocationForElement(BuildingData buildingData, LuceneElement element, string elementUniqueId)
		{
			BIMProxy.ViewBuilding building = buildingData.Building;

			BIMProxy.ViewDrawing drawing = null;
			Double3 center = new Double3(element.CenterX, element.CenterY, element.CenterZ);
			BIMProxy.ViewLevel level = buildingData.GetLevel(center);
			// A drawing is attached only when the element's level has a default drawing external
			// ID.
			if (!string.IsNullOrWhiteSpace(level?.DefaultDrawingExternalID))
			{
				drawing = ProjectCache.Instance.Bim.GetDrawing(level.DefaultDrawingExternalID);
			}

			// Mapping 2D
			Common.Models.Mapping2D3D mapping2D3D = new Common.Models.Mapping2D3D(new ViewUVTransformation
			{
				Origin = new ViewUVTransformationVec3(),
				UVec = new ViewUVTransformationVec3 { X = 1 },
				VVec = new ViewUVTransformationVec3 { Z = -1 },
			});

			// The target Y is the midpoint between MinY and MaxY rather than CenterY.
			Double3 elementTarget = new Double3(element.CenterX, (element.MaxY + element.MinY) / 2, element.CenterZ);
			List<double> measures = new List<double>()
			{
				element.SizeX,
				element.MaxY - element.MinY,
				element.SizeZ,
			};

			var mapping = mapping2D3D.To2D(elementTarget);
			var optimalDistance = ComputeOptimalDistanceFromCameraToObject(measures.Max());
			// The camera is pushed away in map space along the element's rotation. With rotation 0
			// and distance d, the offset is (0, -d).
			mapping += new Double2(Math.Sin(element.Rotation), -Math.Cos(element.Rotation)) * optimalDistance;
			var cameraPosition = mapping2D3D.To3D(mapping);

			if (level != null)
			{
				// With a level, the camera's Y is raised by the element's top minus the level's
				// CameraOffset; without a level there is no vertical adjustment.
				cameraPosition.Y += (element.MaxY - level.CameraOffset);
			}
			// The direction from the target to the camera is stored with its X and Z negated and
			// its Y kept.
			var dir = (cameraPosition - elementTarget);

			APP_ViewLocation viewLocation = new APP_ViewLocation
			{
				LocationTypeID = Common.Models.LocationType.Location3D.ToLocationType(),
				BuildingBaseID = this.BuildingBaseID,
				BuildingID = building.ID,
				BuildingName = building.Name,
				LevelName = level?.Name,
				LevelExternalID = level?.ExternalID,
				DrawingID = drawing?.ID,
				DrawingExternalID = drawing?.ExternalID,
				DrawingName = drawing?.Name,
				ViewBIMElements = new List<ViewBIMElement>()
				{
					new ViewBIMElement()
					{
						ElementUniqueID = elementUniqueId,
						ElementCategory = element.CategoryName,
						ElementName= element.Name,
						ElementID = element.RenderColor,
					},
				},
				Target3X = elementTarget.X,
				Target3Y = elementTarget.Y,
				Target3Z = elementTarget.Z,
				MapU = mapping.X,
				MapV = mapping.Y,
				Dir3X = -dir.X,
				Dir3Y = dir.Y,
				Dir3Z = -dir.Z,
			};

			return viewLocation;
		}

		/// <summary>
		/// Gives the distance at which a width fills the field of view. For example, width 2 with
		/// the default FOV of 1.3: tan(0.65) ≈ 0.760, so 2 / (2 × 0.760) ≈ 1.32.
		/// </summary>
		static double ComputeOptimalDistanceFromCameraToObject(double width, double FOV = 1.3, double aspectRatio = 1)
		{
			return width / (2 * Math.Tan(FOV / 2) * aspectRatio);
		}

		async Task<int> GetTaskCount(int buildingBaseId, string elementUniqueId)
		{
			// Each of these helpers fetches a project-scoped cache for the element and passes it
			// to the base overload of the same name.
			var taskListCache = ProjectCache.Instance.GetElement3DTaskListCache(ViewModel.ProjectID, buildingBaseId, elementUniqueId);
			return await GetTaskCount(taskListCache);
		}

		async Task<(int checklistCount, int completedCount)> GetChecklistCounts(int buildingBaseId, string elementUniqueId)
		{
			var listCache = ProjectCache.Instance.GetElement3DChecklistListCache(ViewModel.ProjectID, buildingBaseId, elementUniqueId, false);
			return await GetChecklistCounts(listCache);
		}

		async Task<List<ControlPlanItemIDsTuple>> GetControlPlanItemIDs(string elementUniqueId)
		{
			var listCache = ProjectCache.Instance.GetElementControlPlanRegistrationListCache(ViewModel.ProjectID, elementUniqueId);
			return await GetControlPlanItemIDs(listCache);
		}

		private void ElementInfoPage_Popped(object sender, EventArgs e)
		{
			var page = (ElementInfoPage)sender;
			page.Popped -= ElementInfoPage_Popped;
			// The OR means that once any popup reports changed filters, the flag stays true.
			HasChangedFilters |= page.HasChangedFilters;
		}

		protected override void Update()
		{
			if (Common.DependencyServices.DependencyServiceFactory.AppUtils.IsInternetAvailable())
				LoadRemoteData(BuildingBaseID, ElementUniqueID);
			else
				GetDataFromCaches(BuildingBaseID, ElementUniqueID);
		}

		public override string ToString()
		{
			// Puts the base text and this page's fields on separate lines, each indented four
			// spaces.
			return Common.Utilities.CalbedexUtil.Join("\n    ",
				base.ToString() ?? "",
				"PageTitle=" + this.Title,
				$"BuildingBaseID={BuildingBaseID}",
				"ElementUniqueID=" + ElementUniqueID);
		}
	}
}
