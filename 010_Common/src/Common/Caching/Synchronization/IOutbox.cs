using Common.Models;

namespace Common.Caching.Synchronization
{
    /// <summary>
    /// The operations every outbox offers, whatever kind of action it holds.
    /// </summary>
    public interface IOutbox
    {
        /// <summary>
        /// Sends the waiting actions; with clearErrorsAndLocks failed and locked actions are sent
        /// again as well.
        /// </summary>
        void Fire(bool clearErrorsAndLocks);

        void LockAction(string guid);
        void UnlockAction(string guid);
        void DeleteAction(string guid, bool deleteActionFolder = true);
        void ResetAllActionStatuses(OutboxResetStatusType statusType);

        /// <summary>
        /// Gives the current user's actions the current session's credentials.
        /// </summary>
        void UpdateAuth();

        int GetCount();
    }
}
