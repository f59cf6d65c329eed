/*
 * Loads the links shown on a selected BIM drawing, adds each link's viewport rectangle from the
 * drawing's .vps XML file, and stores the links in a local SQLite table partitioned by drawing ID,
 * folder type and list ID. Selection must be set before any load or save, because the remote call
 * and every table query read it directly. LoadRemoteData fetches links from the field service and
 * passes them to SetViewports, which fills Links. SaveToCache and LoadFromCache then write or read
 * only the rows for the current selection's key. Reset clears both Links and Selection.
 */
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Caching;
using Field.Classes;
using Field.HttpRestApi;
using System.Xml.Linq;
using System.IO;
using System;
using Common.Classes.Tracking;
using com.calbedex.app.external;
using Common.Utilities;
using Common.DependencyServices;
using TileEngine.TileProvider;
using RalsaRo;
using Common.Shared;
using Field.Models;
using Field.Service;

namespace Field.Caching
{
    internal class DrawingLinksCache : FieldAsyncProgramCacheBase
    {
        /// <summary>
        /// One parsed Viewport element: its rectangle in U/V coordinates, its display name, and the
        /// external ID used to match it to a drawing link.
        /// </summary>
        private class ViewportResult
        {
            public string Name { get; set; }
            public double MaxU { get; internal set; }
            public double MaxV { get; internal set; }
            public double MinU { get; internal set; }
            public double MinV { get; internal set; }
            public string LinkExternalID { get; set; }
        }

        /// <summary>
        /// Falls back to PublishedFiles when the selection, its file, or the file's folder type is
        /// null.
        /// </summary>
        public APP_FileStoreFolderTypeEnum FolderType => Selection?.FileStoreFile?.FolderType ?? APP_FileStoreFolderTypeEnum.PublishedFiles;
        public int? ListID => Selection?.FileStoreFile?.ListID;

        public BimSelection Selection;

        /// <summary>
        /// Starts as an empty list, and Reset restores an empty list, so it is not null after
        /// construction or a reset.
        /// </summary>
        public List<APP_DrawingLink> Links = new List<APP_DrawingLink>();

        public DrawingLinksCache( int projectID, ExtendedSQLiteConnection database ) : base(projectID, database)
        {
            CreateTableLocked<DrawingLinkEntry>();
        }
        
        protected override async Task LoadRemoteData()
        {
            // Non-drawings and sold-unit projects get no remote links; the early return leaves
            // Links unchanged.
            if ( !Selection.BimDrawing.IsDrawing || UserCache.Instance.ProjectItemCache.CurrentProject.IsSoldUnitProject)
            {
                return;
            }

            ResponseListAPP_DrawingLink response = await GetFieldService().GetDrawingLinks3Async(Selection.BimDrawing.ID, FolderType, ListID );
            List<APP_DrawingLink> linkData = response.Value;

            await SetViewports(linkData);
        }

        protected override Task SaveToCache()
        {
            return Database.ExecuteAsync(db =>
            {
                // A null ListID is stored and queried as 0, so links without a list share one key
                // per drawing and folder type.
                int intListID = ListID ?? 0;
                db.Table<DrawingLinkEntry>().Delete( //delete previous links
                    x=>x.DrawingID == Selection.BimDrawing.ID 
                       && x.FolderType == (int)FolderType
                       && x.ListID == intListID
                ); 

                // Each row carries the current selection key so LoadFromCache can find it again
                // with the same three-part filter.
                var entries = Links.Select(l => new DrawingLinkEntry
                {
                    Data = l, 
                    DrawingID = Selection.BimDrawing.ID, 
                    FolderType = (int)FolderType,
                    ListID = intListID
                });
                db.InsertAll(entries, true);
            });
        }

        public override void Clear()
        {
            Database.Execute(db => db.Table<DrawingLinkEntry>().Delete(x=>true));

            Reset();
        }

        protected override Task<bool> LoadFromCache()
        {
            return Database.Execute(async db =>
            {
                int intListID = ListID ?? 0;
                var links = db.Table<DrawingLinkEntry>()
                    .Where(x => x.DrawingID == Selection.BimDrawing.ID 
                                && x.FolderType == (int)FolderType
                                && x.ListID == intListID
                    )
                    .ToList()
                    .Select(x=>x.Data)
                    .ToList();

                Links = links;

                // An empty result counts as a cache miss.
                return links?.Any() ?? false;

            });
        }

        private async Task SetViewports(List<APP_DrawingLink> drawingLinks)
        {
            // Viewports are keyed by external ID for lookup, so the .vps file needs unique
            // external IDs because ToDictionary rejects duplicates.
            var viewports = (await GetViewports(Selection.BimDrawing.Geometry.CachePath)).ToDictionary(v => v.LinkExternalID); //get viewports from .vps file
            
            foreach (APP_DrawingLink drawingLink in drawingLinks)
            {
                if ( viewports.TryGetValue(drawingLink.LinkExternalID, out ViewportResult viewport) ) //match? set page loc and size
                {
                    drawingLink.Name = viewport.Name;
                    drawingLink.ViewportMinU = viewport.MinU;
                    drawingLink.ViewportMinV = viewport.MinV;
                    drawingLink.ViewportMaxU = viewport.MaxU;
                    drawingLink.ViewportMaxV = viewport.MaxV;
                }
                // The tile suffix is appended to every link, whether or not a viewport matched;
                // for example, a thumbnail base "t" becomes "t/TileGroup0/0-0-0.png".
                drawingLink.Thumbnail += "/TileGroup0/0-0-0.png";
            }

            // Links is replaced with the fetched list only after all of the list's objects have
            // been updated.
            Links = drawingLinks;
        }
        
        private async Task<List<ViewportResult>> GetViewports(string cachePath)
        {
            List<ViewportResult> viewportResults = new List<ViewportResult>();

            // The viewport file is the drawing geometry's cache path plus ".vps", passed through
            // HTTPSify before any lookup.
            string vpsFilePath = UrlUtilities.HTTPSify(cachePath + ".vps");

            // Any read or parse failure, such as a missing min attribute or a malformed number, is
            // swallowed and gives an empty list. Viewports parsed before the error are discarded
            // too, because viewportResults is only assigned after the whole Select finishes.
            try
            {
                XElement results = null;
                // A locally cached copy is used first; otherwise the file is downloaded only if it
                // is reachable, and when neither works the result stays empty.
                if (TileCache.Instance.TryGetLocalFile(vpsFilePath, out byte[] data))
                {
                    results = XElement.Load(new MemoryStream(data));
                } 
                else if (await TileCache.Instance.CanAccessRemoteFile(vpsFilePath))
                {
                    var result = await TileCache.Instance.DownloadAndAddAsync(vpsFilePath);
                    results = XElement.Load(result.Stream);
                }

                if (results != null)
                {
                    List<XElement> viewports = results.Elements("Viewport")
                        .Where(x => x.Attribute("externalid")?.Value != null).ToList();
                    viewportResults = viewports.Select(viewportXml =>
                    {
                        string name = viewportXml.Attribute("name")?.Value;
                        string LinkExternalID = viewportXml.Attribute("externalid").Value;
                        // min and max each hold two space-separated numbers, U then V, parsed with
                        // Globals.nfi rather than the current culture; for example, min "0.1 0.2"
                        // gives MinU 0.1 and MinV 0.2.
                        string[] minUV = viewportXml.Attribute("min").Value.Split(' ');
                        double minU = double.Parse(minUV[0], Globals.nfi);
                        double minV = double.Parse(minUV[1], Globals.nfi);
                        string[] maxUV = viewportXml.Attribute("max").Value.Split(' ');
                        double maxU = double.Parse(maxUV[0], Globals.nfi);
                        double maxV = double.Parse(maxUV[1], Globals.nfi);
                        return new ViewportResult
                        {
                            Name = name,
                            LinkExternalID = LinkExternalID,
                            MinU = minU,
                            MinV = minV,
                            MaxU = maxU,
                            MaxV = maxV
                        };
                    }).ToList();
                }
            }
            catch (Exception)
            {
                //eat it, no viewports, no layout visible
            }

            return viewportResults;
        }

        public override void Reset()
        {
            base.Reset();
            Links = new List<APP_DrawingLink>();
            // Selection is cleared along with Links, so it must be assigned again before the next
            // load or save.
            Selection = null;
        }
    }

    /// <summary>
    /// DrawingID, FolderType (the enum stored as an int) and ListID (null stored as 0) form the key
    /// that both saving and loading filter on.
    /// </summary>
    public class DrawingLinkEntry : CacheEntry<APP_DrawingLink>
    {
        public int DrawingID { get; set; }
        public int FolderType { get; set; }
        public int ListID { get; set; }
    }
}
