namespace Common.Caching.Synchronization
{
    /// <summary>
    /// What just happened to a queued action. Sending it successfully is reported under one value
    /// that goes by several names.
    /// </summary>
    public enum ActionState
    {
        Added,
        Processing,
        Succeeded,
        Success = Succeeded,
        Sent = Succeeded,
        Syncing = Succeeded,
        ReceivedFromServer = Succeeded,
        Failed,
        Deleted
    }
}
