/*
 * Keeps each building's downloaded 3D model in its own folder under a root cache path. IsReady
 * reports whether a copy is installed and asks the server in the background whether an update
 * exists. Download builds a fresh copy in a staging folder beside it and swaps it in, and Load
 * reads the installed copy back as LoadedModelData. A tag file, written last, ties the folder to a
 * site, a building revision and a server cache tag; both the tag and the element index file must
 * exist for a building to count as downloaded. RequestAbort and Download share a per-building
 * abort flag that is checked between download steps.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using BimServer.Rendering;
using BimServer.Shared.Lucene;
using BIMProxy;
using Common.DependencyServices;
using RalsaRo.Geometry3D;

namespace Common.BimEngine
{
    /// <summary>
    /// Downloads a building's 3D model, element index, rooms and saved filters from the BIM proxy
    /// and loads them for the 3D viewer. Each building (by base ID) has a folder with
    /// "tag.txt" (site ID, building revision ID and cache tag of the installed model), "models"
    /// (the model files), "elements" (the element index), "rooms" and "filters.xml".
    /// </summary>
    public static partial class Loader
    {
        public const string ElementsFolder = "elements";
        public const string ModelsFolder = "models";
        public const string RoomsFolder = "rooms";
        /// <summary>
        /// Rooms count as downloaded only when this file exists in the rooms folder.
        /// </summary>
        public const string RoomsFile = "rooms.xml";
        /// <summary>
        /// Holds three newline-separated lines: site ID, building revision ID and cache tag,
        /// written by WriteTag and parsed by ReadTag.
        /// </summary>
        const string TagFile = "tag.txt";
        const string FiltersFile = "filters.xml";
        const double BytesPerMB = 1024 * 1024;

        /// <summary>
        /// One flag per building base ID. Download resets it to false, RequestAbort sets it, and
        /// the download checks it between files and before the swap. Entries are never removed.
        /// </summary>
        static readonly ConcurrentDictionary<int, bool> s_abortRequested = new ConcurrentDictionary<int, bool>();

        /// <summary>
        /// Raised with the building's base ID when a download has replaced its model.
        /// </summary>
        public static event EventHandler<int> BuildingUpdated;

        /// <summary>
        /// Where buildings are stored; by default a folder of the persistent cache.
        /// </summary>
        public static string RootPath { get; set; }

        /// <summary>
        /// An assigned RootPath wins; otherwise the cache folder is looked up again on every
        /// access.
        /// </summary>
        static string Root => RootPath ?? Path.Combine(DependencyServiceFactory.FileSystem.PersistentCacheFolderPath, "BimEngine");

        /// <summary>
        /// Invariant digits keep the folder name the same in every locale, so building 42 maps to
        /// &lt;root&gt;/42.
        /// </summary>
        static string BuildingPath(int buildingBaseID) => Path.Combine(Root, buildingBaseID.ToString(CultureInfo.InvariantCulture));

        public static void GetBasePaths(int buildingBaseID, out string basePath, out string modelsPath)
        {
            basePath = BuildingPath(buildingBaseID);
            modelsPath = Path.Combine(basePath, ModelsFolder);
        }

        /// <summary>
        /// The element index folder of a downloaded building; FileNotFoundException when the
        /// building has not been downloaded.
        /// </summary>
        public static string GetElementsDirForOfflineBuilding(int buildingBaseID)
        {
            var dir = Path.Combine(BuildingPath(buildingBaseID), ElementsFolder);
            // The index file, not the folder, decides whether the building counts as downloaded.
            if (!File.Exists(Path.Combine(dir, LuceneAccess.IndexFileName)))
            {
                throw new FileNotFoundException("The building's 3D model is not downloaded", dir);
            }
            return dir;
        }

        /// <summary>
        /// The folders holding the downloaded room properties of a building: its rooms folder, or
        /// none when the rooms were not downloaded.
        /// </summary>
        public static List<string> GetAllRoomsPropertiesDirForOfflineBuilding(int buildingBaseID)
        {
            var dir = Path.Combine(BuildingPath(buildingBaseID), RoomsFolder);
            return File.Exists(Path.Combine(dir, RoomsFile)) ? new List<string> { dir } : new List<string>();
        }

        /// <summary>
        /// For error reports: the element index folder and the building revision the installed
        /// model came from (-1 when none is installed).
        /// </summary>
        public static void GetOfflineDataErrorReportInfo(int buildingBaseID, out string elementsDirName, out int modelsBuildingID)
        {
            elementsDirName = Path.Combine(BuildingPath(buildingBaseID), ElementsFolder);
            var tag = ReadTag(buildingBaseID);
            // Also -1 when the tag file exists but cannot be parsed.
            modelsBuildingID = tag?.buildingID ?? -1;
        }

        public static void RequestAbort(int buildingBaseID)
        {
            s_abortRequested[buildingBaseID] = true;
        }

        static bool AbortRequested(int buildingBaseID)
        {
            return s_abortRequested.TryGetValue(buildingBaseID, out var abort) && abort;
        }

        public static void DeleteAllCache()
        {
            if (Directory.Exists(Root))
            {
                // Removes every building and any staging folders, since both live under the root.
                Directory.Delete(Root, true);
            }
        }

        static (int siteID, int buildingID, string cacheTag)? ReadTag(int buildingBaseID)
        {
            var path = Path.Combine(BuildingPath(buildingBaseID), TagFile);
            if (!File.Exists(path))
            {
                return null;
            }
            // Splitting into at most three parts keeps any newline inside the cache tag in the
            // third part. Example: "7\n12\nabc" gives site 7, revision 12 and tag "abc", while
            // "7\n12" has only two parts and yields null.
            var parts = File.ReadAllText(path).Split(new[] { '\n' }, 3);
            if (parts.Length < 3 || !int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out var siteID)
                || !int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out var buildingID))
            {
                return null;
            }
            return (siteID, buildingID, parts[2]);
        }

        static void WriteTag(int buildingBaseID, int siteID, int buildingID, string cacheTag)
        {
            // A null cache tag is stored as empty text, which ReadTag reads back as an empty tag
            // rather than null.
            File.WriteAllText(Path.Combine(BuildingPath(buildingBaseID), TagFile),
                string.Join("\n", siteID.ToString(CultureInfo.InvariantCulture), buildingID.ToString(CultureInfo.InvariantCulture), cacheTag ?? string.Empty));
        }

        /// <summary>
        /// Whether the building's model is downloaded. The server is then asked in the background
        /// whether a newer model or other saved filters exist; if so (and the check was not
        /// cancelled) updateAvailable is called.
        /// </summary>
        public static bool IsReady(ProxyClient client, int buildingBaseID, string bimTag, CancellationTokenSource cancellation, Action updateAvailable, ElementFilterManagerBase filterManager)
        {
            var tag = ReadTag(buildingBaseID);
            // Both the tag and the element index must exist, and the answer is returned without
            // waiting for the server.
            if (tag == null || !File.Exists(Path.Combine(BuildingPath(buildingBaseID), ElementsFolder, LuceneAccess.IndexFileName)))
            {
                return false;
            }

            // The token only keeps the check from starting and suppresses the final callback; it
            // does not cancel the server calls.
            var token = cancellation?.Token ?? CancellationToken.None;
            Task.Run(async () =>
            {
                bool newer = false;
                try
                {
                    var serverTag = await client.CacheTagGet2Async(tag.Value.siteID, buildingBaseID);
                    // An empty server tag never counts as newer, so a server without a tag leaves
                    // the installed model in place.
                    newer = !string.IsNullOrEmpty(serverTag) && serverTag != tag.Value.cacheTag;
                }
                catch (Exception)
                {
                    // Offline or the server failed: the installed model stays in use.
                }

                // Filters are compared only when the model itself is current.
                if (!newer && filterManager != null)
                {
                    var local = ReadFilters(buildingBaseID).groups;
                    // The (ID, Revision) pairs are sorted on both sides so their order does not
                    // matter; a changed revision, an added filter or a removed filter all count as
                    // an update.
                    var localIDs = ElementFilterGroup.Flatten(local).Select(f => (f.ID, f.Revision)).OrderBy(x => x).ToList();
                    var done = new TaskCompletionSource<bool>();
                    filterManager.GetOnlineFilterIDs(client, buildingBaseID, ids =>
                    {
                        var online = (ids ?? Enumerable.Empty<(int, int)>()).OrderBy(x => x).ToList();
                        // A null ID list from the online lookup is treated as no change.
                        done.TrySetResult(ids != null && !online.SequenceEqual(localIDs));
                    });
                    newer = await done.Task;
                }

                // updateAvailable runs on a thread-pool thread, not on the caller's thread.
                if (newer && !token.IsCancellationRequested)
                {
                    updateAvailable?.Invoke();
                }
            }, token);
            return true;
        }

        /// <summary>
        /// Downloads the building's model (model files and element index), optionally its rooms,
        /// and its saved filters, then installs it. progress reports megabytes done of the total.
        /// success runs when the model is installed; failure gets the error text. A download asked
        /// to abort stops without calling either.
        /// </summary>
        public static void Download(ProxyClient client, int siteID, int buildingBaseID, bool onlyIfChanged, bool includeRooms, Action success, Action<string> failure,
            IProgress<BimDownloadProgress> progress, SlowProxyClient slowClient, ElementFilterManagerBase filterManager)
        {
            // Cleared before the task starts, so an abort requested for an earlier download does
            // not stop this one.
            s_abortRequested[buildingBaseID] = false;
            Task.Run(async () =>
            {
                try
                {
                    var installed = await DownloadModel(client, siteID, buildingBaseID, onlyIfChanged, includeRooms, progress, slowClient, filterManager);
                    // Checked after DownloadModel returns, so an abort requested at any point,
                    // even after installation, suppresses both callbacks and the BuildingUpdated
                    // event.
                    if (AbortRequested(buildingBaseID))
                    {
                        return;
                    }
                    // When onlyIfChanged found nothing new, nothing is installed: success still
                    // runs, but BuildingUpdated is not raised.
                    if (installed)
                    {
                        BuildingUpdated?.Invoke(null, buildingBaseID);
                    }
                    success?.Invoke();
                }
                catch (Exception e)
                {
                    // Exceptions from an aborted download are swallowed rather than reported.
                    if (!AbortRequested(buildingBaseID))
                    {
                        failure?.Invoke(e.Message);
                    }
                }
            });
        }

        static async Task<bool> DownloadModel(ProxyClient client, int siteID, int buildingBaseID, bool onlyIfChanged, bool includeRooms,
            IProgress<BimDownloadProgress> progress, SlowProxyClient slowClient, ElementFilterManagerBase filterManager)
        {
            // The slow client, when given, is used only for this site-wide building list; a
            // missing building throws, and the exception reaches failure.
            var building = (slowClient ?? client).BuildingGetForSite2(siteID, true, null, false)?.FirstOrDefault(b => b.BaseID == buildingBaseID)
                ?? throw new InvalidOperationException("The building was not found on the site");
            var cacheTag = await client.CacheTagGet2Async(siteID, buildingBaseID);

            var tag = ReadTag(buildingBaseID);
            // Skipped only when the installed tag matches both the building's current revision ID
            // and the server's cache tag; a missing or unreadable tag always downloads.
            if (onlyIfChanged && tag != null && tag.Value.buildingID == building.ID && tag.Value.cacheTag == cacheTag)
            {
                return false;
            }

            // The new model is put together next to the old one and swapped in at the end, so
            // an aborted or failed download leaves the installed model intact.
            var buildingPath = BuildingPath(buildingBaseID);
            // Leftovers from an earlier aborted or failed run are wiped first, so the staging
            // folder starts empty.
            var staging = buildingPath + ".download";
            if (Directory.Exists(staging))
            {
                Directory.Delete(staging, true);
            }
            Directory.CreateDirectory(Path.Combine(staging, ModelsFolder));
            Directory.CreateDirectory(Path.Combine(staging, ElementsFolder));

            var files = client.ModelFilesGet(building.ID) ?? new List<ViewModelFile>();
            // Negative declared sizes count as zero in the total.
            long total = files.Sum(f => Math.Max(0, f.Size));
            long done = 0;
            progress?.Report(new BimDownloadProgress(0, total));

            foreach (var file in files)
            {
                if (AbortRequested(buildingBaseID))
                {
                    return false;
                }
                // Only the last path segment is kept, so each file lands directly in models or
                // elements; the element index file, matched case-insensitively, goes to elements.
                var name = Path.GetFileName(file.FileName);
                // A null body is written as an empty file.
                var data = await client.ModelFileGetAsync(building.ID, file.FileName) ?? new byte[0];
                var folder = string.Equals(name, LuceneAccess.IndexFileName, StringComparison.OrdinalIgnoreCase) ? ElementsFolder : ModelsFolder;
                File.WriteAllBytes(Path.Combine(staging, folder, name), data);
                // Progress advances by the larger of the declared and actual size, and the
                // reported total is raised to match. Example: declared sizes 4 and -1 give a total
                // of 4; if the second file is 2 bytes, done becomes 6 and the report is 6 of 6.
                done += Math.Max(file.Size, data.Length);
                progress?.Report(new BimDownloadProgress(done, Math.Max(total, done)));
            }

            if (filterManager != null)
            {
                // Filters go into staging too, so they are replaced together with the model.
                SaveFilters(Path.Combine(staging, FiltersFile), LoadFiltersFromServer(client, siteID, buildingBaseID, filterManager));
            }

            // This is the last abort check; after this point the old model is removed.
            if (AbortRequested(buildingBaseID))
            {
                return false;
            }

            // Rooms are kept across model updates.
            var oldRooms = Path.Combine(buildingPath, RoomsFolder);
            // Moved into staging before the old folder is deleted, since the delete would
            // otherwise take them with it.
            if (Directory.Exists(oldRooms))
            {
                Directory.Move(oldRooms, Path.Combine(staging, RoomsFolder));
            }
            if (Directory.Exists(buildingPath))
            {
                Directory.Delete(buildingPath, true);
            }
            // Between the delete and WriteTag the building has no tag, so IsReady and Load treat
            // it as not downloaded until the tag is written.
            Directory.Move(staging, buildingPath);
            WriteTag(buildingBaseID, siteID, building.ID, cacheTag);

            if (includeRooms)
            {
                // Rooms are fetched after the model is installed, so an error here reaches failure
                // even though the new model is already in place.
                await DownloadRoomsAsync(client, buildingBaseID);
            }
            return true;
        }

        static (ViewElementFilter baseFilter, List<ElementFilterGroup> groups) LoadFiltersFromServer(ProxyClient client, int siteID, int buildingBaseID, ElementFilterManagerBase filterManager)
        {
            ViewElementFilter baseFilter = null;
            List<ElementFilterGroup> groups = null;
            // Collects every handle to wait on: the base filter's own handle and whatever Preload
            // adds.
            var waits = new List<ManualResetEvent>();

            var baseDone = new ManualResetEvent(false);
            waits.Add(baseDone);
            // The error callback also sets the event, so a failed base filter request ends the
            // wait with baseFilter still null.
            filterManager.GetBaseFilter(client, siteID, (e, xe) => baseDone.Set(), (descriptor, filter) =>
            {
                baseFilter = filter;
                baseDone.Set();
            });
            filterManager.Preload(client, buildingBaseID, null, g => groups = g, waits);

            // Iterates a copy of the list. Each handle gets up to two minutes, and a timeout
            // simply goes on with whatever has arrived.
            foreach (var wait in waits.ToList())
            {
                wait.WaitOne(TimeSpan.FromMinutes(2));
            }
            // Groups that never arrived become an empty list, while the base filter may stay null.
            return (baseFilter, groups ?? new List<ElementFilterGroup>());
        }

        static void SaveFilters(string path, (ViewElementFilter baseFilter, List<ElementFilterGroup> groups) filters)
        {
            // Recursive: each group writes its filters as Filter elements and its child groups as
            // nested Group elements. Null lists write nothing, and a null name writes empty text.
            XElement ToXml(ElementFilterGroup group) => new XElement("Group",
                new XAttribute("Name", group.Name ?? string.Empty),
                new XAttribute("Type", group.Type),
                (group.Filters ?? new List<ElementFilter3D>()).Select(f => FilterToXml("Filter", f.Filter, f.Type)),
                (group.Children ?? new List<ElementFilterGroup>()).Select(ToXml));

            var root = new XElement("Filters");
            if (filters.baseFilter != null)
            {
                // The base filter is stored with Type 0 under a Base element, ahead of the groups.
                root.Add(FilterToXml("Base", filters.baseFilter, 0));
            }
            root.Add(filters.groups.Select(ToXml));
            root.Save(path);
        }

        static XElement FilterToXml(string name, ViewElementFilter filter, int type)
        {
            // A null filter is written as ID 0, revision 0, and an empty name and descriptor.
            return new XElement(name,
                new XAttribute("ID", filter?.ID ?? 0),
                new XAttribute("Revision", filter?.Revision ?? 0),
                new XAttribute("Name", filter?.Name ?? string.Empty),
                new XAttribute("Type", type),
                new XElement("Descriptor", filter?.Descriptor ?? string.Empty));
        }

        static ViewElementFilter FilterFromXml(XElement xe)
        {
            // The int casts throw when an attribute is missing, so this reads only XML shaped as
            // FilterToXml writes it; a missing name or descriptor reads as null.
            return new ViewElementFilter
            {
                ID = (int)xe.Attribute("ID"),
                Revision = (int)xe.Attribute("Revision"),
                Name = (string)xe.Attribute("Name"),
                Descriptor = (string)xe.Element("Descriptor")
            };
        }

        static (ViewElementFilter baseFilter, List<ElementFilterGroup> groups) ReadFilters(int buildingBaseID)
        {
            var path = Path.Combine(BuildingPath(buildingBaseID), FiltersFile);
            if (!File.Exists(path))
            {
                // A missing saved file reads as no base filter and no groups.
                return (null, new List<ElementFilterGroup>());
            }

            // Mirrors ToXml in SaveFilters; names saved from null come back as empty text.
            ElementFilterGroup FromXml(XElement xe) => new ElementFilterGroup
            {
                Name = (string)xe.Attribute("Name"),
                Type = (int)xe.Attribute("Type"),
                Filters = xe.Elements("Filter").Select(f => new ElementFilter3D { Filter = FilterFromXml(f), Type = (int)f.Attribute("Type") }).ToList(),
                Children = xe.Elements("Group").Select(FromXml).ToList()
            };

            var root = XElement.Load(path);
            var baseElement = root.Element("Base");
            return (baseElement == null ? null : FilterFromXml(baseElement), root.Elements("Group").Select(FromXml).ToList());
        }

        /// <summary>
        /// Loads a downloaded building for the 3D viewer in the background; failure gets the error
        /// (FileNotFoundException when it is not downloaded).
        /// </summary>
        public static void Load(int buildingBaseID, Action<LoadedModelData> success, Action<Exception> failure)
        {
            Task.Run(() =>
            {
                LoadedModelData data;
                try
                {
                    data = Load(buildingBaseID);
                }
                catch (Exception e)
                {
                    failure?.Invoke(e);
                    return;
                }
                // Called outside the try, so an exception thrown by success is not passed to
                // failure.
                success?.Invoke(data);
            });
        }

        public static LoadedModelData Load(int buildingBaseID)
        {
            // The tag is checked before the index, and a missing tag or a missing index throws
            // FileNotFoundException.
            var tag = ReadTag(buildingBaseID) ?? throw new FileNotFoundException("The building's 3D model is not downloaded");
            var elementsDir = GetElementsDirForOfflineBuilding(buildingBaseID);
            var elements = LuceneAccess.GetIndex(elementsDir);
            var filters = ReadFilters(buildingBaseID);

            GetBasePaths(buildingBaseID, out _, out var modelsPath);
            var nodes = new List<SlimNode>();
            if (Directory.Exists(modelsPath))
            {
                // Ordinal order keeps the node list the same on every load, regardless of culture.
                foreach (var file in Directory.GetFiles(modelsPath).OrderBy(f => f, StringComparer.Ordinal))
                {
                    // Size in KB is rounded up: 0 bytes gives 0, 1 to 1024 bytes give 1, and 1025
                    // bytes give 2.
                    nodes.Add(new SlimNode { FilePath = file, SizeKb = (int)((new FileInfo(file).Length + 1023) / 1024) });
                }
            }

            // Without geometry read yet, every node is placed in the box of all elements.
            if (elements.Count > 0)
            {
                // X and Z extents come from each element's center and size, and Y comes from its
                // stored min and max. With no elements, the node boxes stay unset.
                var min = new Double3(elements.Values.Min(e => e.CenterX - e.SizeX / 2), elements.Values.Min(e => e.MinY), elements.Values.Min(e => e.CenterZ - e.SizeZ / 2));
                var max = new Double3(elements.Values.Max(e => e.CenterX + e.SizeX / 2), elements.Values.Max(e => e.MaxY), elements.Values.Max(e => e.CenterZ + e.SizeZ / 2));
                foreach (var node in nodes)
                {
                    node.WorldBoundingBox = new BoundingBox(min.ToFloat3(), max.ToFloat3());
                }
            }

            // MaxID is the largest element key, or 0 when the index is empty; BuildingID is the
            // revision recorded in the tag.
            return new LoadedModelData
            {
                BuildingBaseID = buildingBaseID,
                BuildingID = tag.buildingID,
                Nodes = nodes,
                ElementsDirName = elementsDir,
                MaxID = elements.Count == 0 ? 0 : elements.Keys.Max(),
                SiteBaseFilter = filters.baseFilter,
                FilterGroups = filters.groups
            };
        }
    }
}
