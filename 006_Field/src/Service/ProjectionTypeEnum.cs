using System.Diagnostics.CodeAnalysis;

namespace Field.Service
{
	/// <summary>
	///  Types of valid projections.
	/// </summary>
[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public enum ProjectionTypeEnum
	{
		 /// <summary>
		 /// Y ticks in metres. X is Longitude
		 /// </summary>
		 Mercator = 1,
		 /// <summary>
		 /// X and Y ticks in meters (range 0-1000000).
		 /// </summary>
		 UTM,
		 /// <summary>
		 /// Degrees
		 /// </summary>
		 LongLat
	}
}
