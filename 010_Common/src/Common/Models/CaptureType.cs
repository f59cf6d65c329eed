namespace Common.Models
{
    /// <summary>
    /// What a 360 camera is set up for: still photos or video.
    /// </summary>
    public enum CaptureType
    {
        Photo,
        Video
    }
}
