/*
 * Platform permission service: it tells whether a device service is switched on, checks and
 * requests permissions asynchronously, and opens the matching settings screens.
 */
using System.Threading.Tasks;

namespace Common.DependencyServices
{
    public interface ICheckPermissionService
    {
        bool CheckIfServiceEnabled(Service service);
        Task<bool> CheckPermission(Permission permission);
        Task<bool> RequestPermission(Permission permission);
        void OpenPermissionSettings();
        void OpenLocationSettings();
        void OpenNotificationSettings();
        void OpenLocalNetworkSettings();
    }
}
