using Common.Models;

namespace Common.Utilities
{
    public static class LoginUtilities
    {
        /// <summary>
        /// The address of the user service (log-in, profiles) of the current server.
        /// </summary>
        public static string UserServiceAddress { get; private set; }

        public static void SetUserServiceAddress(string address)
        {
            UserServiceAddress = address;
        }

        /// <summary>
        /// Ends the session: the auth, the chosen project and the admin rights are dropped and
        /// saved. The e-mail and the server stay, for the next log-in.
        /// </summary>
        public static void LogOut()
        {
            UserData.Auth = null;
            UserData.ProjectID = 0;
            UserData.SoldUnitID = 0;
            UserData.IsSuperAdmin = false;
            UserData.IsImpersonator = false;
            UserData.ImpersonatorEmail = null;
            UserData.SaveSettings();
            CrashReporting.AdditionalInfo = null;
        }
    }
}
