/*
 * Control plan registration post: item IDs, comment, photos, a location with a LocationAction,
 * checklist template and type, and an optional control plan ID and type.
 */
using System.Collections.Generic;
using System;
using System.Runtime.Serialization;
using System.Reflection;

namespace Field.Service
{
	/// <summary>
	/// Post control plan registration.
	/// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_PostControlPlanRegistration
	{
		#region Fields
        public int ID { get; set; }
        public string Guid { get; set; }
        public List<int> ItemIDs { get; set; }
		public string Comment { get; set; }
		public List<PostControlPlanImage> Photos { get; set; }
		public APP_PostLocation Location { get; set; }
		public int ChecklistTemplateID { get; set; }
		public int ChecklistTypeID { get; set; }
		/// <summary>
		/// Enum paired with Location, so it holds the enum default when it is not set.
		/// </summary>
		public PostActionEnum LocationAction { get; set; }
        /// <summary>
        /// Both control plan fields may be omitted; ControlPlanID then stays 0 and ControlPlanType
        /// null.
        /// </summary>
        [DataMember(IsRequired = false)]
        public int ControlPlanID { get; set; }
        [DataMember(IsRequired = false)]
        public string ControlPlanType { get; set; }
		#endregion
	}
}
