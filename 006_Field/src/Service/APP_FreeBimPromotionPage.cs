using System.Collections.Generic;
using System.Reflection;

namespace Field.Service
{
	/// <summary>
	/// Free bim promotion page.
	/// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_FreeBimPromotionPage
	{
		#region Fields
		/// <summary>
		/// The sections on the page.
		/// </summary>
		/// <value>The sections.</value>
		public List<APP_FreeBimPromotionSection> Sections { get; set; }
		#endregion
	}
}
