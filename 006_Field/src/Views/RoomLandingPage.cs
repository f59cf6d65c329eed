/*
 * Shows a landing page for one room, identified by building base ID and room external ID. It fills
 * the page from the server when online and from local caches otherwise. Update picks the source,
 * and both paths end in SetLandingData, which adds matching outbox items before the base class
 * renders. The offline path rebuilds what the server would send: a view location and zoom box
 * derived from BIM building data and the room's triangulated geometry, plus task, checklist and
 * control plan counts read from per-room caches. Control plans and element info open further pages
 * using the stored building and room IDs.
 */
using BIMProxy;
using BimServer.Shared.Lucene.Model;
using Common.DependencyServices;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using RalsaRo.Geometry2D;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Models;
using Field.Service;
using Field.Services;
using Field.Utilities;
using Field.Views.Popups;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Xamarin.Forms;
using Common.Controls;
using Common.ViewModels;

namespace Field.Views
{
    public sealed class RoomLandingPage:LandingPage
    {
        public string RoomName;
        public int BuildingBaseID;
        public string RoomExternalID;

        public RoomLandingPage(int buildingBaseID, string roomExternalID, string roomDisplayName, bool showRegistrations=true, bool openedWithQRCode=false) : base(roomDisplayName, showRegistrations, openedWithQRCode)
        {
            InfoSectionName = L.T("Room information");
            RoomName = roomDisplayName;
            BuildingBaseID = buildingBaseID;
            RoomExternalID = roomExternalID;
            // Update reads BuildingBaseID and RoomExternalID, so it must run after both are
            // assigned.
            Update();
        }

        protected override async void ShowControlPlan(APP_ControlPlan controlPlan)
        {
            // Looks up the object IDs stored for this plan's ID and hands them, with the room
            // identifiers, to the control plan page.
            List<int> objectIDs = ControlPlanToItemIDs[controlPlan.ID];
            await Navigation.PushAsyncFixed(new ControlPlanPage(controlPlan.ID, BuildingBaseID, RoomExternalID, objectIDs));
        }

        protected override void ShowElementInfo()
        {
            // Uses the properties already loaded from the server when present; otherwise the info
            // page receives the room and building IDs and looks them up itself.
            ElementInfoPage elementInfoPage = Properties != null
                ? new ElementInfoPage(Properties)
                : new ElementInfoPage(RoomExternalID, BuildingBaseID);
            elementInfoPage.Popped += OnElementInfoPopped;
            Navigation.PushPopupAsyncFixed(elementInfoPage);
        }

        private async void LoadRemoteData(int buildingBaseID, String roomExternalID)
        {
            // The busy status appears only on the first load; later refreshes do not show it.
            if (IsFirstLoad)
                UpdateStatus(true);
            try
            {
                APP_LandingData landingData = (await global::Field.Services.WS.Field.GetRoomLandingDataQRAsync(buildingBaseID, roomExternalID)).Value;
                // A null result leaves the page as it was; properties and the link are assigned
                // only when data arrives.
                if (landingData != null)
                {
                    Properties = landingData.Properties;
                    DRofusURL = landingData.DRofusURL;
                    ShowProperties = true;
                    SetLandingData(landingData);
                }
            }
            catch (Exception exception)
            {
                HandleLoadRemoteDataException(exception);
            }
        }

        protected override void SetLandingData(APP_LandingData landingData)
        {
            // Queued outbox actions whose RoomExternalID matches this room are merged in before
            // the base class renders, so they are included in what is shown.
            AddOutboxItemsToLandingData(landingData, action => action.RoomExternalID == RoomExternalID);
            base.SetLandingData(landingData);
        }

        private async void GetDataFromCaches(int buildingBaseID, String roomExternalID)
        {
            UpdateStatus(true);
            try
            {
                // Properties are shown only when the room is found in the local index; a missing
                // room still lets the counts load.
                LuceneRoom room = RoomUtilities.GetLuceneRoom(buildingBaseID, roomExternalID);
                if (room != null)
                    ShowProperties = true;

                //Get room location from view
                APP_ViewLocation viewLocation = null;
                AABS roomBoundingBox = null;
                BuildingData buildingData = ProjectCache.Instance.Bim.GetBuildingData(buildingBaseID);
                var roomList = buildingData?.Rooms;
                if (roomList != null)
                {
                    // The room's level is the first level whose elevation the room intersects; if
                    // none matches, the location and zoom box stay null.
                    ViewLevel viewLevel = buildingData.Levels.FirstOrDefault(x => RoomUtilities.Intersect(room, x.Elevation));
                    if (viewLevel != null)
                    {
                        // Takes the first RoomData entry on that level and uses its Room2Site
                        // mapping for the geometry.
                        RoomData roomData = roomList.Find(rd => rd.LevelID == viewLevel.ID);
                        var locationData = GetLocationForRoom(buildingData, roomData, room);
                        viewLocation = locationData.Item1;
                        roomBoundingBox = locationData.Item2;
                    }
                }
                //Get other info
                int taskCount = await GetTaskCount(buildingBaseID, roomExternalID);
                (int checklistCount, int completedChecklistCount) = await GetChecklistCounts(buildingBaseID, roomExternalID);

                List<ControlPlanItemIDsTuple> controlPlanItemIDs = await GetControlPlanItemIDs(roomExternalID);
                
                // The zoom box bounds stay null when no bounding box could be built.
                APP_LandingData landingData = new APP_LandingData {
                    Location2 = viewLocation,
                    ZoomBoundingBoxMinX = roomBoundingBox?.Min.X,
                    ZoomBoundingBoxMinY = roomBoundingBox?.Min.Y,
                    ZoomBoundingBoxMaxX = roomBoundingBox?.Max.X,
                    ZoomBoundingBoxMaxY = roomBoundingBox?.Max.Y,
                    TaskCount = taskCount,
                    ChecklistCount = checklistCount,
                    ChecklistCompletedCount = completedChecklistCount,
                    ControlPlanItemIDs = controlPlanItemIDs,

                };
                SetLandingData(landingData);
            }
            catch (Exception exception)
            {
                // The error status is shown only on the first load, but every failure is reported.
                if (IsFirstLoad)
                    ShowErrorStatus();
                CrashReporting.ReportError(exception);
            }
        }


        /// <summary>
        /// Builds a Room-type location from the building, the room's level, that level's default
        /// drawing if it has one, and the room's index entry. It pairs this with the room's 2D
        /// bounding box in the drawing plane.
        /// </summary>
        private (APP_ViewLocation location,AABS boundingBox) GetLocationForRoom(BuildingData buildingData, RoomData roomData, LuceneRoom luceneRoom)
        {
            ViewBuilding building = buildingData.Building;
            int levelID = roomData.LevelID;
            var level = buildingData.GetLevel(levelID);
            ViewDrawing drawing = null;
            // Without a default drawing, the drawing fields stay null and the bounding box falls
            // back to the level plane.
            if (!string.IsNullOrWhiteSpace(level.DefaultDrawingExternalID))
                drawing = ProjectCache.Instance.Bim.GetDrawing(level.DefaultDrawingExternalID);
            
            APP_ViewLocation viewLocation = new APP_ViewLocation {
                LocationTypeID = LocationUtilities.ToLocationType(LocationType.Room),
                BuildingBaseID = building.BaseID,
                BuildingID = building.ID,
                BuildingName = building.Name,
                LevelName = level.Name,
                LevelExternalID = level.ExternalID,
                DrawingID = drawing?.ID,
                DrawingExternalID = drawing?.ExternalID,
                DrawingName = drawing?.Name,
                RoomExternalID = luceneRoom?.UniqueID,
                RoomName = RoomUtilities.GetDisplayName(luceneRoom),
            };

            AABS roomBoundingBox = GetBoundingBoxForRoom(drawing,level,luceneRoom, new Mapping2D3D(roomData.Room2Site));
            return (viewLocation, roomBoundingBox);
        }

        /// <summary>
        /// The cache overload does the counting; this method only selects the per-room task cache
        /// for the current project.
        /// </summary>
        private async Task<int> GetTaskCount(int buildingBaseId, string roomExternalId)
        {
            TaskListCache cache = ProjectCache.Instance.GetRoomTaskListCache(ViewModel.ProjectID, buildingBaseId, roomExternalId);
            return await GetTaskCount(cache);
        }

        private async Task<(int checklistCount, int completedChecklistCount)> GetChecklistCounts(int buildingBaseId, string roomExternalId)
        {
            ChecklistListCache cache = ProjectCache.Instance.GetRoomChecklistListCache(ViewModel.ProjectID, buildingBaseId, roomExternalId, false);
            return await GetChecklistCounts(cache);
        }

        private async Task<List<ControlPlanItemIDsTuple>> GetControlPlanItemIDs(string roomExternalID)
        {
            ControlPlanRegistrationListCache cache = ProjectCache.Instance.GetRoomControlPlanRegistrationListCache(ViewModel.ProjectID, roomExternalID);
            return await GetControlPlanItemIDs(cache);
        }

        /// <summary>
        /// Returns null unless the room has both elevations and a drawing-plane mapping exists.
        /// Points from the room's triangle XML are treated as 2D room coordinates, lifted to site
        /// space with roomToSite, then projected into the drawing plane. The box spans the points
        /// picked by the triangle indices.
        /// </summary>
        private AABS GetBoundingBoxForRoom(ViewDrawing viewDrawing, ViewLevel viewLevel, LuceneRoom luceneRoom, Mapping2D3D roomToSite)
        {
            AABS roomBoundingBox = null;
            //Get composite transformation
            if (luceneRoom != null && luceneRoom.MinElevation != null && luceneRoom.MaxElevation != null)
            {
                Mapping2D3D toDrawing = null;
                if (viewDrawing!=null)
                {
                    toDrawing = new Mapping2D3D(viewDrawing.Geometry.Drawing2Site);
                }
                else if(viewLevel!=null) //No drawing, must use 'level drawing plane as transformation thingy'
                {
                    // With no drawing, a plane at the level's elevation (0 if unknown) is used,
                    // spanned by U along X and V along negative Z.
                    var nest = new ViewUVTransformation[]
                    {
                        new ViewUVTransformation()
                        {
                            Origin = new ViewUVTransformationVec3()
                            {
                                Y = viewLevel.Elevation ?? 0
                            },
                            UVec = new ViewUVTransformationVec3
                            {
                                X = 1,
                            },
                            VVec = new ViewUVTransformationVec3()
                            {
                                Z = -1
                            }
                        }

                    };
                    toDrawing = new Mapping2D3D(nest.First());
                }

                if (toDrawing != null)
                {
                    //Save derived 2D representation
                    string coords = XElement.Parse(luceneRoom.Triangles).Attribute("coords")?.Value;
                    
                    string[] indices = XElement.Parse(luceneRoom.Triangles).Attribute("indices")?.Value.Split(' ');
                    List<double> doubleCoords = coords?.Split(' ').Select(t => 
                         double.Parse(t, CultureInfo.InvariantCulture)).ToList();
                    List<int> doubleIndices = indices?.Select(int.Parse).ToList();
                    List<Double2> convertedCoords=new List<Double2>();
                    // Example: coords "0 0 4 0 4 3" gives the points (0,0), (4,0) and (4,3), each
                    // mapped through both transforms.
                    for (int i=0; i<doubleCoords?.Count; i += 2)
                    {
                        Double2 p3d = new Double2(doubleCoords[i],doubleCoords[i+1]);
                        Double2 p2d = toDrawing.To2D(roomToSite.To3D(p3d));
                        convertedCoords.Add(p2d);
                    }
                    // Indices pick converted points per triangle vertex. With indices "0 1 2", all
                    // three points above feed the box; a vertex repeated across triangles does not
                    // change the box.
                    var transformedCoords = doubleIndices?.Select(t => convertedCoords[t]).ToList();
                    roomBoundingBox= new AABS();
                    roomBoundingBox.Update(transformedCoords);
                }
            }
            return roomBoundingBox;
        }

        protected override void Update()
        {
            // Connectivity is checked on each update, so the same page can switch between server
            // and cache data.
            if (DependencyServiceFactory.AppUtils.IsInternetAvailable())
                LoadRemoteData(BuildingBaseID, RoomExternalID);
            else
                GetDataFromCaches(BuildingBaseID, RoomExternalID);
        }
    }
}
