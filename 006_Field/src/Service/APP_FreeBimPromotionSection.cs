using System.Collections.Generic;
using System.Reflection;

namespace Field.Service
{
	/// <summary>
	/// Free bim promotion section.
	/// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_FreeBimPromotionSection
	{
		#region Fields
		/// <summary>
		/// The name of the section.
		/// </summary>
		/// <value>The name.</value>
		public string Name { get; set; }
		/// <summary>
		/// The features of the section.
		/// </summary>
		/// <value>The features.</value>
		public List<APP_FreeBimPromotionFeature> Features { get; set; }
		#endregion
	}
}
