using System.Reflection;

namespace Field.Service
{
	/// <summary>
	/// Represents an element filter.
	/// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_ElementFilter
	{
		#region Properties
		/// <summary>
		/// Gets or sets the identifier.
		/// </summary>
		/// <value>The identifier.</value>
		public int ID { get; set; }
        /// <summary>
        /// Gets or sets the element filter.
        /// </summary>
        /// <value>The element filter.</value>
		public ViewElementFilter Filter { get; set; }
		#endregion
	}
}
