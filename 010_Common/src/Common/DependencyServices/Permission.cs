/*
 * The permissions that shared code checks and requests through ICheckPermissionService.
 */
namespace Common.DependencyServices
{
    public enum Permission
    {
        Bluetooth,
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
