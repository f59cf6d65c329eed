/*
 * Compact GIS entry: ID, group name, title, URL, and a colour held as an int rather than a hex
 * string.
 */
using System.Reflection;

namespace Field.Service
{
	/// <summary>
	/// App GIS compact item.
	/// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_GisCompactItem
	{
        #region Fields
        public int ID { get; set; }
		public string GroupName { get; set; }
		public string Title { get; set; }
		public string URL { get; set; }
		public int Color { get; set; }
		#endregion
	}
}
