using Newtonsoft.Json;

namespace Common.Extensions
{
    /// <summary>
    /// One video on a 360 camera, as the camera lists it (camera.listFiles): name, URL, size in
    /// bytes, recording time ("yyyy:MM:dd HH:mm:ss+zz:zz"), length in seconds and a Base64 thumbnail.
    /// </summary>
    public class VideoFileJson
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("fileUrl")]
        public string FileUrl { get; set; }

        [JsonProperty("size")]
        public string Size { get; set; }

        [JsonProperty("dateTimeZone")]
        public string DateTimeZone { get; set; }

        [JsonProperty("_recordTime")]
        public string _RecordTime { get; set; }

        [JsonProperty("thumbnail")]
        public string Thumbnail { get; set; }
    }
}
