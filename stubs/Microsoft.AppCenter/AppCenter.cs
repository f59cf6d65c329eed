// Stands in for Microsoft.AppCenter's AppCenter: keeps the user id in memory; sends nothing.
using System.Diagnostics;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static string UserId { get; private set; }

        public static void SetUserId(string userId)
        {
            UserId = userId;
            Debug.WriteLine($"AppCenter: user id set to {userId}");
        }
    }
}
