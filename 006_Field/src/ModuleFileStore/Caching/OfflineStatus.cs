/*
 * Offline states run from 0 (None, the default) to 5 (Done) in declaration order.
 */
namespace Field.ModuleFileStore.Caching
{
    public enum OfflineStatus
    {
        None,
        SelectedForOffline,
        Queued,
        Failed,
        Downloading,
        Done
    }
}
