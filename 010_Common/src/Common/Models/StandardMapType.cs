namespace Common.Models
{
    /// <summary>
    /// The built-in street map: web mercator tiles at {BaseURL}/{level}/{x}/{y}.png.
    /// </summary>
    public class StandardMapType : MapTypeBase
    {
        /// <summary>
        /// The tile server; a setting, so runs can point it at this machine.
        /// </summary>
        public static string DefaultBaseURL { get; set; } = "https://maps.example/standard";

        public StandardMapType()
        {
            BaseURL = DefaultBaseURL;
        }

        public override string GetUrl(int x, int y, int level)
        {
            return $"{BaseURL.TrimEnd('/')}/{level}/{x}/{y}.png";
        }
    }
}
