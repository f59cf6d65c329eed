using System;
using SQLite;

namespace Common.Caching.Synchronization
{
    /// <summary>
    /// A queued change to send to the server, stored as one row of its outbox's table. Data is
    /// kept as text in SerializedData. Process sends it and must end in
    /// DispatchProcessSucceededEvent or DispatchProcessFailedEvent.
    /// </summary>
    public abstract class SyncAction<T> : ISynchronizable
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        [Indexed]
        public int ObjectID { get; set; }

        [Indexed]
        public string ObjectGuid { get; set; }

        /// <summary>
        /// The user who queued the action; an outbox only shows and sends the current user's.
        /// </summary>
        [Indexed]
        public string UserEmail { get; set; }

        public string Auth { get; set; }

        public DateTime Created { get; set; } = DateTime.Now;

        public bool Failed { get; set; }

        public string ErrorMessage { get; set; }

        public string ErrorCode { get; set; }

        public bool IsProcessing { get; set; }

        /// <summary>
        /// While set, the outbox keeps the action and does not send it;
        /// DisableProcessingMessage tells the user why.
        /// </summary>
        public bool DisableProcessing { get; set; }

        public string DisableProcessingMessage { get; set; }

        /// <summary>
        /// Not a column: true while the action is open for editing, so the outbox does not send
        /// it. The outbox sets it when it hands the action out, and takes it over on AddAction.
        /// </summary>
        [Ignore]
        public bool IsLocked { get; set; }

        public string SerializedData { get; set; }

        /// <summary>
        /// Share of the upload done (0..1) while the action is being sent; null otherwise.
        /// </summary>
        [Ignore]
        public double? Progress { get; private set; }

        T _data;
        bool _dataRead;

        [Ignore]
        public T Data
        {
            get
            {
                if (!_dataRead)
                {
                    _data = CacheSerializer.Deserialize<T>(SerializedData);
                    _dataRead = true;
                }
                return _data;
            }
            set
            {
                _data = value;
                _dataRead = true;
                SerializedData = CacheSerializer.Serialize(value);
            }
        }

        [Ignore]
        public virtual string ActionName => GetType().Name;

        [Ignore]
        public virtual string ProcessingMessage => "";

        public event EventHandler ProcessSucceeded;
        public event EventHandler<Exception> ProcessFailed;
        public event EventHandler<double> ProgressChanged;

        public abstract void Process();

        /// <summary>
        /// Writes the current Data back into SerializedData, for changes made to the object after
        /// it was assigned (e.g. upload results during Process).
        /// </summary>
        public void StoreData()
        {
            if (_dataRead)
                SerializedData = CacheSerializer.Serialize(_data);
        }

        /// <summary>
        /// Serializes Data anew (after it was changed in place) and forgets the last error, so
        /// the action can be queued again as new.
        /// </summary>
        public void ResetSerialized()
        {
            StoreData();
            Failed = false;
            ErrorMessage = null;
            ErrorCode = null;
        }

        protected void DispatchProcessSucceededEvent()
        {
            Progress = null;
            ProcessSucceeded?.Invoke(this, EventArgs.Empty);
        }

        protected void DispatchProcessFailedEvent(Exception exception)
        {
            Progress = null;
            StoreData();
            ErrorMessage = exception?.Message;
            ErrorCode = GetErrorCode(exception);
            ProcessFailed?.Invoke(this, exception);
        }

        protected void OnProgressChanged(double progress)
        {
            Progress = progress;
            ProgressChanged?.Invoke(this, progress);
        }

        /// <summary>
        /// Called by the outbox after the row was removed.
        /// </summary>
        public virtual void OnDeleted(bool deleteActionFolder)
        {
        }

        /// <summary>
        /// The server's result code ("InvalidInput", ...) when the service refused the command,
        /// or the code the exception carries in its Data ("ErrorCode" or "Code"), else the
        /// exception's type name.
        /// </summary>
        static string GetErrorCode(Exception exception)
        {
            if (exception == null)
                return null;
            if (exception is RalsaRo.RPC.BaseClient.ServerException serverException && !string.IsNullOrEmpty(serverException.ResultCode))
                return serverException.ResultCode;
            foreach (var key in new[] { "ErrorCode", "Code" })
            {
                if (exception.Data != null && exception.Data.Contains(key))
                    return exception.Data[key]?.ToString();
            }
            return exception.GetType().Name;
        }
    }
}
