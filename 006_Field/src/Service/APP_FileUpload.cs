using System.Collections.Generic;
using System.Reflection;

namespace Field.Service
{
	/// <summary>
	/// Represents app file upload.
	/// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_FileUpload
	{
        /// <summary>
        /// Gets or sets the folders.
        /// </summary>
        /// <value>The folders.</value>
        public List<APP_FileStoreFolder> Folders2 { get; set; }
        /// <summary>
        /// Gets or sets the default type.
        /// </summary>
        /// <value>The type of the default.</value>
		public AssetTypeEnum DefaultType { get; set; }
        /// <summary>
        /// Gets or sets the valid types.
        /// </summary>
        /// <value>The valid types.</value>
		public List<AssetTypeEnum> ValidTypes { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is editable.
        /// </summary>
        /// <value><c>true</c> if this instance is editable; otherwise, <c>false</c>.</value>
		public bool IsEditable { get; set; }
	}
}
