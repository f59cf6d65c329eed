using System.Collections.Generic;
using System.Reflection;

namespace Field.Service
{
	/// <summary>
	/// Post activity comment.
	/// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_PostActivityComment
	{
		#region Fields
		/// <summary>
		/// Gets or sets the activity identifier.
		/// </summary>
		/// <value>The activity identifier.</value>
		public int ActivityID { get; set; }
		/// <summary>
		/// Gets or sets the comment.
		/// </summary>
		/// <value>The comment.</value>
		public string Comment { get; set; }
		/// <summary>
		/// Gets or sets the files.
		/// </summary>
		/// <value>The files.</value>
		public List<APP_ActivityFile> Files { get; set; }
		/// <summary>
		/// Gets or sets a value indicating whether to add road block.
		/// </summary>
		/// <value><c>true</c> if add road block; otherwise, <c>false</c>.</value>
		public bool AddRoadBlock { get; set; }
		/// <summary>
		/// Gets or sets a value indicating whether to remove road block.
		/// </summary>
		/// <value><c>true</c> if remove road block; otherwise, <c>false</c>.</value>
		public bool RemoveRoadBlock { get; set; }
        /// <summary>
        /// Gets or sets the identifier of the road block to remove.
        /// </summary>
        /// <remarks>
        /// 0 recovers old behavior.
        /// </remarks>
        /// <value>The road block identifier.</value>
        public int RoadblockId { get; set; }
		/// <summary>
		/// Gets or sets the notifications.
		/// </summary>
		/// <value>The notifications.</value>
		public APP_ActivityItemNotificationData Notifications { get; set; }
		#endregion
	}
}
