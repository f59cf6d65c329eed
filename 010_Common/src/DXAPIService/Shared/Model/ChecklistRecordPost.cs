namespace DXAPIService.Shared.Model
{
    /// <summary>
    /// The raw checklist record as the API service takes it, carried in APP_PostChecklistRecord.RawData.
    /// The app only passes it through; it reads no member of it.
    /// </summary>
    public class ChecklistRecordPost
    {
    }
}
