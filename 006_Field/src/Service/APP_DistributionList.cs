using System.Reflection;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_DistributionList
	{
		#region Fields
		/// <summary>
		/// Name and Description come from the server. ID identifies the list and FileCount is a
		/// count only, not the files.
		/// </summary>
		public string Name { get; set; }
		public string Description { get; set; }
		public int ID { get; set; }
		public int FileCount { get; set; }
		#endregion
	}
}
