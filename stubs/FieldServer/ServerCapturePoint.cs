// Stands in for the app's servers: a capture location point: a named place with its photos (a photo album or 360°
// photos, sent through CommitCaptureLocationPoint2), or a point on a site walk's path.
using System;
using System.Collections.Generic;
using Field.Service;

namespace FieldServer
{
	public class ServerCapturePoint
	{
		public int ID;
		public string Guid;
		public string Name;
		public CaptureTypeEnum Type;
		public APP_PostLocation Location;
		public List<APP_CaptureItem> Items = new List<APP_CaptureItem>();
		public DateTime Modified;
		/// <summary>The site walk the point lies on; 0 for an album or 360° photo.</summary>
		public int SiteWalkPathParentID;
	}
}
