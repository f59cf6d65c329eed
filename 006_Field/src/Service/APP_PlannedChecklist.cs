using System.Collections.Generic;
using System.Reflection;

namespace Field.Service
{
	/// <summary>
	/// Represents app planned checklist.
	/// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_PlannedChecklist
	{
        /// <summary>
        /// Gets or sets the planned item.
        /// </summary>
        /// <value>The planned item.</value>
        public PlannedItem PlannedItem { get; set; }
        /// <summary>
        /// Gets or sets the checklist.
        /// </summary>
        /// <value>The checklist.</value>
        public APP_ViewChecklist Checklist2 { get; set; }
		/// <summary>
		/// Gets or sets the BIM element properties.
		/// </summary>
		/// <value>The BIM element properties.</value>
		public List<KeyValue> BIMElementProperties { get; set; }
		/// <summary>
		/// Gets or sets the zone properties.
		/// </summary>
		/// <value>The zone properties.</value>
		public List<KeyValue> ZoneProperties { get; set; }
		/// <summary>
		/// Gets or sets the room properties.
		/// </summary>
		/// <value>The room properties.</value>
		public List<KeyValue> RoomProperties { get; set; }
	}
}
