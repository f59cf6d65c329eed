/*
 * Result of adding users to a group: the group and the list of IDs in UsersRequiredLicenses.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Field.Service
{
	/// <summary>
	/// Add user group result.
	/// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_GroupAddUserResult
	{
		#region Fields
        public APP_Group Group { get; set; }
        public List<int> UsersRequiredLicenses { get; set; }
		#endregion
	}
}
