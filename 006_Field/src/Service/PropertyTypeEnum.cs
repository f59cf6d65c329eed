using System;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Field.Service
{
    /// <summary>
    /// Defines types of properties.
    /// </summary>
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum PropertyTypeEnum
    {
        /// <summary>
        /// Text
        /// </summary>
        [JsonProperty("text")]
        Text = 1,

        /// <summary>
        /// Integer
        /// </summary>
        [JsonProperty("int")]
        Integer = 2,

        /// <summary>
        /// Float
        /// </summary>
        [JsonProperty("float")]
        Float = 3,

        /// <summary>
        /// Boolean
        /// </summary>
        [JsonProperty("bool")]
        Boolean = 4,

        /// <summary>
        /// Date - Type of date based on changed C# programming language type DateTime.Date
        /// </summary>
        [JsonProperty("date")]
        Date = 5,

        /// <summary>
        /// Enum
        /// </summary>
        [JsonProperty("enum")]
        Enum = 6,

        /// <summary>
        /// Color
        /// </summary>
        [JsonProperty("color")]
        Color = 7,

        /// <summary>
        /// BIMRoomProperty
        /// </summary>
        [JsonProperty("bimRoomProperty")]
        BIMRoomProperty = 8,

        /// <summary>
        /// Timespan
        /// </summary>
        [JsonProperty("timespan")]
        Timespan = 9,

        /// <summary>
        /// Document
        /// </summary>
        [JsonProperty("document")]
        Document = 10,

        /// <summary>
        /// Company
        /// </summary>
        [JsonProperty("company")]
        Company = 11,

        /// <summary>
        /// Values run 1 to 33 with Invalid = 0 placed last; its position in the list does not
        /// change its number.
        /// </summary>
        [JsonProperty("zone")]
        Zone = 12,

        /// <summary>
        /// DateTime - Type of date based on C# programming language type DateTime.
        /// </summary>
        [JsonProperty("dateTime")]
        DateTime = 13,

        /// <summary>
        /// Note - A property can be marked as a Note and then will show up in the changelog and occasionally as notes on objects.
        /// </summary>
        [JsonProperty("note")]
        Note = 14,

        /// <summary>
        /// User
        /// </summary>
        [JsonProperty("user")]
        User = 15,

        /// <summary>
        /// Signature
        /// </summary>
        [JsonProperty("signature")]
        Signature = 16,

        /// <summary>
        /// Members from 17 on carry explicit numbers, so their order in the list can change without
        /// renumbering.
        /// </summary>
        [JsonProperty("conditional")]
        Conditional = 17,

        [JsonProperty("multiSelectList")]
        MultiSelectList = 18,

        [JsonProperty("person")]
        Person = 19,

        /// <summary>
        /// This member's wire name starts with a capital letter, unlike the camel-case names around
        /// it; the string and the number must both stay as they are.
        /// </summary>
        [JsonProperty("ProjectPersonMultiSelect")]
        MultiSelectPerson = 20,

        [JsonProperty("projectCompany")]
        ProjectCompany = 21,

        [JsonProperty("bimElementProperty")]
        BimElementProperty = 22,

        [JsonProperty("eSPDDocument")]
        ESPDDocument = 23,

        [JsonProperty("roomProperty")]
        RoomProperty = 24,

        [JsonProperty("severity")]
        Severity = 25,

        [JsonProperty("safetyCategory")]
        SafetyCategory = 26,

        [JsonProperty("safetySubcategory")]
        SafetySubcategory = 27,

        [JsonProperty("delimiter")]
        Delimiter = 28,

        [JsonProperty("soldUnitObservation")]
        SoldUnitObservation = 29,

        [JsonProperty("url")]
        URL = 30,

        [JsonProperty("zoneProperty")]
        ZoneProperty = 31,

        [JsonProperty("multiselectProjectCompany")]
        MultiSelectProjectCompany = 32,

        [JsonProperty("long")]
        Long = 33,

        /// <summary>
        /// Invalid is 0, so default(PropertyTypeEnum) and an unset field both read as Invalid, not
        /// Text.
        /// </summary>
        [JsonProperty("invalid")]
        Invalid = 0
    }
}
