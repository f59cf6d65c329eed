/*
 * Runs Loader's download and load path against a LoopbackServer, whose Answer method replies to
 * each proxy command with a canned response. The constructor points Loader.RootPath at a fresh
 * temp folder and Dispose clears it, so downloaded files land there and are deleted afterwards.
 * The nested FilterManager returns filter 21 at revision 1, both when asked for online IDs and
 * when preloading groups, so the downloaded filters and the readiness check agree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using BIMProxy;
using Common.BimEngine;
using Field.Tests.RPC;
using RalsaRo.Xml;
using Xunit;

namespace Field.Tests.Drawing
{
    public class LoaderTests : IDisposable
    {
        const int SiteID = 3, BuildingBaseID = 5, BuildingID = 11;

        readonly string _root = Path.Combine(Path.GetTempPath(), "a5-loader-" + Guid.NewGuid().ToString("N"));
        readonly Serializer _serializer = new Serializer();

        /// <summary>
        /// The two elements have IDs 4 and 9, so the loaded model's MaxID is 9.
        /// </summary>
        static readonly byte[] Elements = Encoding.UTF8.GetBytes(
            "<Elements><Element ID=\"4\" UniqueID=\"u4\" Name=\"Wall\" CenterX=\"0\" CenterY=\"1\" CenterZ=\"0\" SizeX=\"2\" SizeY=\"2\" SizeZ=\"2\"/>"
            + "<Element ID=\"9\" UniqueID=\"u9\" Name=\"Door\" CenterX=\"4\" CenterY=\"1\" CenterZ=\"0\" SizeX=\"1\" SizeY=\"2\" SizeZ=\"1\"/></Elements>");

        class FilterManager : ElementFilterManagerBase
        {
            public override void GetOnlineFilterIDs(ProxyClient client, int basebuildingid, Action<IEnumerable<(int filterId, int filterRevision)>> succ)
            {
                // This is the same ID and revision pair as the group that Preload returns.
                succ(new[] { (21, 1) });
            }

            public override void Preload(ProxyClient client, int buildingbaseid, Response3DContext context, Action<List<ElementFilterGroup>> succ, List<ManualResetEvent> mres = null)
            {
                succ(new List<ElementFilterGroup>
                {
                    new ElementFilterGroup { Name = "Shared", Type = 1, Filters = new List<ElementFilter3D> { new ElementFilter3D { Type = 1, Filter = new ViewElementFilter { ID = 21, Revision = 1, Descriptor = "<Property Key=\"a\"><Value>b</Value></Property>" } } } }
                });
            }
        }

        public LoaderTests()
        {
            Loader.RootPath = _root;
        }

        public void Dispose()
        {
            Loader.RootPath = null;
            if (Directory.Exists(_root))
            {
                Directory.Delete(_root, true);
            }
        }

        /// <summary>
        /// Reply serializes the value as a "Value" element inside a success response, unformatted
        /// so it stays on one line.
        /// </summary>
        string Reply<T>(T value) => "<Response Result=\"Success\">" + _serializer.Serialize("Value", value, typeof(T)).ToString(SaveOptions.DisableFormatting) + "</Response>";

        string Answer(XElement command)
        {
            // Argument returns the text of the named Argument element of the command; First throws
            // if it is missing.
            string Argument(string name) => command.Elements("Argument").First(a => (string)a.Attribute("Name") == name).Value;
            // Any command not listed gets InvalidInput, so an unexpected call shows up as a failed
            // download.
            switch ((string)command.Attribute("Name"))
            {
                case "BuildingGetForSite2":
                    return Reply(new List<ViewBuilding> { new ViewBuilding { ID = BuildingID, BaseID = BuildingBaseID, Name = "House", Contains3D = true } });
                case "CacheTagGet2":
                    return Reply("tag-1");
                case "ModelFilesGet":
                    // The listed sizes match what ModelFileGet returns: the element bytes, and 3
                    // for part1.bin.
                    return Reply(new List<ViewModelFile> { new ViewModelFile { FileName = "elements.xml", Size = Elements.Length }, new ViewModelFile { FileName = "part1.bin", Size = 3 } });
                case "ModelFileGet":
                    return Reply(Argument("fileName") == "elements.xml" ? Elements : new byte[] { 1, 2, 3 });
                case "ElementFilterGetBase":
                    return Reply(new ViewElementFilter { ID = 2, Name = "Site", Descriptor = "" });
                case "RoomGetForBuilding":
                    return Reply(new List<ResponseRoom> { new ResponseRoom { Rooms = new List<ViewRoom> { new ViewRoom { UniqueID = "r1", Name = "Kitchen", RoomNumber = "1.04", MinElevation = 0, MaxElevation = 3 } } } });
                case "RoomCacheTagGet":
                    return Reply("rooms-1");
                default:
                    return "<Response Result=\"InvalidInput\" Message=\"unknown command\"/>";
            }
        }

        [Fact]
        public async Task ADownloadedModelLoadsWithItsElementsFiltersAndRooms()
        {
            using (var server = new LoopbackServer(Answer))
            {
                var client = new ProxyClient("auth", 1, server.Url);
                var done = new TaskCompletionSource<string>();

                // Download reports through callbacks. Success completes with null and failure with
                // its message, so awaiting null means the download worked.
                Loader.Download(client, SiteID, BuildingBaseID, false, true, () => done.TrySetResult(null), message => done.TrySetResult(message),
                    null, new SlowProxyClient("auth", 1, server.Url), new FilterManager());

                Assert.Null(await done.Task);
                var model = Loader.Load(BuildingBaseID);

                Assert.Equal(BuildingID, model.BuildingID);
                Assert.Equal(9, model.MaxID);
                Assert.Single(model.Nodes);
                Assert.Equal(2, model.SiteBaseFilter.ID);
                Assert.Equal(21, ElementFilterGroup.Flatten(model.FilterGroups).Single().ID);
                // The room comes from RoomGetForBuilding, saved at download and read back from
                // disk.
                Assert.Equal("1.04", Loader.LoadRooms(BuildingBaseID).Single().Number);
                Assert.True(await Loader.HasLatestRooms(client, BuildingBaseID));
                // The readiness check passes after the download, with the filter manager answering
                // as Preload did.
                Assert.True(Loader.IsReady(client, BuildingBaseID, null, new CancellationTokenSource(), null, new FilterManager()));
            }
        }

        [Fact]
        public void ABuildingThatWasNeverDownloadedIsNotReady()
        {
            // A building that was never downloaded is not ready, even with every other argument
            // null, and Load throws FileNotFoundException because its files don't exist in the
            // empty root.
            Assert.False(Loader.IsReady(null, BuildingBaseID, null, null, null, null));
            Assert.Throws<FileNotFoundException>(() => Loader.Load(BuildingBaseID));
        }
    }
}
