using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Field.Service
{
	/// <summary>
	/// Values are implicit from Undefined = 0, so the numbers in the trailing comments hold only
	/// while members stay in this order.
	/// </summary>
	[SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
	[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public enum PlannedItemTypeEnum
	{
	 	[JsonProperty("undefined")]
	  	Undefined = 0,   // 0 Default	Not defined

		[JsonProperty("total")]		
		Total,				// 1 Total					Total number of elements in the object group in the whole building model
		
		[JsonProperty("countOnZone")]
		CountOnZone,		// 2 Count on zone			Count the number of elements in this object group inside the zone boundaries
		
		[JsonProperty("elementGroup")]
		ElementGroup, 		// 3 Elements in some model	Select a specific selection from one Plugin/model

		/// <summary>
		/// Asset2D is 4; any new member must go after it to keep 0 to 4 unchanged.
		/// </summary>
		[JsonProperty("asset2d")]
		Asset2D 			// 4 Asset2D, Select a specific 2D asset
	}
}
