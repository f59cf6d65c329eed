/*
 * Numbers the value types a template can hold, mostly tagged with JsonProperty names; Undefined
 * and Dynamic carry none. Explicit values at Undefined, Text, Dynamic, Date and Person restart the
 * count, so source order is not numeric order, and each implicit member takes the value before it
 * plus one.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Field.Service
{
	/// <summary>
	///  Describes different value types that can exist in a template.
	/// </summary>
[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public enum TemplateValueTypeEnum
	{

		Undefined = 0,

		[JsonProperty("Text")]
		Text = 1,

		[JsonProperty("List")]
		List,

		[JsonProperty("RGY")]
		RGY,

		[JsonProperty("workDescription")]
		WorkDescription,

		[JsonProperty("Heading")]
		Heading,

		[JsonProperty("Signature")]
		Signature,

		[JsonProperty("Integer")]
		Integer,

		[JsonProperty("Float")]
		Float,

		/// <summary>
		/// Dynamic jumps to 12 after Float = 8, which makes Conditional 13; value 9 is never used.
		/// </summary>
		Dynamic = 12,

		[JsonProperty("Conditional")]
		Conditional,

		/// <summary>
		/// Date drops back to 10 and DateTime takes 11, filling the gap below Dynamic; Person is
		/// then set to 14 to continue past Conditional = 13.
		/// </summary>
		[JsonProperty("Date")]
		Date = 10,

		[JsonProperty("DateTime")]
		DateTime,

		[JsonProperty("Person")]
		Person = 14,

		[JsonProperty("MultiPersonSelect")]
		MultiSelectPerson,

		[JsonProperty("projectCompany")]
		Company,

		[JsonProperty("MultiSelectList")]
		MultiSelectList,

		[JsonProperty("bimProperty")]
		BIMProperty,

		[JsonProperty("controlPlanZone")]
		ControlPlanArea,

		[JsonProperty("weather")]
		Weather,

		[JsonProperty("roomProperty")]
		RoomProperty,

		[JsonProperty("boxFileObject")]
		Attachment,

		[JsonProperty("safetyCount")]
		SafetyCount,

		[JsonProperty("holdPoint")]
		HoldPoint,

		[JsonProperty("holdPointApproval")]
		HoldPointApproval,

		[JsonProperty("Subheading")]
		Subheading,
		
		[JsonProperty("safetyIndex")]
		SafetyIndex,

		[JsonProperty("calculation")]
		Calculation,

		[JsonProperty("RG")]
		RG,

        [JsonProperty("conditionalHoldPoint")]
        HoldPointConditional,

		[JsonProperty("zone")]
		ZoneProperty
	}
}
