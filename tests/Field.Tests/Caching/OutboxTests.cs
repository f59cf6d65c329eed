/*
 * Tests the persistent outbox of sync actions against a SQLite file in a per-instance temporary
 * folder. SentAction is a test action: Process finishes on a pool thread and records the sent text
 * in static state, or fails once when a static flag asks it to. FireAndWait fires the outbox and
 * blocks until it raises Finished. The tests cover survival across a restart, when failed actions
 * are retried, locking by object Guid, and hiding other users' actions.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Common.Caching;
using Common.Caching.Synchronization;
using Common.Models;
using Xunit;

namespace Field.Tests.Caching
{
    public class OutboxTests : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "outbox-tests-" + Guid.NewGuid());

        public OutboxTests()
        {
            Directory.CreateDirectory(folder);
            // The current user is set before any action is added, because the last test shows that
            // actions belong to the email active when they were added.
            UserData.Email = "user@example.test";
            UserData.Auth = "auth";
            // SentAction's state is static and outlives a test, so it is reset for each new
            // instance.
            SentAction.Reset();
        }

        public void Dispose()
        {
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        ExtendedSQLiteConnection Open() => new ExtendedSQLiteConnection(Path.Combine(folder, "outbox.db3"));

        /// <summary>
        /// The handler is subscribed before Fire, so a Finished raised at once is not missed.
        /// Unsubscribing afterwards keeps a later Finished from calling Set on the disposed event,
        /// which would throw ObjectDisposedException.
        /// </summary>
        static void FireAndWait(Outbox<SentAction> outbox, bool force = false)
        {
            using var finished = new ManualResetEventSlim();
            EventHandler handler = (s, e) => finished.Set();
            outbox.Finished += handler;
            outbox.Fire(force);
            Assert.True(finished.Wait(TimeSpan.FromSeconds(10)), "the outbox did not finish");
            outbox.Finished -= handler;
        }

        [Fact]
        public void QueuedActionSurvivesRestartAndIsSentOnce()
        {
            var first = Open();
            var outbox = new Outbox<SentAction>(first);
            outbox.AddAction(new SentAction { Data = new Payload { Text = "hello" } });
            // Closing the first connection before opening the second acts as a restart. The queued
            // action must then come back from the file alone.
            first.CloseConnection();

            var second = Open();
            var restarted = new Outbox<SentAction>(second);
            Assert.Single(restarted.GetActions());

            FireAndWait(restarted);
            // The second fire is expected to find nothing left. A single "hello" in SentTexts
            // proves the action was sent once.
            FireAndWait(restarted);

            Assert.Equal(new[] { "hello" }, SentAction.SentTexts.ToArray());
            Assert.Empty(restarted.GetActions());
            second.CloseConnection();
        }

        [Fact]
        public void FailedActionStaysQueuedAndIsOnlyRetriedWhenForced()
        {
            var db = Open();
            var outbox = new Outbox<SentAction>(db);
            // The flag makes the next Process fail with "server said no". The outbox is expected
            // to keep that action, marked Failed and carrying the message.
            SentAction.FailNext = true;
            outbox.AddAction(new SentAction { Data = new Payload { Text = "retry me" } });

            FireAndWait(outbox);
            var failed = Assert.Single(outbox.GetActions());
            Assert.True(failed.Failed);
            Assert.Equal("server said no", failed.ErrorMessage);

            // A plain fire is expected to skip the failed action. Only the forced fire resends it.
            FireAndWait(outbox);
            Assert.Single(outbox.GetActions());

            FireAndWait(outbox, force: true);
            Assert.Empty(outbox.GetActions());
            Assert.Equal(new[] { "retry me" }, SentAction.SentTexts.ToArray());
            db.CloseConnection();
        }

        [Fact]
        public void ActionThatFailedForWantOfAConnectionIsSentOnTheNextFire()
        {
            var db = Open();
            var outbox = new Outbox<SentAction>(db);
            // A failure from an HttpRequestException is expected to be retried on the next
            // ordinary fire, unlike the generic failure in the previous test.
            SentAction.FailNextWith = new System.Net.Http.HttpRequestException("no route to host");
            outbox.AddAction(new SentAction { Data = new Payload { Text = "offline" } });

            FireAndWait(outbox);
            Assert.True(Assert.Single(outbox.GetActions()).Failed);

            FireAndWait(outbox);
            Assert.Empty(outbox.GetActions());
            Assert.Equal(new[] { "offline" }, SentAction.SentTexts.ToArray());
            db.CloseConnection();
        }

        [Fact]
        public void LockedActionIsNotSentUntilUnlocked()
        {
            var db = Open();
            var outbox = new Outbox<SentAction>(db);
            var action = new SentAction { ObjectGuid = "g1", Data = new Payload { Text = "edited" } };
            outbox.AddAction(action);
            // The lock is keyed by ObjectGuid. The action stays queued, and ContainsAction still
            // finds it, while it is held back.
            outbox.LockAction("g1");

            FireAndWait(outbox);
            Assert.Empty(SentAction.SentTexts);
            Assert.True(outbox.ContainsAction("g1"));

            outbox.UnlockAction("g1");
            FireAndWait(outbox);
            Assert.Equal(new[] { "edited" }, SentAction.SentTexts.ToArray());
            db.CloseConnection();
        }

        [Fact]
        public void OtherUsersActionsAreNeitherShownNorSent()
        {
            var db = Open();
            var outbox = new Outbox<SentAction>(db);
            // The action is stored under the other email. Once the user switches back it is
            // expected to be neither listed nor sent.
            UserData.Email = "someone.else@example.test";
            outbox.AddAction(new SentAction { Data = new Payload { Text = "not mine" } });
            UserData.Email = "user@example.test";

            Assert.Empty(outbox.GetActions());
            FireAndWait(outbox);
            Assert.Empty(SentAction.SentTexts);
            db.CloseConnection();
        }
    }

    public class Payload
    {
        public string Text { get; set; }
    }

    public class SentAction : SyncAction<Payload>
    {
        /// <summary>
        /// Process runs on a pool thread while the test thread resets and reads these fields, so
        /// changes to them go through this lock.
        /// </summary>
        static readonly object s_lock = new object();
        public static System.Collections.Generic.List<string> SentTexts = new System.Collections.Generic.List<string>();
        public static bool FailNext;
        public static Exception FailNextWith;

        public static void Reset()
        {
            lock (s_lock)
            {
                SentTexts = new System.Collections.Generic.List<string>();
                FailNext = false;
                FailNextWith = null;
            }
        }

        /// <summary>
        /// Process returns at once and reports its result later through the dispatch events, as a
        /// real send would. Each flag is consumed by one call. FailNext wins over FailNextWith, and
        /// both are cleared either way.
        /// </summary>
        public override void Process()
        {
            Task.Run(() =>
            {
                Exception failure = null;
                lock (s_lock)
                {
                    if (FailNext)
                        failure = new Exception("server said no");
                    else if (FailNextWith != null)
                        failure = FailNextWith;
                    FailNext = false;
                    FailNextWith = null;
                    if (failure == null)
                        SentTexts.Add(Data.Text);
                }
                // The events are raised outside the lock, so whatever the outbox does on success
                // or failure never runs while s_lock is held.
                if (failure != null)
                    DispatchProcessFailedEvent(failure);
                else
                    DispatchProcessSucceededEvent();
            });
        }
    }
}
