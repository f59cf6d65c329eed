/*
 * Five severity levels whose values rise with the level, from Low = 0 to VeryCritical = 4, each
 * tagged with a JsonProperty name.
 */
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Field.Service
{
[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public enum SeverityEnum
	{
		[JsonProperty("low")]
		Low = 0,
		[JsonProperty("moderate")]
		Moderate =1,
		[JsonProperty("high")]
		High =2,
		[JsonProperty("critical")]
		Critical =3,
		[JsonProperty("veryCritical")]
		VeryCritical =4


	}
}
