/*
 * Chart types numbered implicitly from Unknown = 0 to Area = 7, each with a lower-case
 * JsonProperty name; a field left at its default reads as Unknown.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace Field.Service
{
    /// <summary>
    ///  Defines the different chart types.
    /// </summary>   
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum ViewChartTypeEnum
    {
        [JsonProperty("unknown")]
        Unknown = 0,
        [JsonProperty("pie")]
        Pie,
        [JsonProperty("bar")]
        Bar,
        [JsonProperty("line")]
        Line,
        /// <summary>
        /// BarHorizontal is 4 and uses the short name hbar.
        /// </summary>
        [JsonProperty("hbar")]
        BarHorizontal,
        [JsonProperty("testchart")]
        TestChart,
        [JsonProperty("donut")]
        Donut,
        [JsonProperty("area")]
        Area
    }
}
