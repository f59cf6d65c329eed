/*
 * One capture item posted to the service: ID, optional Guid, capture type, raw image bytes,
 * creation date and an optional BinaryStoreGuid.
 */
using System;
using System.Runtime.Serialization;
using System.Reflection;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_PostCaptureItem
	{
		#region Fields
		public int ID { get; set; }
        [DataMember(IsRequired = false)]
        public string Guid { get; set; }
        public CaptureTypeEnum Type { get; set; }
		/// <summary>
		/// Holds the whole image in memory, so a large capture adds its full size to the request.
		/// </summary>
		public byte[] ImageBytes { get; set; }
		public SimpleDateTime CreationDate { get; set; }
        [DataMember(IsRequired = false)]
        public string BinaryStoreGuid { get; set; }
		#endregion
	}
}
