/*
 * Site walk capture for one project: start and end comment locations, the recorded file parts, an
 * optional ExtractedImuData part, and metadata both as a key/value list and as an optional JSON
 * string.
 */
using System.Collections.Generic;
using System;
using System.Runtime.Serialization;
using System.Reflection;

namespace Field.Service
{
	/// <summary>
	/// Represents an app post capture site walk.
	/// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_PostCaptureSiteWalk
	{
        #region Fields
        public int ID { get; set; }
        public string Guid { get; set; }
        public int ProjectID { get; set; }
		public APP_PostLocation StartCommentLocation { get; set; }
		public APP_PostLocation EndCommentLocation { get; set; }
		public List<APP_CaptureSiteWalkFilePart> FileParts { get; set; }
		[DataMember(IsRequired = false)]
		public APP_CaptureSiteWalkFilePart ExtractedImuData { get; set; }
		/// <summary>
		/// Metadata and MetadataJson are two carriers for metadata; MetadataJson is optional, so it
		/// can be null while Metadata is set.
		/// </summary>
		public List<KeyValueShared> Metadata { get; set; }
        [DataMember(IsRequired = false)]
        public string MetadataJson { get; set; }
		#endregion
	}
}
