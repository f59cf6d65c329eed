namespace Common.Models
{
    /// <summary>
    /// The built-in satellite map: web mercator tiles at {BaseURL}/{level}/{x}/{y}.jpg.
    /// </summary>
    public class SatelliteMapType : MapTypeBase
    {
        /// <summary>
        /// The tile server; a setting, so runs can point it at this machine.
        /// </summary>
        public static string DefaultBaseURL { get; set; } = "https://maps.example/satellite";

        public SatelliteMapType()
        {
            BaseURL = DefaultBaseURL;
        }

        public override string GetUrl(int x, int y, int level)
        {
            return $"{BaseURL.TrimEnd('/')}/{level}/{x}/{y}.jpg";
        }
    }
}
