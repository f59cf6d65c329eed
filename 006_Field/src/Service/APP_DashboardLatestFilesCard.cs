using System.Collections.Generic;
using System.Reflection;

namespace Field.Service
{
	/// <summary>
	/// Represents a latest files dashboard card.
	/// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public class APP_DashboardLatestFilesCard
	{
		/// <summary>
		/// Each entry is a full file record, so a card carries the same fields as a file store
		/// listing.
		/// </summary>
		public List<APP_FileStoreFile> LatestFilesList { get; set; }
	}
}
