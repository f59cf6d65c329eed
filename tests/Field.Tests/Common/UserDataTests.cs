/*
 * Checks that UserData.SetUser copies the login user's email, token, ID and full name into
 * UserData. It also derives IsImpersonator, ImpersonatorEmail and IsSuperAdmin from the claims
 * metadata. The store and the touched static fields are saved first and restored in finally,
 * because UserData is shared with the other classes in the collection.
 */
using System.Collections.Generic;
using Common.Models;
using NordeBex.ClientLib.UserService;
using Xunit;

namespace Field.Tests.CommonLibrary
{
	[Collection(CommonStaticsCollection.Name)]
	public class UserDataTests
	{
		/// <summary>
		/// With no claims the user is neither flag. A granted AdminRead makes a super admin only. A
		/// SuperAdminUser makes an impersonator and super admin, with that user's email as
		/// ImpersonatorEmail.
		/// </summary>
		[Theory]
		[InlineData(null, null, false, false)]
		[InlineData(null, PermissionEnum.AdminRead, false, true)]
		[InlineData("admin@example.com", null, true, true)]
		public void SetUserTakesTheUserAndTellsAdminsAndImpersonatorsFromTheClaims(string adminEmail, PermissionEnum? permission, bool impersonator, bool superAdmin)
		{
			var store = TestAppSettings.Install();
			var saved = new Dictionary<string, object>(store.Values);
			var (email, auth, name, isSuperAdmin, isImpersonator, impersonatorEmail) = (UserData.Email, UserData.Auth, UserData.DisplayedName, UserData.IsSuperAdmin, UserData.IsImpersonator, UserData.ImpersonatorEmail);
			try
			{
				var user = new LoginUser { EMail = "site@example.com", Auth = "token", ID = 7, FirstName = "Site", LastName = "Manager" };
				var claims = new UserSessionClaims
				{
					Meta = new Metadata
					{
						SuperAdminUser = adminEmail == null ? null : new ViewUser { EMail = adminEmail },
						GrantedPermissions = permission == null ? null : new List<PermissionEnum> { permission.Value },
					},
				};

				UserData.SetUser(user, claims);
				// IsSuperAdmin is set to the wrong value in memory before LoadSettings. The last
				// assertion then passes only if SetUser stored the flag and it was read back.
				UserData.IsSuperAdmin = !superAdmin;
				UserData.LoadSettings();

				// DisplayedName is the first and last name joined by a space.
				Assert.Equal(("site@example.com", "token", 7, "Site Manager"), (UserData.Email, UserData.Auth, UserData.UserID, UserData.DisplayedName));
				Assert.Equal(impersonator, UserData.IsImpersonator);
				Assert.Equal(adminEmail, UserData.ImpersonatorEmail);
				Assert.Equal(superAdmin, UserData.IsSuperAdmin);
			}
			finally
			{
				store.Values.Clear();
				foreach (var value in saved)
					store.Values[value.Key] = value.Value;
				(UserData.Email, UserData.Auth, UserData.DisplayedName, UserData.IsSuperAdmin, UserData.IsImpersonator, UserData.ImpersonatorEmail) = (email, auth, name, isSuperAdmin, isImpersonator, impersonatorEmail);
			}
		}
	}
}
