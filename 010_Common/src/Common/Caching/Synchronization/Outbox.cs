using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Common.DependencyServices;
using Common.Models;
using Xamarin.Forms;

namespace Common.Caching.Synchronization
{
    /// <summary>
    /// The queue of actions of one kind waiting to be sent. Actions are rows of a SQLite table, so
    /// they survive a restart; an action is removed once it was sent. Fire sends the current
    /// user's actions one after another, oldest first; failed actions stay (Failed, ErrorMessage).
    /// One that failed for want of a connection is tried again on the next Fire, one the server
    /// refused only with Fire(true).
    /// </summary>
    public class Outbox<T> : IOutbox, ICache where T : class, ISynchronizable, new()
    {
        static Outbox<T> s_instance;
        static readonly object s_instanceLock = new object();

        /// <summary>
        /// The outbox of the app's "Outbox" database (ISQLite), created on first use.
        /// </summary>
        public static Outbox<T> Instance
        {
            get
            {
                lock (s_instanceLock)
                {
                    if (s_instance == null)
                        s_instance = new Outbox<T>(DependencyService.Get<ISQLite>().GetConnection(DatabaseName));
                    return s_instance;
                }
            }
            set
            {
                lock (s_instanceLock)
                    s_instance = value;
            }
        }

        public const string DatabaseName = "Outbox";

        public readonly ExtendedSQLiteConnection database;

        readonly object fireLock = new object();
        readonly HashSet<string> lockedGuids = new HashSet<string>();
        readonly HashSet<string> processingGuids = new HashSet<string>();
        bool firing;
        bool fireAgain;
        bool forceAgain;

        /// <summary>
        /// Raised for every change of an action: added, being sent, sent, failed or deleted.
        /// </summary>
        public event EventHandler<ActionStateChangedEventArgs<T>> Changed2;

        /// <summary>
        /// Raised whenever the outbox's content changed.
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// Raised when a Fire has gone through every waiting action.
        /// </summary>
        public event EventHandler Finished;

        public event EventHandler<T> ProgressChanged;

        event EventHandler ICache.CacheChanged { add { Changed += value; } remove { Changed -= value; } }
        event EventHandler<bool> ICache.StatusChanged { add { } remove { } }

        public bool Updating { get; private set; }
        bool ICache.UpdateFailed => GetActions(x => x.Failed).Any();
        bool ICache.LoadingLocalData => false;
        bool ICache.DataLoaded => true;
        DateTime? ICache.LastUpdated => null;

        public Outbox(ExtendedSQLiteConnection database)
        {
            this.database = database;
            database.Execute(db =>
            {
                db.CreateTable<T>();
                // Whatever was being sent when the app last stopped is sent again.
                foreach (var action in db.Table<T>().Where(x => x.IsProcessing).ToList())
                {
                    action.IsProcessing = false;
                    db.Update(action);
                }
            });
        }

        /// <summary>
        /// Selects the current user's actions (UserData.Email).
        /// </summary>
        public Expression<Func<T, bool>> UserPredicate
        {
            get
            {
                var parameter = Expression.Parameter(typeof(T), "x");
                var body = Expression.Equal(Expression.Property(parameter, nameof(ISynchronizable.UserEmail)), Expression.Constant(UserData.Email, typeof(string)));
                return Expression.Lambda<Func<T, bool>>(body, parameter);
            }
        }

        List<T> LoadUserActions()
        {
            var predicate = UserPredicate;
            var actions = database.Execute(db => db.Table<T>().Where(predicate).OrderBy(x => x.Created).ToList());
            lock (fireLock)
            {
                foreach (var action in actions)
                {
                    action.IsProcessing = action.IsProcessing || (action.ObjectGuid != null && processingGuids.Contains(action.ObjectGuid));
                    action.IsLocked = action.ObjectGuid != null && lockedGuids.Contains(action.ObjectGuid);
                }
            }
            return actions;
        }

        public List<T> GetActions(Func<T, bool> predicate = null)
        {
            var actions = LoadUserActions();
            return predicate == null ? actions : actions.Where(predicate).ToList();
        }

        public T GetAction(string guid)
        {
            if (string.IsNullOrEmpty(guid))
                return null;
            return LoadUserActions().FirstOrDefault(x => x.ObjectGuid == guid);
        }

        public T GetAction(int objectID)
        {
            return LoadUserActions().FirstOrDefault(x => x.ObjectID == objectID);
        }

        /// <summary>
        /// The server IDs of the queued actions (0 for actions that create something new is
        /// left out).
        /// </summary>
        public List<int> GetAllActionIDs()
        {
            return LoadUserActions().Select(x => x.ObjectID).Where(x => x != 0).Distinct().ToList();
        }

        public int GetCount()
        {
            var predicate = UserPredicate;
            return database.Execute(db => db.Table<T>().Where(predicate).Count());
        }

        public bool ContainsAction(int objectID)
        {
            return objectID != 0 && GetAction(objectID) != null;
        }

        public bool ContainsAction(string guid)
        {
            return GetAction(guid) != null;
        }

        public bool IsProcessing(int objectID)
        {
            return IsActionProcessing(GetAction(objectID));
        }

        public bool IsProcessing(string guid)
        {
            return IsActionProcessing(GetAction(guid));
        }

        public bool IsActionProcessing(T action)
        {
            if (action == null)
                return false;
            lock (fireLock)
                return action.IsProcessing || (action.ObjectGuid != null && processingGuids.Contains(action.ObjectGuid));
        }

        /// <summary>
        /// Finds the queued action; true when there is one and it is not being sent, so it may be
        /// opened for editing.
        /// </summary>
        public bool TryGetActionIfAvailable(int objectID, out T action)
        {
            action = GetAction(objectID);
            return action != null && !IsActionProcessing(action);
        }

        public bool TryGetActionIfAvailable(string guid, out T action)
        {
            action = GetAction(guid);
            return action != null && !IsActionProcessing(action);
        }

        /// <summary>
        /// Stores the action for the current user, replacing a queued action with the same
        /// ObjectGuid. It is not sent until the next Fire.
        /// </summary>
        public void AddAction(T action)
        {
            if (string.IsNullOrEmpty(action.ObjectGuid))
                action.ObjectGuid = Guid.NewGuid().ToString();
            action.UserEmail = UserData.Email;
            action.Auth = action.Auth ?? UserData.Auth;
            action.Failed = false;
            action.ErrorMessage = null;
            action.ErrorCode = null;
            action.IsProcessing = false;
            StoreData(action);
            if (action.IsLocked)
                LockAction(action.ObjectGuid);
            else
                UnlockAction(action.ObjectGuid);
            database.Execute(db =>
            {
                db.RunInTransaction(() =>
                {
                    foreach (var old in db.Table<T>().Where(x => x.ObjectGuid == action.ObjectGuid).ToList())
                        db.Delete(old);
                    action.ID = 0;
                    db.Insert(action);
                });
            });
            RaiseChanged(action, ActionState.Added);
        }

        /// <summary>
        /// Stores the action, releases the lock its editor held and starts sending.
        /// </summary>
        public void CommitAction(T action)
        {
            AddAction(action);
            UnlockAction(action.ObjectGuid);
            Fire();
        }

        public void LockAction(string guid)
        {
            if (string.IsNullOrEmpty(guid))
                return;
            lock (fireLock)
                lockedGuids.Add(guid);
        }

        public void UnlockAction(string guid)
        {
            if (string.IsNullOrEmpty(guid))
                return;
            lock (fireLock)
                lockedGuids.Remove(guid);
        }

        public void DeleteAction(string guid, bool deleteActionFolder = true)
        {
            if (string.IsNullOrEmpty(guid))
                return;
            DeleteAction(x => x.ObjectGuid == guid, deleteActionFolder);
        }

        public void DeleteAction(Func<T, bool> predicate, bool deleteActionFolder = true)
        {
            foreach (var action in GetActions(predicate))
            {
                database.Execute(db => db.Delete<T>(action.ID));
                action.OnDeleted(deleteActionFolder);
                RaiseChanged(action, ActionState.Deleted);
            }
        }

        public void ResetAllActionStatuses(OutboxResetStatusType statusType)
        {
            foreach (var action in GetActions(x => x.Failed || x.ErrorMessage != null))
            {
                action.Failed = false;
                action.ErrorMessage = null;
                action.ErrorCode = null;
                database.Execute(db => db.Update(action));
                RaiseChanged(action, ActionState.Added);
            }
        }

        public void UpdateAuth()
        {
            var auth = UserData.Auth;
            foreach (var action in GetActions())
            {
                action.Auth = auth;
                database.Execute(db => db.Update(action));
            }
        }

        void IOutbox.Fire(bool clearErrorsAndLocks)
        {
            Fire(clearErrorsAndLocks);
        }

        /// <summary>
        /// Sends the current user's waiting actions, one at a time. Actions the server refused
        /// are only sent again with forceNow, which also releases the locks; locked actions (being
        /// edited) and disabled ones are skipped. A Fire while sending makes the running pass look
        /// again when it is done.
        /// </summary>
        public void Fire(bool forceNow = false)
        {
            lock (fireLock)
            {
                // Sending everything again includes the actions left locked by an editor.
                if (forceNow)
                    lockedGuids.Clear();
                if (firing)
                {
                    fireAgain = true;
                    if (forceNow)
                        forceAgain = true;
                    return;
                }
                firing = true;
                Updating = true;
            }
            Task.Run(() => RunFire(forceNow));
        }

        async Task RunFire(bool retryFailed)
        {
            try
            {
                while (true)
                {
                    var sentGuids = new HashSet<string>();
                    T next;
                    while ((next = NextAction(retryFailed, sentGuids)) != null)
                    {
                        sentGuids.Add(next.ObjectGuid);
                        await Send(next);
                    }
                    lock (fireLock)
                    {
                        if (!fireAgain)
                        {
                            firing = false;
                            Updating = false;
                            break;
                        }
                        fireAgain = false;
                        retryFailed = forceAgain;
                        forceAgain = false;
                    }
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine("Outbox<" + typeof(T).Name + "> stopped: " + e);
                lock (fireLock)
                {
                    firing = false;
                    fireAgain = false;
                    Updating = false;
                }
            }
            Finished?.Invoke(this, EventArgs.Empty);
        }

        T NextAction(bool retryFailed, HashSet<string> tried)
        {
            var actions = GetActions();
            lock (fireLock)
            {
                return actions.FirstOrDefault(x =>
                    !tried.Contains(x.ObjectGuid) &&
                    !lockedGuids.Contains(x.ObjectGuid) &&
                    !processingGuids.Contains(x.ObjectGuid) &&
                    !x.DisableProcessing &&
                    (retryFailed || !x.Failed || IsConnectionFailure(x)));
            }
        }

        static readonly HashSet<string> s_connectionErrors = new HashSet<string>
        {
            "HttpRequestException", "WebException", "SocketException", "IOException", "TimeoutException",
            "TaskCanceledException", "OperationCanceledException", "NetworkException"
        };

        /// <summary>
        /// An action that failed for want of a connection is sent again on every Fire; one the
        /// server refused waits for Fire(true).
        /// </summary>
        static bool IsConnectionFailure(T action)
        {
            return action.ErrorCode != null && s_connectionErrors.Contains(action.ErrorCode);
        }

        async Task Send(T action)
        {
            lock (fireLock)
                processingGuids.Add(action.ObjectGuid);
            action.IsProcessing = true;
            action.Failed = false;
            database.Execute(db => db.Update(action));
            RaiseChanged(action, ActionState.Processing);

            var done = new TaskCompletionSource<Exception>(TaskCreationOptions.RunContinuationsAsynchronously);
            EventHandler succeeded = (s, e) => done.TrySetResult(null);
            EventHandler<Exception> failed = (s, e) => done.TrySetResult(e ?? new Exception("The action failed"));
            EventHandler<double> progress = (s, p) => ProgressChanged?.Invoke(this, action);
            Subscribe(action, succeeded, failed, progress, true);
            Exception error;
            try
            {
                action.Process();
                error = await done.Task;
            }
            catch (Exception e)
            {
                error = e;
            }
            finally
            {
                Subscribe(action, succeeded, failed, progress, false);
            }

            lock (fireLock)
                processingGuids.Remove(action.ObjectGuid);
            action.IsProcessing = false;

            if (error == null)
            {
                database.Execute(db => db.Delete<T>(action.ID));
                action.OnDeleted(true);
                RaiseChanged(action, ActionState.Succeeded);
            }
            else
            {
                action.Failed = true;
                if (string.IsNullOrEmpty(action.ErrorMessage))
                    action.ErrorMessage = error.Message;
                StoreData(action);
                database.Execute(db => db.Update(action));
                RaiseChanged(action, ActionState.Failed);
            }
        }

        static void Subscribe(T action, EventHandler succeeded, EventHandler<Exception> failed, EventHandler<double> progress, bool add)
        {
            if (add)
            {
                action.ProcessSucceeded += succeeded;
                action.ProcessFailed += failed;
                action.ProgressChanged += progress;
            }
            else
            {
                action.ProcessSucceeded -= succeeded;
                action.ProcessFailed -= failed;
                action.ProgressChanged -= progress;
            }
        }

        static void StoreData(T action)
        {
            action.StoreData();
        }

        void RaiseChanged(T action, ActionState state)
        {
            Changed2?.Invoke(this, new ActionStateChangedEventArgs<T>(action, state));
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
