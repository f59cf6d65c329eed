namespace DXAPIService.Shared.Model
{
    /// <summary>
    /// A file attachment as the API service takes it, listed in APP_PostChecklistRecord.Attachments and
    /// APP_SiteWalkResult.Attachments. The app only passes it through; it reads no member of it.
    /// </summary>
    public class RemoteFile
    {
    }
}
