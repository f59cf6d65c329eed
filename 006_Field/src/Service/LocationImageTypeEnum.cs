/*
 * Three location image kinds, Location3D = 0, Location2DNear = 1 and Location2DOverview = 2, each
 * tagged with a JsonProperty name beginning with model.
 */
using Newtonsoft.Json;	

namespace Field.Service
{
	/// <summary>
	///  Defines types of location image.
	/// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum LocationImageTypeEnum
    {
        [JsonProperty("model3d")]
        Location3D = 0,
        [JsonProperty("model2dnear")]
        Location2DNear = 1,
        [JsonProperty("model2dOverview")]
        Location2DOverview = 2,
    }
}
