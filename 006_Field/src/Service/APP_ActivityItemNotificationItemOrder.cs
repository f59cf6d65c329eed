namespace Field.Service
{
    /// <summary>
    /// The Order of an APP_ActivityItemNotificationItem in a crew list: the user's own crew comes first.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum APP_ActivityItemNotificationItemOrder
    {
        YourCrew = 0,
    }
}
