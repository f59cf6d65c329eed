using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Field.Service
{
	/// <summary>
	/// Defines types of template items.
	/// </summary>
[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public enum TemplateItemTypeEnum
	{
		/// <summary>
		/// Header row.
		/// </summary>
		[JsonProperty("header")]
		Header =0,
		/// <summary>
		/// Default row.
		/// </summary>
		[JsonProperty("row")]
		Body=1
	}
}
