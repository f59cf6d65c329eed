/*
 * Container for element filters, split by scope into personal, global, grouped and work package
 * lists. Each list stays null unless it is filled.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_ElementFilters
	{
		#region Fields
		public List<APP_ElementFilter> PersonalFilters { get; set; }
		public List<APP_ElementFilter> GlobalFilters { get; set; }
		public List<APP_GroupedElementFilter> GroupFilters { get; set; }
        public List<APP_WorkPackageElementFilter> WorkPackageFilters { get; set; }
		#endregion
	}
}
