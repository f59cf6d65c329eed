/*
 * Registers with a named notification hub under optional tags, and unregisters from it.
 */
using System.Threading.Tasks;

namespace Common.DependencyServices
{
    public interface IPushNotificationService
    {
        Task Start(string hubName, string connectionString, params string[] tags);
        Task Stop(string hubName, string connectionString);
    }
}
