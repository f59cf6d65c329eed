/*
 * Builds named commands for a remote BIM service, sends them through the RPC base client and
 * returns typed results. Every command starts in NewCommand, which stamps the command version plus
 * the auth string and site rights ID stored by the constructor. Each public method then appends
 * its own named arguments in order. Blocking methods call SendCommand, Async methods await
 * SendCommandAsync, and callback methods go through the virtual BeginCall, which forwards to
 * BeginSendCommand.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml.Linq;
using RalsaRo.RPC;

namespace BIMProxy
{
    /// <summary>
    /// Client of the BIM proxy service. Every command carries the caller's auth and site rights
    /// ID, fixed at construction. Commands come blocking, Begin-with-callbacks and Async, and the
    /// forms of one command send the same name and arguments.
    /// </summary>
    public class ProxyClient : BaseClient
    {
        /// <summary>
        /// Protected, so a subclass can read or replace it; a change affects every command built
        /// afterwards, because NewCommand reads it at build time.
        /// </summary>
        protected string _auth;
        protected int _siteRightsID;
        /// <summary>
        /// Passed to each CommandBuilder as the command version; all commands of this client share
        /// it, and a subclass can change it before building.
        /// </summary>
        protected int _version = 1;

        /// <summary>
        /// serviceurl and the fixed false go to BaseClient; auth and siteRightsID are only stored
        /// here, not checked.
        /// </summary>
        public ProxyClient(string auth, int siteRightsID, string serviceurl) : base(serviceurl, false)
        {
            _auth = auth;
            _siteRightsID = siteRightsID;
        }

        /// <summary>
        /// Every command starts here, so the auth and siteRightsID arguments come first and
        /// command-specific arguments follow them. For example, DrawingGet(5) builds DrawingGet
        /// with auth, siteRightsID, drawingID = 5 and buildingBaseID = null.
        /// </summary>
        protected CommandBuilder NewCommand(string name)
        {
            CommandBuilder cb = new CommandBuilder(name, _version);
            cb.AddArgumentSimple<string>("auth", _auth);
            cb.AddArgumentSimple<int>("siteRightsID", _siteRightsID);
            return cb;
        }

        /// <summary>
        /// Shared by DrawingGet and DrawingGetAsync so both send the same arguments; the nullable
        /// buildingBaseID goes through AddArgument, the call also used for lists, while plain
        /// values use AddArgumentSimple.
        /// </summary>
        CommandBuilder DrawingGetCommand(int drawingID, int? buildingBaseID)
        {
            return NewCommand("DrawingGet")
                .AddArgumentSimple<int>("drawingID", drawingID)
                .AddArgument<int?>("buildingBaseID", buildingBaseID);
        }

        public ViewDrawing DrawingGet(int drawingID, int? buildingBaseID = null)
        {
            // Returns only after the reply has arrived.
            return SendCommand<ViewDrawing>(DrawingGetCommand(drawingID, buildingBaseID));
        }

        public async Task<ViewDrawing> DrawingGetAsync(int drawingID, int? buildingBaseID = null)
        {
            // Same command as DrawingGet; any failure, including one while building the command,
            // surfaces when the returned task is awaited.
            return await SendCommandAsync<ViewDrawing>(DrawingGetCommand(drawingID, buildingBaseID));
        }

        public async Task<List<ViewDrawing>> DrawingGetFromExternalIDsAsync(int drawingAreaID, IEnumerable<string> externalIDs)
        {
            // externalIDs is copied into a new List while the command is built, so a lazy sequence
            // is enumerated once, before sending. A null sequence throws ArgumentNullException
            // here, and nothing is sent.
            CommandBuilder cb = NewCommand("DrawingGetFromExternalIDs")
                .AddArgumentSimple<int>("drawingAreaID", drawingAreaID)
                .AddArgument<List<string>>("externalIDs", new List<string>(externalIDs));
            return await SendCommandAsync<List<ViewDrawing>>(cb);
        }

        public async Task<ViewBuildingModel> BuildingModelGetFromDrawingAsync(int drawingID)
        {
            CommandBuilder cb = NewCommand("BuildingModelGetFromDrawing")
                .AddArgumentSimple<int>("drawingID", drawingID);
            return await SendCommandAsync<ViewBuildingModel>(cb);
        }

        public List<ViewBuildingModelDrawings> BuildingModelGetForDrawings(List<int> drawingIDs)
        {
            CommandBuilder cb = NewCommand("BuildingModelGetForDrawings")
                .AddArgument<List<int>>("drawingIDs", drawingIDs);
            return SendCommand<List<ViewBuildingModelDrawings>>(cb);
        }

        public ResponseRoom RoomGetForLevel(int levelID)
        {
            CommandBuilder cb = NewCommand("RoomGetForLevel")
                .AddArgumentSimple<int>("levelID", levelID);
            return SendCommand<ResponseRoom>(cb);
        }

        /// <summary>
        /// The three RoomGetForLevel forms each build the command inline, so a change to its name
        /// or arguments must be made in all three to keep them equal.
        /// </summary>
        public void BeginRoomGetForLevel(int levelID, Action<Exception, XElement> errorhandler, Action<ResponseRoom> callback)
        {
            CommandBuilder cb = NewCommand("RoomGetForLevel")
                .AddArgumentSimple<int>("levelID", levelID);
            BeginCall<ResponseRoom>(cb, errorhandler, callback);
        }

        public async Task<ResponseRoom> RoomGetForLevelAsync(int levelID)
        {
            CommandBuilder cb = NewCommand("RoomGetForLevel")
                .AddArgumentSimple<int>("levelID", levelID);
            // Unlike the Begin form, this does not go through BeginCall, so a subclass override of
            // BeginCall does not see it.
            return await SendCommandAsync<ResponseRoom>(cb);
        }

        /// <summary>
        /// The rooms of every level of the building, a response per level.
        /// </summary>
        public async Task<List<ResponseRoom>> RoomGetForBuildingAsync(int buildingBaseID)
        {
            CommandBuilder cb = NewCommand("RoomGetForBuilding")
                .AddArgumentSimple<int>("buildingBaseID", buildingBaseID);
            return await SendCommandAsync<List<ResponseRoom>>(cb);
        }

        /// <summary>
        /// Changes whenever a room of the building changes.
        /// </summary>
        public async Task<string> RoomCacheTagGetAsync(int buildingBaseID)
        {
            CommandBuilder cb = NewCommand("RoomCacheTagGet")
                .AddArgumentSimple<int>("buildingBaseID", buildingBaseID);
            return await SendCommandAsync<string>(cb);
        }

        /// <summary>
        /// One room of a building revision, with its parameters.
        /// </summary>
        public void BeginRoomGet(int buildingID, string roomUniqueID, Action<Exception, XElement> errorhandler, Action<ResponseRoom> callback)
        {
            CommandBuilder cb = NewCommand("RoomGet")
                .AddArgumentSimple<int>("buildingID", buildingID)
                .AddArgumentSimple<string>("roomUniqueID", roomUniqueID);
            BeginCall<ResponseRoom>(cb, errorhandler, callback);
        }

        public void BeginSiteRightsGet(Action<Exception, XElement> errorhandler, Action<ViewSiteRight> callback)
        {
            // No arguments beyond the auth and siteRightsID that NewCommand adds.
            BeginCall<ViewSiteRight>(NewCommand("SiteRightsGet"), errorhandler, callback);
        }

        public ViewSite SiteGet(int siteID)
        {
            CommandBuilder cb = NewCommand("SiteGet")
                .AddArgumentSimple<int>("siteID", siteID);
            return SendCommand<ViewSite>(cb);
        }

        /// <summary>
        /// Shared by the blocking, Begin and Async forms so all three send siteID and
        /// buildingBaseID alike; buildingBaseID may be null.
        /// </summary>
        CommandBuilder CacheTagGet2Command(int siteID, int? buildingBaseID)
        {
            return NewCommand("CacheTagGet2")
                .AddArgumentSimple<int>("siteID", siteID)
                .AddArgument<int?>("buildingBaseID", buildingBaseID);
        }

        /// <summary>
        /// The tag changes whenever the site's (or, with a building, that building's) BIM data
        /// changes.
        /// </summary>
        public string CacheTagGet2(int siteID, int? buildingBaseID)
        {
            return SendCommand<string>(CacheTagGet2Command(siteID, buildingBaseID));
        }

        public void BeginCacheTagGet2(int siteID, int? buildingBaseID, Action<Exception, XElement> errorhandler, Action<string> callback)
        {
            // Goes through BeginCall, so a subclass override sees this call too.
            BeginCall<string>(CacheTagGet2Command(siteID, buildingBaseID), errorhandler, callback);
        }

        public async Task<string> CacheTagGet2Async(int siteID, int? buildingBaseID)
        {
            return await SendCommandAsync<string>(CacheTagGet2Command(siteID, buildingBaseID));
        }

        /// <summary>
        /// Blocking only; this client has no Begin or Async form of this command.
        /// </summary>
        public string CacheTagGISMappingGet(int siteID)
        {
            CommandBuilder cb = NewCommand("CacheTagGISMappingGet")
                .AddArgumentSimple<int>("siteID", siteID);
            return SendCommand<string>(cb);
        }

        public List<ViewBuilding> BuildingGetForSite2(int siteID, bool onlyLatestRevisions, string bimTag, bool includeDeleted)
        {
            CommandBuilder cb = NewCommand("BuildingGetForSite2")
                .AddArgumentSimple<int>("siteID", siteID)
                .AddArgumentSimple<bool>("onlyLatestRevisions", onlyLatestRevisions)
                .AddArgumentSimple<string>("bimTag", bimTag)
                .AddArgumentSimple<bool>("includeDeleted", includeDeleted);
            return SendCommand<List<ViewBuilding>>(cb);
        }

        public List<ViewBuildingTransform> BuildingTransformGetForSite(int siteID)
        {
            CommandBuilder cb = NewCommand("BuildingTransformGetForSite")
                .AddArgumentSimple<int>("siteID", siteID);
            return SendCommand<List<ViewBuildingTransform>>(cb);
        }

        public List<ViewLevel> LevelGetForBuilding(int buildingID, bool includePlaced)
        {
            CommandBuilder cb = NewCommand("LevelGetForBuilding")
                .AddArgumentSimple<int>("buildingID", buildingID)
                .AddArgumentSimple<bool>("includePlaced", includePlaced);
            return SendCommand<List<ViewLevel>>(cb);
        }

        public List<DrawingHierarchyItem> DrawingHierarchyGet(int siteID, int buildingBaseID, bool includeDrawings, bool includeEmptyLevels, bool includeLevels, bool includeMaps, bool includeDesignObjects)
        {
            CommandBuilder cb = NewCommand("DrawingHierarchyGet")
                .AddArgumentSimple<int>("siteID", siteID)
                .AddArgumentSimple<int>("buildingBaseID", buildingBaseID)
                .AddArgumentSimple<bool>("includeDrawings", includeDrawings)
                .AddArgumentSimple<bool>("includeEmptyLevels", includeEmptyLevels)
                .AddArgumentSimple<bool>("includeLevels", includeLevels)
                .AddArgumentSimple<bool>("includeMaps", includeMaps)
                .AddArgumentSimple<bool>("includeDesignObjects", includeDesignObjects);
            return SendCommand<List<DrawingHierarchyItem>>(cb);
        }

        public void BeginElementFilterGetBase(int siteID, Action<Exception, XElement> errorhandler, Action<ViewElementFilter> callback)
        {
            CommandBuilder cb = NewCommand("ElementFilterGetBase")
                .AddArgumentSimple<int>("siteID", siteID);
            BeginCall<ViewElementFilter>(cb, errorhandler, callback);
        }

        /// <summary>
        /// The 3D model files of a building revision, as (file name, size in bytes) pairs.
        /// </summary>
        public List<ViewModelFile> ModelFilesGet(int buildingID)
        {
            CommandBuilder cb = NewCommand("ModelFilesGet")
                .AddArgumentSimple<int>("buildingID", buildingID);
            return SendCommand<List<ViewModelFile>>(cb);
        }

        public async Task<List<ViewModelFile>> ModelFilesGetAsync(int buildingID)
        {
            CommandBuilder cb = NewCommand("ModelFilesGet")
                .AddArgumentSimple<int>("buildingID", buildingID);
            return await SendCommandAsync<List<ViewModelFile>>(cb);
        }

        /// <summary>
        /// The reply comes back as a single byte array, so the whole file is held in memory at
        /// once.
        /// </summary>
        public async Task<byte[]> ModelFileGetAsync(int buildingID, string fileName)
        {
            CommandBuilder cb = NewCommand("ModelFileGet")
                .AddArgumentSimple<int>("buildingID", buildingID)
                .AddArgumentSimple<string>("fileName", fileName);
            return await SendCommandAsync<byte[]>(cb);
        }

        /// <summary>
        /// Every Begin call of this client goes through here, so a subclass can follow when calls
        /// start and end.
        /// </summary>
        protected virtual void BeginCall<T>(CommandBuilder cb, Action<Exception, XElement> errorhandler, Action<T> callback)
        {
            // This is the only place the Begin forms reach BeginSendCommand, so an override that
            // skips this call stops the request from being sent.
            BeginSendCommand<T>(cb, errorhandler, callback);
        }
    }
}
