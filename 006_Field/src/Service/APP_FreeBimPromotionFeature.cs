using System.Reflection;

namespace Field.Service
{
	/// <summary>
	/// Free bim promotion feature.
	/// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_FreeBimPromotionFeature
	{
		#region Fields
		/// <summary>
		/// The name of the feature.
		/// </summary>
		/// <value>The name.</value>
		public string Name { get; set; }
		/// <summary>
		/// The URL to the feature
		/// </summary>
		/// <value>The URL.</value>
		public string Url { get; set; }
		#endregion
	}
}
