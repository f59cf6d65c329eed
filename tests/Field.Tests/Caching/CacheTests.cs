/*
 * Tests a project-bound cache built on AsyncProgramCacheBase against a SQLite file in a fresh
 * temporary folder. A fake server hands out a string list per project, or fails when set offline.
 * ProjectItemsCache loads from that server, saves one row per project and reads its own row back.
 * The first test stores two projects, closes the connection and reopens the file with an offline
 * server. The second tracks change and failure events and checks that data survives a failed
 * update and a new cache instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Caching;
using Xunit;

namespace Field.Tests.Caching
{
    public class CacheTests : IDisposable
    {
        /// <summary>
        /// The Guid makes the folder unique; xUnit builds a new class instance per test, so no two
        /// tests share a database file.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "cache-tests-" + Guid.NewGuid());

        public CacheTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // An IOException while deleting, such as a file still held open, is ignored so that
            // cleanup never fails a test that passed.
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        /// <summary>
        /// Each call opens a new connection to the same file. Tests close one before opening the
        /// next to act as an app restart.
        /// </summary>
        ExtendedSQLiteConnection Open() => new ExtendedSQLiteConnection(Path.Combine(folder, "cache.db3"));

        [Fact]
        public async Task CacheReturnsWhatWasStoredForTheRightProject()
        {
            var server = new FakeServer();
            server.Items[1] = new List<string> { "task of project 1" };
            server.Items[2] = new List<string> { "task of project 2" };
            var db = Open();
            // Both caches write to one ItemEntry table. Project 1's row must outlive project 2's
            // save, which SaveToCache allows by deleting only rows with its own ProjectID.
            await new ProjectItemsCache(1, db, server).Update(loadFromCache: false);
            await new ProjectItemsCache(2, db, server).Update(loadFromCache: false);
            db.CloseConnection();

            // The new server has no items and throws on every call, so anything the cache shows
            // must have been read from the reopened database file.
            var offline = new FakeServer { Offline = true };
            var reopened = Open();
            var cache = new ProjectItemsCache(1, reopened, offline);
            Assert.True(await cache.IsCacheDataReady());
            Assert.Equal(new[] { "task of project 1" }, cache.Items);
            Assert.NotNull(cache.LastUpdated);
            reopened.CloseConnection();
        }

        [Fact]
        public async Task UpdateAppliesAServerChangeAndKeepsDataWhenTheServerFails()
        {
            var server = new FakeServer();
            server.Items[7] = new List<string> { "old" };
            var db = Open();
            var cache = new ProjectItemsCache(7, db, server);
            // The handler is attached after this first fill, so the changes counter sees only the
            // later update, which should raise CacheChanged exactly once.
            await cache.Update();
            int changes = 0;
            cache.CacheChanged += (s, e) => changes++;

            server.Items[7] = new List<string> { "old", "new from server" };
            await cache.Update(loadFromCache: false, overrideCooldown: true);
            Assert.Equal(new[] { "old", "new from server" }, cache.Items);
            Assert.Equal(1, changes);

            server.Offline = true;
            bool failed = false;
            cache.Failed += (s, e) => failed = true;
            // GetItems now returns a faulted task. LoadRemoteData assigns Items only after the
            // await, so the exception leaves the earlier list in place, which the next assertions
            // expect.
            await cache.Update(loadFromCache: false, overrideCooldown: true);
            Assert.True(failed);
            Assert.True(((ICache)cache).UpdateFailed);
            Assert.Equal(new[] { "old", "new from server" }, cache.Items);

            var again = new ProjectItemsCache(7, db, server);
            // This is a second instance on the same connection, with updating forbidden. It is
            // expected to read the list that the last successful update saved.
            await again.Poke(canUpdate: false);
            Assert.Equal(new[] { "old", "new from server" }, again.Items);
            db.CloseConnection();
        }

        class FakeServer
        {
            public bool Offline;
            public Dictionary<int, List<string>> Items = new Dictionary<int, List<string>>();

            public Task<List<string>> GetItems(int projectID)
            {
                if (Offline)
                    return Task.FromException<List<string>>(new System.Net.Http.HttpRequestException("offline"));
                // ToList hands out a copy, so the cache never holds the list stored in Items. A
                // project ID without an entry throws KeyNotFoundException synchronously.
                return Task.FromResult(Items[projectID].ToList());
            }
        }

        /// <summary>
        /// This is the row type. Data comes from CacheEntry and holds the list; ProjectID separates
        /// the projects that share the table.
        /// </summary>
        class ItemEntry : CacheEntry<List<string>>
        {
            public int ProjectID { get; set; }
        }

        /// <summary>
        /// A project-bound cache the way the app's list caches are written.
        /// </summary>
        class ProjectItemsCache : AsyncProgramCacheBase
        {
            readonly int projectID;
            readonly FakeServer server;

            public List<string> Items { get; private set; }

            public ProjectItemsCache(int projectID, ExtendedSQLiteConnection database, FakeServer server) : base(database)
            {
                this.projectID = projectID;
                this.server = server;
                // The table is created in the constructor, so it exists before any load or save.
                // Every instance on the same connection repeats the call.
                CreateTableLocked<ItemEntry>();
            }

            protected override async Task LoadRemoteData()
            {
                Items = await server.GetItems(projectID);
            }

            protected override Task SaveToCache()
            {
                return Database.ExecuteAsync(db =>
                {
                    // Deleting before inserting keeps at most one row per project. It touches no
                    // other project's rows.
                    db.Table<ItemEntry>().Delete(x => x.ProjectID == projectID);
                    db.Insert(new ItemEntry { ProjectID = projectID, Data = Items });
                });
            }

            protected override Task<bool> LoadFromCache()
            {
                return Database.ExecuteAsync(db =>
                {
                    // When the project has no row, FirstOrDefault gives null, Items becomes null
                    // and the method returns false.
                    Items = db.Table<ItemEntry>().FirstOrDefault(x => x.ProjectID == projectID)?.Data;
                    return Items != null;
                });
            }
        }
    }
}
