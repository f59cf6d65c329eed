namespace Common.Models
{
    /// <summary>
    /// Which statuses Outbox.ResetAllActionStatuses clears.
    /// </summary>
    public enum OutboxResetStatusType
    {
        ACTION_STATUS_ERROR
    }
}
