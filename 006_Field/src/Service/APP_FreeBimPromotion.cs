using System;
using System.Reflection;

namespace Field.Service
{
	/// <summary>
	/// Free bim promotion for us.
	/// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_FreeBimPromotion
	{
		#region Fields
		/// <summary>
		/// The version, allow changes in future.
		/// </summary>
		/// <value>The version.</value>
		public int Version { get; set; }
		/// <summary>
		/// The design page.
		/// </summary>
		/// <value>The design page.</value>
		public APP_FreeBimPromotionPage DesignPage { get; set; }
		/// <summary>
		/// The construction page.
		/// </summary>
		/// <value>The construction page.</value>
		public APP_FreeBimPromotionPage ConstructionPage { get; set; }
		/// <summary>
		/// The facility managenent page.
		/// </summary>
		/// <value>The facility managenent page.</value>
		public APP_FreeBimPromotionPage FacilityManagementPage { get; set; }
		#endregion
	}
}
