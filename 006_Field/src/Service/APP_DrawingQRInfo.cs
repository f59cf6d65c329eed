using System;
using System.Reflection;

namespace Field.Service
{
	/// <summary>
	/// App drawing QR info.
	/// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_DrawingQRInfo
	{
        /// <summary>
        /// Gets or sets a value indicating whether this instance is latest.
        /// </summary>
        /// <value><c>true</c> if this instance is latest; otherwise, <c>false</c>.</value>
		public bool IsLatest { get; set; }
        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        /// <value>The name of the file.</value>
		public string FileName { get; set; }
        /// <summary>
        /// Gets or sets the latest area file revision ID.
        /// </summary>
        /// <value>The latest area file revision ID.</value>
		public int LatestAreaFileRevisionID { get; set; }
        /// <summary>
        /// Gets or sets the latest drawing ID.
        /// </summary>
        /// <value>The latest drawing ID.</value>
        public int? LatestDrawingID { get; set; }
        /// <summary>
        /// Gets or sets the latest upload date.
        /// </summary>
        /// <value>The latest upload date.</value>
		public DateTime LatestUploadDate { get; set; }
        /// <summary>
        /// Gets or sets the project identifier.
        /// </summary>
        /// <value>The project identifier.</value>
		public int ProjectID { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this user has access to the building project.
        /// </summary>
        /// <value><c>true</c> if this user has access to the building project; otherwise, <c>false</c>.</value>
		public bool HasProjectAccess { get; set; }
	}
}
