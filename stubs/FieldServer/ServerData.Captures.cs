// Stands in for the app's servers: the captures' part of the seed. School Extension (1002, the demo user's project
// too) lets its members add photo albums, 360° photos and site walks; Harbour Offices (1001) has captures off.
using Field.Service;

namespace FieldServer
{
	public partial class ServerData
	{
		int nextCaptureID = 8000;

		public int NextCaptureID() => ++nextCaptureID;

		static partial void SeedCaptures(ServerData data)
		{
			var project = data.FindProject(1002);
			project.CapturePhotoAlbumAccess = APP_CaptureAccessLevelEnum.WriteAccess;
			project.Capture360Access = APP_CaptureAccessLevelEnum.WriteAccess;
			project.SiteWalkAccess = APP_CaptureAccessLevelEnum.WriteAccess;
		}
	}
}
