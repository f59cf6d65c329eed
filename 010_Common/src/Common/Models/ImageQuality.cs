/*
 * Photo quality levels. Low is the zero value, so it is the default.
 */
namespace Common.Models
{
    public enum ImageQuality
    {
        Low,
        High,
        Normal
    }
}
