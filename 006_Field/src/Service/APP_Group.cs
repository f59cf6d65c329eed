/*
 * User group record: name, type, member list, an add-users permission flag, an IsGroupAdmin flag
 * and the site user IDs of the group's admins.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Field.Service
{
	/// <summary>
	/// Password group.
	/// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_Group
    {
        #region Fields
        public int ID { get; set; }
        public string Name { get; set; }
        public List<APP_AddressBookUser> Users2 { get; set; }
        public bool CanAddUsers { get; set; }
        public GroupsTypeEnum Type { get; set; }
        public bool IsGroupAdmin { get; set; }
        /// <summary>
        /// A plain list of IDs, separate from Users2; nothing here keeps the two consistent.
        /// </summary>
        public List<int> GroupAdminSiteUserIDs { get; set; }
		#endregion
	}
}
