using System;
using System.Linq;
using Common.DependencyServices;
using NordeBex.ClientLib.UserService;

namespace Common.Models
{
    /// <summary>
    /// The logged-in user and the chosen project. Kept in the app settings
    /// (<see cref="IAppSettings"/>): <see cref="SaveSettings"/> writes, <see cref="LoadSettings"/>
    /// reads back what was saved, so the values survive a restart.
    /// </summary>
    public static class UserData
    {
        private const string Prefix = "UserData.";

        public static string Email { get; set; }
        public static string Auth { get; set; }
        public static string EndPoint { get; set; }
        public static int UserID { get; set; }
        public static string DisplayedName { get; set; }
        public static string PhoneNumber { get; set; }
        public static string Company { get; set; }
        public static int ProjectID { get; set; }
        public static int SoldUnitID { get; set; }
        public static string UserLanguageID { get; set; }
        public static bool UseProjectLanguage { get; set; }
        public static bool IsSuperAdmin { get; set; }
        public static bool IsImpersonator { get; set; }
        public static string ImpersonatorEmail { get; set; }

        /// <summary>
        /// This installation's anonymous ID (analytics); made once and kept, also over a log-out.
        /// </summary>
        public static string Guid { get; private set; }

        /// <summary>
        /// Tells from an auth whether it is the demo user's; set by the app.
        /// </summary>
        public static Func<string, bool> IsDemoUserFunc { get; set; }

        public static bool IsLoggedIn => !string.IsNullOrEmpty(Auth);

        public static bool IsDemoUser => IsDemoUserFunc != null && IsDemoUserFunc(Auth);

        private static IAppSettings Settings => DependencyServiceFactory.AppSettings;

        public static void SetProject(int projectID, int soldUnitID)
        {
            ProjectID = projectID;
            SoldUnitID = soldUnitID;
            SaveSettings();
        }

        /// <summary>
        /// Takes over a user the user service returned (with the auth to use) and the claims of
        /// its session: an admin acting as the user (impersonating) is named in the claims, and
        /// admin rights make a super admin. The values are saved.
        /// </summary>
        public static void SetUser(LoginUser user, UserSessionClaims claims)
        {
            Email = user.EMail;
            Auth = user.Auth;
            UserID = user.ID;
            DisplayedName = $"{user.FirstName} {user.LastName}".Trim();
            PhoneNumber = user.Phone;
            Company = user.Company;

            var superAdmin = claims?.Meta?.SuperAdminUser;
            IsImpersonator = superAdmin != null;
            ImpersonatorEmail = superAdmin?.EMail;
            IsSuperAdmin = IsImpersonator || claims?.Meta?.GrantedPermissions?.Any(p => p == PermissionEnum.AdminRead || p == PermissionEnum.AdminWrite) == true;

            SaveSettings();
        }

        public static void LoadSettings()
        {
            var s = Settings;
            Email = NullIfEmpty(s.GetString(Prefix + nameof(Email)));
            Auth = NullIfEmpty(s.GetString(Prefix + nameof(Auth)));
            EndPoint = NullIfEmpty(s.GetString(Prefix + nameof(EndPoint)));
            UserID = s.GetInteger(Prefix + nameof(UserID));
            DisplayedName = NullIfEmpty(s.GetString(Prefix + nameof(DisplayedName)));
            PhoneNumber = NullIfEmpty(s.GetString(Prefix + nameof(PhoneNumber)));
            Company = NullIfEmpty(s.GetString(Prefix + nameof(Company)));
            ProjectID = s.GetInteger(Prefix + nameof(ProjectID));
            SoldUnitID = s.GetInteger(Prefix + nameof(SoldUnitID));
            UserLanguageID = NullIfEmpty(s.GetString(Prefix + nameof(UserLanguageID)));
            UseProjectLanguage = s.GetBool(Prefix + nameof(UseProjectLanguage));
            IsSuperAdmin = s.GetBool(Prefix + nameof(IsSuperAdmin));
            IsImpersonator = s.GetBool(Prefix + nameof(IsImpersonator));
            ImpersonatorEmail = NullIfEmpty(s.GetString(Prefix + nameof(ImpersonatorEmail)));

            Guid = NullIfEmpty(s.GetString(Prefix + nameof(Guid)));
            if (Guid == null)
            {
                Guid = System.Guid.NewGuid().ToString();
                s.SetString(Prefix + nameof(Guid), Guid);
            }
        }

        public static void SaveSettings()
        {
            var s = Settings;
            s.SetString(Prefix + nameof(Email), Email ?? "");
            s.SetString(Prefix + nameof(Auth), Auth ?? "");
            s.SetString(Prefix + nameof(EndPoint), EndPoint ?? "");
            s.SetInteger(Prefix + nameof(UserID), UserID);
            s.SetString(Prefix + nameof(DisplayedName), DisplayedName ?? "");
            s.SetString(Prefix + nameof(PhoneNumber), PhoneNumber ?? "");
            s.SetString(Prefix + nameof(Company), Company ?? "");
            s.SetInteger(Prefix + nameof(ProjectID), ProjectID);
            s.SetInteger(Prefix + nameof(SoldUnitID), SoldUnitID);
            s.SetString(Prefix + nameof(UserLanguageID), UserLanguageID ?? "");
            s.SetBool(Prefix + nameof(UseProjectLanguage), UseProjectLanguage);
            s.SetBool(Prefix + nameof(IsSuperAdmin), IsSuperAdmin);
            s.SetBool(Prefix + nameof(IsImpersonator), IsImpersonator);
            s.SetString(Prefix + nameof(ImpersonatorEmail), ImpersonatorEmail ?? "");
            if (Guid != null)
                s.SetString(Prefix + nameof(Guid), Guid);
        }

        /// <summary>
        /// Logs out: every value but <see cref="Guid"/>, the e-mail (which the login page offers
        /// again) and the endpoint (where a migration logs in again) goes back to empty, and that
        /// is saved.
        /// </summary>
        public static void ClearSettings()
        {
            Auth = null;
            UserID = 0;
            DisplayedName = null;
            PhoneNumber = null;
            Company = null;
            ProjectID = 0;
            SoldUnitID = 0;
            UserLanguageID = null;
            UseProjectLanguage = false;
            IsSuperAdmin = false;
            IsImpersonator = false;
            ImpersonatorEmail = null;
            SaveSettings();
        }

        private static string NullIfEmpty(string value)
        {
            return string.IsNullOrEmpty(value) ? null : value;
        }
    }
}
