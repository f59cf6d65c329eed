/*
 * Link record that ties a drawing, by DrawingID and an optional BuildingID, to an external link
 * ID, with four double placement values. Optional descriptive fields follow for the drawing and
 * for the target drawing. The DataMember fields with IsRequired false may be missing from incoming
 * data and then keep their defaults.
 */
using System.Runtime.Serialization;
using System.Reflection;

namespace Field.Service
{
	/// <summary>
	/// App asset drawing link.
	/// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_DrawingLink
	{
        #region Fields
        public double U { get; set; }
        public double V { get; set; }
        public double W { get; set; }
        public double H { get; set; }
        public string LinkExternalID { get; set; }
        public int DrawingID { get; set; }
        /// <summary>
        /// Nullable, so null means no building, unlike DrawingID, which falls back to 0.
        /// </summary>
        public int? BuildingID { get; set; }

        // Drawing fields.
        [DataMember(IsRequired = false)]
		public string Name { get; set; }
        [DataMember(IsRequired = false)]
		public string Thumbnail { get; set; }
        /// <summary>
        /// All four viewport bounds are nullable, so a reader should check both values of a min/max
        /// pair for null before using it.
        /// </summary>
        [DataMember(IsRequired = false)]
		public double? ViewportMinU { get; set; }
        [DataMember(IsRequired = false)]
		public double? ViewportMinV { get; set; }
        [DataMember(IsRequired = false)]
		public double? ViewportMaxU { get; set; }
        [DataMember(IsRequired = false)]
		public double? ViewportMaxV { get; set; }

        // Target drawing fields.
        [DataMember(IsRequired = false)]
		public string DrawingName { get; set; }
        [DataMember(IsRequired = false)]
		public string DrawingExternalID { get; set; }
		#endregion
	}
}
