using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace Field.Service
{
    /// <summary>
    /// A number of default display modes that can be set programmatically.
    /// </summary>
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum ViewDisplayModeEnum
    {
        /// <summary>
        /// Chart has no explicit number and takes 1 from its position after List = 0.
        /// </summary>
        [JsonProperty("list")]
        List=0, // Show hierarchical with summaries.
        [JsonProperty("chart")]
        Chart,// Show chart but allow list too.
        [JsonProperty("detailedList")]
        DetailedList=2, // Show always all fields in list.
        [JsonProperty("grid")]
        Grid=3, // Show Hierarchical Grid.
        /// <summary>
        /// Custom leaves the layout to the server's answer.
        /// </summary>
        [JsonProperty("custom")]
        Custom=4 // Show custom, server will answer what to render
    }
}
