// Stands in for the app's servers: a project's captures: who may see or add photo albums, 360° photos and site walks,
// the capture location points sent, the site walks committed and the video parts uploaded for them.
using System.Collections.Generic;
using Field.Service;

namespace FieldServer
{
	public partial class ServerProject
	{
		public APP_CaptureAccessLevelEnum CapturePhotoAlbumAccess;
		public APP_CaptureAccessLevelEnum Capture360Access;
		public APP_CaptureAccessLevelEnum SiteWalkAccess;
		public List<ServerCapturePoint> CapturePoints = new List<ServerCapturePoint>();
		public List<ServerSiteWalk> SiteWalks = new List<ServerSiteWalk>();
		/// <summary>Site walk Guid → file name → the part uploaded (UploadCaptureSiteWalkFilePart).</summary>
		public Dictionary<string, Dictionary<string, byte[]>> SiteWalkParts = new Dictionary<string, Dictionary<string, byte[]>>();
	}
}
