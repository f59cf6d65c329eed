/*
 * Three link kinds, Position = 0, ZoneLayer = 1 and Room = 2, each tagged with a lower camel-case
 * JsonProperty name.
 */
using Newtonsoft.Json;

namespace Field.Service
{
	/// <summary>
	///  Defines types of LocationLink.
	/// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum LocationLinkTypeEnum
    {
        [JsonProperty("position")]
        Position = 0,
        [JsonProperty("zoneLayer")]
        ZoneLayer = 1,
        [JsonProperty("room")]
        Room = 2,
    }
}
