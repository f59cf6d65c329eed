namespace Common.DependencyServices
{
    public enum Permission
    {
        Camera,
        Location,
        PhotoGallery,
        Photos,
        Storage,
        ExternalStorageWrite,
        Notifications,
        LocalNetwork,
        LocalNetworkPermissions
    }
}
