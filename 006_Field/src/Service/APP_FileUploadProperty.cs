using System.Reflection;

namespace Field.Service
{
	/// <summary>
	/// Represents file upload properties.
	/// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_FileUploadProperty
	{
        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        /// <value>The key.</value>
		public int Key { get; set; }
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
		public string Value { get; set; }
	}
}
