/*
 * Declares what every queued entry must expose: IDs that tie it to an object, the user and auth
 * values, flags for processing, locking and failure with an error message and code, and a creation
 * time. Three events report success, failure with its exception, and a progress value. Process,
 * StoreData and OnDeleted are the work methods; OnDeleted takes a flag for the action folder.
 */
namespace Common.Caching.Synchronization
{
    /// <summary>
    /// A queued piece of work that an Outbox stores and sends.
    /// </summary>
    public interface ISynchronizable
    {
        int ID { get; set; }
        int ObjectID { get; set; }
        string ObjectGuid { get; set; }
        string UserEmail { get; set; }
        string Auth { get; set; }
        bool Failed { get; set; }
        string ErrorMessage { get; set; }
        string ErrorCode { get; set; }
        bool IsProcessing { get; set; }
        bool DisableProcessing { get; set; }
        bool IsLocked { get; set; }
        System.DateTime Created { get; set; }

        event System.EventHandler ProcessSucceeded;
        event System.EventHandler<System.Exception> ProcessFailed;
        event System.EventHandler<double> ProgressChanged;

        void Process();
        void StoreData();
        void OnDeleted(bool deleteActionFolder);
    }
}
