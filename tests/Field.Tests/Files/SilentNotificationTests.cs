/*
 * Checks the handling of silent update_cache pushes: which payloads FieldSilentNotification.From
 * accepts for the open project, and how FieldSilentNotificationCache holds pushes back and raises
 * SilentNotificationReceived later, with pushes for the same list merged. Push builds the payload,
 * adding each optional key only when its value is given, so that missing keys can be tested.
 * ListenAlone leaves one handler on the static event and swaps Application.Current, and the tests
 * that use it remove the handler and restore the application before asserting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Common.Models;
using Field.Tests.CommonLibrary;
using Field.Utilities;
using Xunit;
using static Field.Utilities.FieldPushNotifications;

namespace Field.Tests.Files
{
	public class SilentNotificationTests
	{
		static Dictionary<string, string> Push(string project, string types, string ids = null, string checklistType = null)
		{
			var data = new Dictionary<string, string> { ["action"] = "update_cache", ["project_id"] = project };
			if (types != null)
				data["cache_types"] = types;
			if (ids != null)
				data["cachelist_ids"] = ids;
			if (checklistType != null)
				data["checklist_typeid"] = checklistType;
			return data;
		}

		/// <summary>
		/// Listens to the pushes of project 42 as the only listener: dashboards and lists of earlier tests still listen
		/// to these pushes (weakly) and read the current app; one that throws would keep the push from the handlers
		/// after it, so they are let go first. Singletons of those tests (project caches, outboxes) may still hold some
		/// of them, so the handlers left after a collection are dropped too.
		/// </summary>
		static (List<FieldSilentNotification> received, EventHandler<FieldSilentNotification> handler, Xamarin.Forms.Application application) ListenAlone()
		{
			TestAppSettings.Install();
			UserData.SetProject(42, 0);
			// Collecting twice, with the finalizers run in between, frees the weakly held handlers
			// of pages already gone before the rest are cleared.
			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect();
			// The weak event manager behind SilentNotificationReceived is private, so reflection
			// reaches its subscription list and its lock, and the list is cleared under that lock.
			var manager = typeof(FieldPushNotifications).GetField("SilentNotificationReceivedWeakEventManager", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			var subscriptions = (System.Collections.IList)manager.GetType().GetField("_subscriptions", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
			lock (manager.GetType().GetField("_lock", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager))
				subscriptions.Clear();
			var application = Xamarin.Forms.Application.Current;
			Xamarin.Forms.Application.Current = new Common.ExtendedApplication();
			var received = new List<FieldSilentNotification>();
			// The list is locked both when the handler adds to it and on every poll, because the
			// handler may run on a thread other than the test's.
			EventHandler<FieldSilentNotification> handler = (sender, n) => { lock (received) received.Add(n); };
			SilentNotificationReceived += handler;
			return (received, handler, application);
		}

		[Theory]
		[InlineData("42", "TaskListCache,200,nonsense", null, "TaskListCache|TaskFolderCache")]
		[InlineData("41", "TaskListCache", null, null)]
		[InlineData("x", "TaskListCache", null, null)]
		[InlineData("42", null, null, null)]
		[InlineData("42", "ChecklistListCache", "7", "ChecklistListCache")]
		[InlineData("42", "ChecklistListCache", "seven", null)]
		public void OnlyWellFormedPushesForTheOpenProjectAreTakenIn(string project, string types, string checklistType, string taken)
		{
			TestAppSettings.Install();
			UserData.SetProject(42, 0);

			// Only project 42 is open, so 41 and the unparsable x give no notification. So do a
			// missing cache_types and a checklist cache with a non-numeric type ID. In the first
			// row, 200 and nonsense do not appear, and the expected set is TaskListCache followed
			// by TaskFolderCache.
			var notification = FieldSilentNotification.From(Push(project, types, checklistType: checklistType));

			// A notification whose cache types can't be read shows as the empty string, while null
			// means no notification at all.
			Assert.Equal(taken, notification == null ? null : (notification.TryGetCacheTypes(out var cacheTypes) ? string.Join("|", cacheTypes) : ""));
			if (notification != null)
				Assert.True(notification.IsUpdateCachesAndHasCacheType(CacheTypes.TaskListCache) == taken.StartsWith("TaskListCache"));
		}

		[Fact]
		public void PushesForTheSameListArriveTogetherAsOneWithAllTheirIDs()
		{
			using var app = new Server.LocalServerApp();
			var (received, handler, application) = ListenAlone();

			// The two TaskListCache pushes and the checklist push are held, while a
			// TaskFolderCache push without IDs is refused. Nothing is raised yet, because held
			// pushes are delivered later.
			Assert.True(FieldSilentNotificationCache.CacheSilentNotification(FieldSilentNotification.From(Push("42", "TaskListCache", "1,2"))));
			Assert.True(FieldSilentNotificationCache.CacheSilentNotification(FieldSilentNotification.From(Push("42", "TaskListCache", "2,3"))));
			Assert.True(FieldSilentNotificationCache.CacheSilentNotification(FieldSilentNotification.From(Push("42", "ChecklistListCache", "9"))));
			Assert.False(FieldSilentNotificationCache.CacheSilentNotification(FieldSilentNotification.From(Push("42", "TaskFolderCache"))));
			Assert.Empty(received);

			Server.LocalServerApp.Until(() => { lock (received) return received.Count == 2; }, "the two notifications").Wait();
			SilentNotificationReceived -= handler;
			Xamarin.Forms.Application.Current = application;
			var tasks = received.Single(n => n.IsUpdateCachesAndHasCacheType(CacheTypes.TaskListCache));
			Assert.True(tasks.TryGetIDs(DataKeys.CACHELISTIDS, out var ids));
			// The two task pushes arrive as one notification, with IDs 1, 2 and 2, 3 merged
			// without the repeat into 1, 2, 3.
			Assert.Equal(new[] { 1, 2, 3 }, ids);
			Assert.True(received.Single(n => n != tasks).TryGetIDs(DataKeys.CACHELISTIDS, out var checklistIDs));
			Assert.Equal(new[] { 9 }, checklistIDs);
		}

		[Fact]
		public void PushesNamingSeveralCachesOrUnreadableIDsDoNotHoldUpLaterOnes()
		{
			using var app = new Server.LocalServerApp();
			var (received, handler, application) = ListenAlone();

			Assert.True(FieldSilentNotificationCache.CacheSilentNotification(FieldSilentNotification.From(Push("42", "TaskListCache,ChecklistListCache", "1"))));
			Assert.True(FieldSilentNotificationCache.CacheSilentNotification(FieldSilentNotification.From(Push("42", "TaskListCache", "2,x"))));
			Assert.True(FieldSilentNotificationCache.CacheSilentNotification(FieldSilentNotification.From(Push("42", "TaskListCache", "3"))));
			Server.LocalServerApp.Until(() => { lock (received) return received.Count == 2; }, "the first two notifications").Wait();
			Assert.True(FieldSilentNotificationCache.CacheSilentNotification(FieldSilentNotification.From(Push("42", "ChecklistListCache", "9"))));
			Server.LocalServerApp.Until(() => { lock (received) return received.Count == 3; }, "the later notification").Wait();
			SilentNotificationReceived -= handler;
			Xamarin.Forms.Application.Current = application;

			var ids = received.Select(n => n.TryGetIDs(DataKeys.CACHELISTIDS, out var i) ? string.Join(",", i) : null).ToList();
			// The first two notifications carry IDs 1 and 3 in either order, and ID 2 from the
			// unreadable "2,x" is in neither. The checklist push sent after them still arrives
			// third.
			Assert.Equal(new[] { "1", "3" }, ids.Take(2).OrderBy(i => i));
			Assert.Equal("9", ids[2]);
		}
	}
}
