/*
 * Named capture point with a posted location, its capture items and a LocationChanged flag sent
 * with the point.
 */
using System.Collections.Generic;
using System;
using System.Reflection;

namespace Field.Service
{
	/// <summary>
	/// Post capture location point.
	/// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_PostCaptureLocationPoint
	{
        #region Fields
        public int ID { get; set; }
        public string Guid { get; set; }
		public string Name { get; set; }
		public APP_PostLocation Location { get; set; }
		/// <summary>
		/// Each item is an APP_PostCaptureItem that carries its own ID, Guid and image data.
		/// </summary>
		public List<APP_PostCaptureItem> Items { get; set; }
		public bool LocationChanged { get; set; }
		#endregion
	}
}
