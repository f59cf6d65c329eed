/*
 * Location attached to checklist, registration and capture posts. It holds a LocationType code,
 * map position and zoom, optional latitude/longitude and 3D point triples, and drawing, level,
 * room and building references. It also carries BIM elements, peeled IDs, text, images and limit
 * zone IDs.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Reflection;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_PostLocation
	{
		#region Fields
		public int LocationType { get; set; }
		/// <summary>
		/// Nullable coordinates use null to mean absent, while MapU, MapV, ZoomLevel and
		/// FieldOfViewY are plain doubles that default to 0.
		/// </summary>
		public double? Latitude { get; set; }
		public double? Longitude { get; set; }
		public double MapU { get; set; }
		public double MapV { get; set; }
		public double ZoomLevel { get; set; }
		/// <summary>
		/// World, Cam, Click and Target each form an X/Y/Z triple; check all three members of a
		/// triple for null before using it.
		/// </summary>
		public double? WorldX { get; set; }
		public double? WorldY { get; set; }
		public double? WorldZ { get; set; }
		public double? CamX { get; set; }
		public double? CamY { get; set; }
		public double? CamZ { get; set; }
		public double? ClickX { get; set; }
		public double? ClickY { get; set; }
		public double? ClickZ { get; set; }
		public double? TargetX { get; set; }
		public double? TargetY { get; set; }
		public double? TargetZ { get; set; }
		public double FieldOfViewY { get; set; }
		public int DrawingID { get; set; }
		public string DrawingExternalID { get; set; }
		public string LevelExternalID { get; set; }
		/// <summary>
		/// Senders may omit it, in which case it stays null.
		/// </summary>
		[DataMember(IsRequired = false)]
		public string RoomExternalID { get; set; }
		public List<PostBIMElement> BIMElements { get; set; }
		public List<string> PeeledUniqueIDs { get; set; }
		public string LocationText { get; set; }
		public string GridIntersection { get; set; }
        public List<PostLocationImage> Images { get; set; }
		/// <summary>
		/// BuildingID, base ID, revision and model revision are plain ints, so 0 is their unset
		/// value.
		/// </summary>
		public int BuildingID { get; set; }
		public int BuildingBaseID { get; set; }
		public int BuildingRevision { get; set; }
		public int BuildingModelRevision { get; set; }
        /// <summary>
        /// Null unless the location is cloned from an existing asset ID.
        /// </summary>
        public int? CloneFromAsset2DID { get; set; }
        public string ModuleText { get; set; }
        public List<int> LimitZoneIDs { get; set; }
		#endregion
	}
}
